// Stand-in for UnityEngine.Sprite (Unity engine): a plain data object of a texture area, pivot and scale.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        /// <summary>The area of the texture in pixels.</summary>
        public Rect rect { get; private set; }

        /// <summary>The pivot in pixels from the rect's bottom-left corner.</summary>
        public Vector2 pivot { get; private set; }

        public float pixelsPerUnit { get; private set; } = 100f;

        /// <summary>Local bounds in world units around the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                Vector3 center = new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }
    }
}

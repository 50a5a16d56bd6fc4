// Stand-in for UnityEngine.SpriteRenderer and SpriteDrawMode (Unity engine): keeps sprite, colour, flips and size.
namespace UnityEngine
{
    public enum SpriteDrawMode
    {
        Simple = 0,
        Tiled = 2
    }

    public class SpriteRenderer : Renderer
    {
        private Sprite _sprite;
        private Vector2 _size;

        public Color color { get; set; } = Color.white;

        public bool flipX { get; set; }

        public bool flipY { get; set; }

        public SpriteDrawMode drawMode { get; set; }

        /// <summary>In Simple mode a new sprite sets the size to its own; Sliced and Tiled keep the size set.</summary>
        public Sprite sprite
        {
            get => _sprite;
            set
            {
                _sprite = value;
                if (drawMode == SpriteDrawMode.Simple && value != null)
                {
                    _size = value.bounds.size;
                }
            }
        }

        public Vector2 size
        {
            get => _size;
            set => _size = value;
        }

        /// <summary>The drawn rectangle in local space: the sprite's bounds, or the size around the sprite's pivot.</summary>
        public override Bounds localBounds
        {
            get
            {
                if (_sprite == null)
                {
                    return new Bounds(Vector3.zero, Vector3.zero);
                }
                if (drawMode == SpriteDrawMode.Simple)
                {
                    return _sprite.bounds;
                }
                Rect r = _sprite.rect;
                Vector2 pivot = new Vector2(r.width > 0 ? _sprite.pivot.x / r.width : 0.5f, r.height > 0 ? _sprite.pivot.y / r.height : 0.5f);
                Vector3 center = new Vector3((0.5f - pivot.x) * _size.x, (0.5f - pivot.y) * _size.y, 0f);
                return new Bounds(center, new Vector3(_size.x, _size.y, 0f));
            }
        }

        /// <summary>Local bounds moved and scaled by the transform (rotation is not applied).</summary>
        public override Bounds bounds
        {
            get
            {
                Bounds local = localBounds;
                Vector3 scale = transform.lossyScale;
                Vector3 size = new Vector3(Mathf.Abs(local.size.x * scale.x), Mathf.Abs(local.size.y * scale.y), Mathf.Abs(local.size.z * scale.z));
                return new Bounds(transform.TransformPoint(local.center), size);
            }
        }
    }
}

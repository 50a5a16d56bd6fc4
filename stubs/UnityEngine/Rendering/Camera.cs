// Stand-in for UnityEngine.Camera (Unity engine): an orthographic camera at its transform's position that keeps
// its settings and converts points between world, viewport and screen with Screen's size. Renders nothing.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private int _velocityFrame = -1;
        private Vector3 _velocityPosition;
        private Vector3 _velocity;

        /// <summary>The first enabled camera tagged "MainCamera" on an active object, else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera cam in FindObjectsOfType<Camera>())
                {
                    if (!cam.enabled)
                    {
                        continue;
                    }
                    if (cam.CompareTag("MainCamera"))
                    {
                        return cam;
                    }
                    first ??= cam;
                }
                return first;
            }
        }

        public bool orthographic { get; set; } = true;

        /// <summary>Half the height of the view in world units.</summary>
        public float orthographicSize { get; set; } = 5f;

        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);

        public int cullingMask { get; set; } = -1;

        public RenderTexture targetTexture { get; set; }

        /// <summary>The part of the screen drawn to, in 0..1 of the screen.</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public Rect pixelRect => new Rect(rect.x * ScreenWidth, rect.y * ScreenHeight, rect.width * ScreenWidth, rect.height * ScreenHeight);

        public int pixelWidth => Mathf.RoundToInt(pixelRect.width);

        public int pixelHeight => Mathf.RoundToInt(pixelRect.height);

        public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;

        /// <summary>How far the camera moved per second between the previous frame's read and this frame's.</summary>
        public Vector3 velocity
        {
            get
            {
                int frame = Time.frameCount;
                if (frame != _velocityFrame)
                {
                    Vector3 position = transform.position;
                    _velocity = _velocityFrame == frame - 1 && Time.deltaTime > 0f
                        ? (position - _velocityPosition) / Time.deltaTime
                        : Vector3.zero;
                    _velocityFrame = frame;
                    _velocityPosition = position;
                }
                return _velocity;
            }
        }

        private float ScreenWidth => targetTexture != null ? targetTexture.width : Screen.width;

        private float ScreenHeight => targetTexture != null ? targetTexture.height : Screen.height;

        private float HalfHeight => orthographicSize;

        private float HalfWidth => orthographicSize * aspect;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            return new Vector3(
                (position.x - cam.x) / (2f * HalfWidth) + 0.5f,
                (position.y - cam.y) / (2f * HalfHeight) + 0.5f,
                position.z - cam.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            return new Vector3(
                cam.x + (position.x - 0.5f) * 2f * HalfWidth,
                cam.y + (position.y - 0.5f) * 2f * HalfHeight,
                cam.z + position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect px = pixelRect;
            return new Vector3(px.x + position.x * px.width, px.y + position.y * px.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect px = pixelRect;
            return new Vector3(
                px.width > 0f ? (position.x - px.x) / px.width : 0f,
                px.height > 0f ? (position.y - px.y) / px.height : 0f,
                position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
    }
}

// Stand-in for UnityEngine.Camera (Unity engine): an orthographic camera at its transform's position that keeps
// its settings and tells its velocity. Renders nothing.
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

        /// <summary>Half the height of the view in world units.</summary>
        public float orthographicSize { get; set; } = 5f;

        /// <summary>The part of the screen drawn to, in 0..1 of the screen.</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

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
    }
}

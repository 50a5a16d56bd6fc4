// Stand-in for UnityEngine.SceneManagement.Scene and LoadSceneMode (Unity engine): a handle to a loaded scene.
namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scene reads SceneManager's records; unlike Unity, LoadSceneMode here has no Additive.
    /// </summary>
    public enum LoadSceneMode
    {
        Single = 0,
    }

    public struct Scene
    {
        private readonly int _handle;

        internal Scene(int handle)
        {
            _handle = handle;
        }

        public string name => SceneManager.Record(_handle)?.Name;

        public string path => SceneManager.Record(_handle)?.Path ?? "";

        public bool IsValid() => SceneManager.Record(_handle) != null;

        public override bool Equals(object other) => other is Scene scene && scene._handle == _handle;

        public override int GetHashCode() => _handle;
    }
}

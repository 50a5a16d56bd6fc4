// Stand-in for UnityEngine.Cursor, CursorLockMode, QualitySettings and SystemInfo (Unity engine): settings held
// as set.
namespace UnityEngine
{
    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        public static CursorLockMode lockState { get; set; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class SystemInfo
    {
        public static bool supportsImageEffects => true;
    }
}

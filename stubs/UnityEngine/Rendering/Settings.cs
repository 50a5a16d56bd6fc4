// Stand-in for UnityEngine.Cursor, QualitySettings and SystemInfo (Unity engine): settings held as set.
namespace UnityEngine
{
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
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

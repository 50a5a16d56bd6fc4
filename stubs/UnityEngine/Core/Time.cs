// Stand-in for UnityEngine.Time (Unity engine): the clock that StandIn.Engine advances by a fixed frame time.
namespace UnityEngine
{
    public static class Time
    {
        // Kept in double so that long runs do not drift.
        internal static double _time;
        internal static double _unscaledTime;
        internal static double _fixedTime;
        internal static float _deltaTime;
        internal static float _unscaledDeltaTime;
        internal static double _levelLoadTime;
        internal static int _frameCount;
        internal static bool _inFixedStep;
        private static float _timeScale = 1f;

        /// <summary>Scaled time at the start of this frame (the fixed time inside FixedUpdate).</summary>
        public static float time => (float)(_inFixedStep ? _fixedTime : _time);
        public static float deltaTime => _inFixedStep ? fixedDeltaTime : _deltaTime;
        public static float unscaledTime => (float)_unscaledTime;
        public static float unscaledDeltaTime => _unscaledDeltaTime;
        public static float realtimeSinceStartup => (float)_unscaledTime;
        public static float timeSinceLevelLoad => (float)((_inFixedStep ? _fixedTime : _time) - _levelLoadTime);
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount => _frameCount;

        public static float timeScale
        {
            get => _timeScale;
            set => _timeScale = value < 0f ? 0f : value;
        }

        internal static void Reset()
        {
            _time = 0;
            _unscaledTime = 0;
            _fixedTime = 0;
            _deltaTime = 0f;
            _unscaledDeltaTime = 0f;
            _levelLoadTime = 0;
            _frameCount = 0;
            _inFixedStep = false;
            _timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}

// Stand-in for UnityEngine.Video.VideoPlayer (Unity engine): keeps its source, clip or url and whether it is
// prepared, plays or is paused; nothing is decoded. A played clip reaches its end after its length in scaled
// time: then loopPointReached is raised, and the player starts over when looping, else stops. It plays when
// enabled if playOnAwake and stops when disabled.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        private bool _playing;
        private bool _paused;
        private double _seconds;
        private float _anchor;
        private float _playbackSpeed = 1f;

        public delegate void EventHandler(VideoPlayer source);

        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        [field: System.NonSerialized]
        public event EventHandler prepareCompleted;

        [field: System.NonSerialized]
        public event EventHandler started;

        [field: System.NonSerialized]
        public event EventHandler loopPointReached;

        [field: System.NonSerialized]
        public event ErrorEventHandler errorReceived;

        public VideoSource source { get; set; } = VideoSource.VideoClip;

        public VideoClip clip { get; set; }

        public string url { get; set; } = "";

        public bool playOnAwake { get; set; } = true;

        public bool waitForFirstFrame { get; set; } = true;

        public bool isLooping { get; set; }

        public bool skipOnDrop { get; set; } = true;

        public VideoRenderMode renderMode { get; set; } = VideoRenderMode.RenderTexture;

        public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.Direct;

        public bool isPrepared { get; private set; }

        public bool isPlaying
        {
            get
            {
                CheckEnd();
                return _playing && !_paused;
            }
        }

        public bool isPaused => _paused;

        public float playbackSpeed
        {
            get => _playbackSpeed;
            set
            {
                _seconds = Seconds;
                _anchor = Time.time;
                _playbackSpeed = value;
            }
        }

        /// <summary>The clip's length in seconds; a url or no clip gives 0 (unknown: such a video never ends).</summary>
        public double length => source == VideoSource.VideoClip && clip != null ? clip.length : 0.0;

        public float frameRate => source == VideoSource.VideoClip && clip != null ? (float)clip.frameRate : 0f;

        public ulong frameCount => source == VideoSource.VideoClip && clip != null ? clip.frameCount : 0;

        public double time
        {
            get
            {
                CheckEnd();
                return Seconds;
            }
            set
            {
                _seconds = value;
                _anchor = Time.time;
            }
        }

        public long frame
        {
            get => (long)(time * frameRate);
            set => time = frameRate > 0f ? value / (double)frameRate : 0.0;
        }

        public void Prepare()
        {
            if (!isPrepared)
            {
                isPrepared = true;
                prepareCompleted?.Invoke(this);
            }
        }

        public void Play()
        {
            Prepare();
            if (_paused)
            {
                _anchor = Time.time;
                _paused = false;
                return;
            }
            if (!_playing)
            {
                _playing = true;
                time = 0.0;
                started?.Invoke(this);
            }
        }

        public void Pause()
        {
            Prepare();
            if (!_paused)
            {
                _seconds = Seconds;
                _paused = true;
            }
        }

        /// <summary>Stops and forgets the prepared content; the time goes back to 0.</summary>
        public void Stop()
        {
            _playing = false;
            _paused = false;
            _seconds = 0.0;
            isPrepared = false;
        }

        private double Seconds => _playing && !_paused ? _seconds + (Time.time - _anchor) * _playbackSpeed : _seconds;

        private void OnEnable()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            Stop();
        }

        private void Update()
        {
            CheckEnd();
        }

        /// <summary>At the end of a played clip: raises loopPointReached, then starts over or stops.</summary>
        private void CheckEnd()
        {
            double length = this.length;
            if (!_playing || _paused || length <= 0.0 || Seconds < length)
            {
                return;
            }
            if (isLooping)
            {
                time = Seconds % length;
            }
            else
            {
                _playing = false;
                _seconds = length;
            }
            loopPointReached?.Invoke(this);
        }
    }
}

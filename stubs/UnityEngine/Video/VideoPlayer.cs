// Stand-in for UnityEngine.Video.VideoPlayer (Unity engine): keeps its source, clip or url and whether it is
// prepared or plays; nothing is decoded. A played clip reaches its end after its length in scaled
// time: then loopPointReached is raised, and the player starts over when looping, else stops. It plays when
// enabled if playOnAwake and stops when disabled.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        private bool _playing;
        private double _seconds;
        private float _anchor;

        public delegate void EventHandler(VideoPlayer source);

        [field: System.NonSerialized]
        public event EventHandler prepareCompleted;

        [field: System.NonSerialized]
        public event EventHandler started;

        [field: System.NonSerialized]
        public event EventHandler loopPointReached;

        public VideoSource source { get; set; } = VideoSource.VideoClip;

        public VideoClip clip { get; set; }

        public string url { get; set; } = "";

        public bool playOnAwake { get; set; } = true;

        public bool isLooping { get; set; }

        public bool isPrepared { get; private set; }

        /// <summary>The clip's length in seconds; a url or no clip gives 0 (unknown: such a video never ends).</summary>
        public double length => source == VideoSource.VideoClip && clip != null ? clip.length : 0.0;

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
            if (!_playing)
            {
                _playing = true;
                time = 0.0;
                started?.Invoke(this);
            }
        }

        /// <summary>Stops and forgets the prepared content; the time goes back to 0.</summary>
        public void Stop()
        {
            _playing = false;
            _seconds = 0.0;
            isPrepared = false;
        }

        private double Seconds => _playing ? _seconds + (Time.time - _anchor) : _seconds;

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
            if (!_playing || length <= 0.0 || Seconds < length)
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

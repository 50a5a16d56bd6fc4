// Stand-in for UnityEngine.AudioSource (Unity engine): whether it plays which clip, since when, and its settings.
// Sound runs in unscaled time; a clip that does not loop ends after its length. It plays when enabled
// if playOnAwake and stops when disabled. Nothing is heard.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private bool _playing;
        private float _seconds;
        private float _anchor;

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public bool loop { get; set; }

        public bool playOnAwake { get; set; } = true;

        /// <summary>True while the clip plays (to its end unless looping).</summary>
        public bool isPlaying => _playing && clip != null && (loop || Seconds < clip.length);

        /// <summary>Position in the clip in seconds.</summary>
        public float time
        {
            get
            {
                float length = clip != null ? clip.length : 0f;
                if (length <= 0f)
                {
                    return 0f;
                }
                return loop ? Mathf.Repeat(Seconds, length) : Mathf.Clamp(Seconds, 0f, length);
            }
            set
            {
                _seconds = value;
                _anchor = Time.unscaledTime;
            }
        }

        public void Play()
        {
            _playing = true;
            time = 0f;
        }

        public void Stop()
        {
            _playing = false;
            _seconds = 0f;
        }

        private void OnEnable()
        {
            if (playOnAwake && clip != null)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            Stop();
        }

        /// <summary>Seconds into the clip, unwrapped.</summary>
        private float Seconds => _playing ? _seconds + (Time.unscaledTime - _anchor) : _seconds;
    }
}

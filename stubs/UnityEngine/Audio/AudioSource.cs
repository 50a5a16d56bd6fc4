// Stand-in for UnityEngine.AudioSource (Unity engine): whether it plays which clip, since when, and its settings.
// Sound runs in unscaled time at its pitch; a clip that does not loop ends after its length. It plays when enabled
// if playOnAwake and stops when disabled. Nothing is heard.
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private bool _playing;
        private bool _paused;
        private float _seconds;
        private float _anchor;
        private float _pitch = 1f;
        private float _oneShotsEnd = float.NegativeInfinity;

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public bool mute { get; set; }

        public bool loop { get; set; }

        public bool playOnAwake { get; set; } = true;

        public float spatialBlend { get; set; }

        public float panStereo { get; set; }

        public int priority { get; set; } = 128;

        public bool ignoreListenerPause { get; set; }

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public float pitch
        {
            get => _pitch;
            set
            {
                _seconds = Seconds;
                _anchor = Time.unscaledTime;
                _pitch = value;
            }
        }

        /// <summary>True while the clip plays (to its end unless looping) or a one-shot still sounds.</summary>
        public bool isPlaying => !_paused && ((_playing && clip != null && (loop || Seconds < clip.length)) || Time.unscaledTime < _oneShotsEnd);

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
            _paused = false;
            time = 0f;
        }

        public void PlayDelayed(float delay)
        {
            Play();
            time = -delay;
        }

        /// <summary>Sounds the clip over whatever plays; isPlaying stays true until it ends.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null)
            {
                _oneShotsEnd = Mathf.Max(_oneShotsEnd, Time.unscaledTime + clip.length / Mathf.Max(Mathf.Abs(_pitch), 0.0001f));
            }
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
            _seconds = 0f;
            _oneShotsEnd = float.NegativeInfinity;
        }

        public void Pause()
        {
            if (!_paused)
            {
                _seconds = Seconds;
                _paused = true;
            }
        }

        public void UnPause()
        {
            if (_paused)
            {
                _anchor = Time.unscaledTime;
                _paused = false;
            }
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
        private float Seconds => _playing && !_paused ? _seconds + (Time.unscaledTime - _anchor) * Mathf.Abs(_pitch) : _seconds;
    }
}

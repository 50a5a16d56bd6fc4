using UnityEngine;
using Zalvavia;

namespace Audio
{
    /// <summary>
    /// A sound effect. Each play puts one of its clips, picked at random, on the AudioSource beside it
    /// and starts it. It sounds at its own volume times the current fade times the volume of the
    /// AudioGroup it belongs to, and follows the group while it plays. Fades run in unscaled time, as
    /// the sound itself does, so they go on while the game is paused.
    /// </summary>
    public class AudioEffect : EffectBase
    {
        /// <summary>
        /// The clips one is picked from on each play; with none, the AudioSource's own clip plays.
        /// </summary>
        public AudioClip[] clips;
        public float volume = 1f;
        [SerializeField] private AudioGroup group;

        private AudioSource _source;
        private float _fade = 1f;
        private Tween<float> _fadeTween;
        private bool _playedHere;

        /// <summary>
        /// The AudioSource beside this effect, added the first time it is needed if there is none.
        /// </summary>
        private AudioSource Source
        {
            get
            {
                if (!_source)
                {
                    _source = GetComponent<AudioSource>();
                    if (!_source)
                    {
                        _source = gameObject.AddComponent<AudioSource>();
                        _source.playOnAwake = false;
                    }
                }

                return _source;
            }
        }

        private void Update()
        {
            if (!_playedHere)
            {
                return;
            }

            ApplyVolume();
            // A copy made for a single play (instantiable effects never play in place) goes once
            // its sound has ended.
            if (instantiable && !Source.isPlaying)
            {
                Destroy(gameObject);
            }
        }

        protected override void OnPlay()
        {
            StopFade();
            _fade = 1f;
            _playedHere = true;
            if (clips != null && clips.Length > 0)
            {
                Source.clip = clips.Length == 1 ? clips[0] : clips[Random.Range(0, clips.Length)];
            }

            ApplyVolume();
            Source.Play();
        }

        protected override void OnStop()
        {
            StopFade();
            if (_source)
            {
                _source.Stop();
            }
        }

        /// <summary>
        /// Lowers the volume to silence over the duration, then stops the sound.
        /// </summary>
        public void FadeOutAndStop(float duration)
        {
            FadeTo(0f, duration, TweenType.EaseOut, () =>
            {
                _fadeTween = null;
                if (this)
                {
                    OnStop();
                }
            });
        }

        /// <summary>
        /// Lowers the volume to silence over the duration; the sound keeps playing, so FadeIn brings
        /// it back.
        /// </summary>
        public void FadeOut(float duration, TweenType tweenType = TweenType.EaseOut)
        {
            FadeTo(0f, duration, tweenType, null);
        }

        /// <summary>
        /// Raises the volume of the playing sound back to full over the duration.
        /// </summary>
        public void FadeIn(float duration, TweenType tweenType = TweenType.EaseIn)
        {
            FadeTo(1f, duration, tweenType, null);
        }

        private void FadeTo(float target, float duration, TweenType tweenType, System.Action onDone)
        {
            StopFade();
            // A tween needs a positive duration, so a zero-length fade is applied at once.
            if (duration <= 0f)
            {
                SetFade(target);
                onDone?.Invoke();
                return;
            }

            _fadeTween = Tween<float>.From(_fade).To(target).ForTime(duration).ForValue(SetFade)
                .WithType(tweenType).UnscaledTime().Callback(onDone).Begin();
        }

        private void StopFade()
        {
            if (_fadeTween)
            {
                _fadeTween.Stop();
            }

            _fadeTween = null;
        }

        private void SetFade(float fade)
        {
            _fade = fade;
            // The tween can outlive this object, so the check guards that case.
            if (this && _source)
            {
                ApplyVolume();
            }
        }

        private void ApplyVolume()
        {
            Source.volume = volume * _fade * (group ? group.RawVolume : 1f);
        }
    }
}

using System;
using Zalvavia;
using UltEvents;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Audio
{
    public class AudioManager : Singleton<AudioManager>
    {
        [SerializeField] private AudioMixer foleyMixer;
        [SerializeField] private bool reverb;

        [SerializeField] private AudioEffect mainMusic;
        [SerializeField] private AudioEffect combatMusicLight;
        [SerializeField] private AudioEffect combatMusicMedium;
        [SerializeField] private AudioEffect combatMusicStrong;

        [SerializeField] private AudioEffect deathSound;
        [SerializeField] private AudioEffect submitSound;
        [SerializeField] private AudioEffect submitFailSound;

        private AudioEffect _playingMainMusic;
        private AudioEffect _playingCombatMusic;
        
        private void Start()
        {
            if (reverb)
            {
                foleyMixer.SetFloat("Reverb", -700f);
            }
            else
            {
                foleyMixer.SetFloat("Reverb", -10000f);
            }
            
            PlayMainMusic();
            EventCenter.AddListener<TrialStartEvent>(OnCombatStart);
            EventCenter.AddListener<TrialEndEvent>(OnCombatEnd);
            EventCenter.AddListener<PlayerDiedEvent>(OnPlayerDied);
        }

        public static void PlaySubmit()
        {
            Instance.submitSound.Play();
        }

        public static void PlaySubmitFail()
        {
            Instance.submitFailSound.Play();
        }

        public void PlayMainMusic()
        {
            if (_playingMainMusic != null)
            {
                return;
            }

            if (_playingCombatMusic != null)
            {
                _playingCombatMusic.FadeOutAndStop(1f);
                _playingCombatMusic = null;
            }

            if (mainMusic)
            {
                PlayMusic(mainMusic);
                _playingMainMusic = mainMusic;
            }
        }

        public void FadeOutCombatMusic()
        {
            if (_playingCombatMusic != null)
            {
                _playingCombatMusic.FadeOutAndStop(1f);
                _playingCombatMusic = null;
            }
        }

        public void PlayCombatMusic(CombatMusicIntensity intensity)
        {
            if (intensity == CombatMusicIntensity.None)
            {
                return;
            }

            AudioEffect music = intensity switch
            {
                CombatMusicIntensity.None => null,
                CombatMusicIntensity.Light => combatMusicLight,
                CombatMusicIntensity.Medium => combatMusicMedium,
                CombatMusicIntensity.Strong => combatMusicStrong,
                _ => throw new ArgumentOutOfRangeException()
            };

            if (!music)
            {
                return;
            }
            
            if (_playingMainMusic != null)
            {
                _playingMainMusic.FadeOutAndStop(1f);
                _playingMainMusic = null;
            }
            
            PlayMusic(music);
            _playingCombatMusic = music;
        }

        private void OnCombatStart(TrialStartEvent e)
        {
            if (e.Intensity == CombatMusicIntensity.None)
            {
                return;
            }

            AudioEffect music = e.Intensity switch
            {
                CombatMusicIntensity.None => null,
                CombatMusicIntensity.Light => combatMusicLight,
                CombatMusicIntensity.Medium => combatMusicMedium,
                CombatMusicIntensity.Strong => combatMusicStrong,
                _ => throw new ArgumentOutOfRangeException()
            };

            if (!music)
            {
                return;
            }
            
            if (_playingMainMusic != null)
            {
                _playingMainMusic.FadeOutAndStop(1f);
                _playingMainMusic = null;
            }
            
            PlayMusic(music);
            _playingCombatMusic = music;
        }

        private void OnCombatEnd(TrialEndEvent e)
        {
            if (!_playingCombatMusic)
            {
                return;
            }
            
            if (_playingCombatMusic != null)
            {
                _playingCombatMusic.FadeOutAndStop(1f);
                _playingCombatMusic = null;
            }
            
            PlayMainMusic();
        }
        
        private void OnPlayerDied(PlayerDiedEvent e) 
        {
            if (_playingCombatMusic != null)
            {
                _playingCombatMusic.FadeOutAndStop(0.5f);
                _playingCombatMusic = null;
            }
            
            if (_playingMainMusic != null)
            {
                _playingMainMusic.FadeOutAndStop(0.5f);
                _playingMainMusic = null;
            }
            
            deathSound.Play();
        }

        public void PlayMusicAsMain(AudioEffect music)
        {
            _playingMainMusic?.FadeOutAndStop(0.8f);
            _playingMainMusic = music;
            music?.Play();
        }
        
        public void PlayMusic(AudioEffect music)
        {
            _playingMainMusic?.FadeOutAndStop(0.8f);
            music?.Play();
        }

        private Tween<float> _allAudioFadeTween;

        public static void FadeOutAllAudio(float duration)
        {
            if (Instance._allAudioFadeTween)
            {
                Instance._allAudioFadeTween.Stop();
            }

            Instance._allAudioFadeTween = Tween.From(AudioListener.volume).To(0).ForTime(duration).ForValue(x =>
            {
                AudioListener.volume = x;
            }).WithType(TweenType.Linear).UnscaledTime().Begin();
        }

        public static void FadeOutAllAudio()
        {
            if (Instance._allAudioFadeTween)
            {
                Instance._allAudioFadeTween.Stop();
            }

            Instance._allAudioFadeTween = Tween.From(AudioListener.volume).To(0).ForTime(0.5f).ForValue(x =>
            {
                AudioListener.volume = x;
            }).WithType(TweenType.Linear).UnscaledTime().Begin();
        }

        public static void FadeInAllAudio()
        {
            if (Instance._allAudioFadeTween)
            {
                Instance._allAudioFadeTween.Stop();
            }

            Instance._allAudioFadeTween = Tween.From(AudioListener.volume).To(1f).ForTime(0.5f).ForValue(x =>
            {
                AudioListener.volume = x;
            }).WithType(TweenType.Linear).Begin();
        }

        public void FadeOutMainMusic()
        {
            _playingMainMusic?.FadeOutAndStop(2);
            _playingMainMusic = null;
            _playingCombatMusic?.FadeOut(2);
        }
        
        public void FadeOutMainMusicDontStop(float duration)
        {
            _playingMainMusic?.FadeOut(duration, tweenType: TweenType.Linear);
        }
        
        public void FadeInMainMusic(float duration)
        {
            _playingMainMusic?.FadeIn(duration, tweenType: TweenType.Linear);
        }
        
        public void FadeOutMainMusic(float duration)
        {
            _playingMainMusic?.FadeOutAndStop(duration);
            _playingMainMusic = null;
            _playingCombatMusic?.FadeOut(duration);
        }

        public void PlayCombatMusic(AudioEffect music)
        {
            if (_playingCombatMusic != null)
            {
                _playingCombatMusic.FadeOutAndStop(1f);
                _playingCombatMusic = null;
            }
            
            if (_playingMainMusic != null)
            {
                _playingMainMusic.FadeOutAndStop(1f);
                _playingMainMusic = null;
            }
            
            PlayMusic(music);
            _playingCombatMusic = music;
        }
    }

}

// Stand-in for UnityEngine.Playables.PlayableDirector (Unity engine): plays a timeline asset on game time. On
// Play it makes each track's mixer with one input a clip (the clip asset's playable); each frame it advances its
// time, sets each input's weight from its clip at that time and has the mixer process the frame; past the
// timeline's end (or on Stop) it destroys the mixers and raises stopped.
using System;
using System.Collections.Generic;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing
    }

    public class PlayableDirector : Behaviour
    {
        [SerializeField] private PlayableAsset m_PlayableAsset;

        private readonly List<(Playable mixer, List<TimelineClip> clips)> _mixers = new List<(Playable, List<TimelineClip>)>();

        public PlayableAsset playableAsset
        {
            get => m_PlayableAsset;
            set => m_PlayableAsset = value;
        }

        public double time { get; set; }

        public PlayState state { get; private set; }

        public event Action<PlayableDirector> stopped;

        public void Play()
        {
            if (state == PlayState.Playing || !(m_PlayableAsset is TimelineAsset timeline))
            {
                return;
            }
            var graph = new PlayableGraph();
            foreach (TrackAsset track in timeline.Tracks)
            {
                var clips = new List<TimelineClip>(track.Clips);
                Playable mixer = track.CreateTrackMixer(graph, gameObject, clips.Count);
                for (int i = 0; i < clips.Count; i++)
                {
                    mixer._node.inputs[i] = ((PlayableAsset)clips[i].asset).CreatePlayable(graph, gameObject);
                }
                _mixers.Add((mixer, clips));
            }
            time = 0;
            state = PlayState.Playing;
            Evaluate();
        }

        public void Stop()
        {
            if (state != PlayState.Playing)
            {
                return;
            }
            state = PlayState.Paused;
            foreach (var (mixer, _) in _mixers)
            {
                mixer._node.behaviour?.OnPlayableDestroy(mixer);
            }
            _mixers.Clear();
            stopped?.Invoke(this);
        }

        private void Update()
        {
            if (state != PlayState.Playing)
            {
                return;
            }
            time += Time.deltaTime;
            if (time > ((TimelineAsset)m_PlayableAsset).duration)
            {
                Stop();
                return;
            }
            Evaluate();
        }

        private void Evaluate()
        {
            foreach (var (mixer, clips) in _mixers)
            {
                for (int i = 0; i < clips.Count; i++)
                {
                    mixer._node.weights[i] = clips[i].WeightAt(time);
                }
                mixer._node.behaviour?.ProcessFrame(mixer, default, null);
            }
        }
    }
}

// Stand-in for UnityEngine.AnimationClip and UnityEngine.AnimationEvent (Unity engine): a named clip that
// keeps its length, frame rate, wrap mode and events; it animates nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        private readonly List<AnimationEvent> _events = new List<AnimationEvent>();

        /// <summary>Settable here: Unity computes it from the curves, which a stand-in clip does not have.</summary>
        public float length { get; set; }

        public float frameRate { get; set; } = 60f;

        public WrapMode wrapMode { get; set; }

        public bool legacy { get; set; }

        public bool isLooping => wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong;

        public AnimationEvent[] events
        {
            get => _events.ToArray();
            set
            {
                _events.Clear();
                if (value != null)
                {
                    _events.AddRange(value);
                }
            }
        }

        public void AddEvent(AnimationEvent evt)
        {
            _events.Add(evt);
        }
    }

    public class AnimationEvent
    {
        public string functionName { get; set; }

        public float time { get; set; }

        public float floatParameter { get; set; }

        public int intParameter { get; set; }

        public string stringParameter { get; set; }

        public Object objectReferenceParameter { get; set; }
    }
}

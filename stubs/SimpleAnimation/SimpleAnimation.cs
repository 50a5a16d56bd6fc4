// Stand-in for SimpleAnimation (the clip-playing component the game's effects and combatants use): keeps the
// clip it was told to play and its time, advanced each frame by the scaled frame time times Speed while its
// Animator is enabled. Samples nothing.
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class SimpleAnimation : MonoBehaviour
{
    /// <summary>The clip being played and how far it has run.</summary>
    public class State
    {
        internal State(AnimationClip clip)
        {
            this.clip = clip;
        }

        public AnimationClip clip { get; }

        /// <summary>Seconds since the clip started; keeps growing past the clip's end.</summary>
        public float time { get; set; }

        public float length => clip ? clip.length : 0f;

        /// <summary>Time over length: 1 or more once the clip has played through.</summary>
        public float normalizedTime
        {
            get => length > 0f ? time / length : clip ? 1f : 0f;
            set => time = value * length;
        }
    }

    private Animator _animator;
    private State _current = new State(null);

    /// <summary>The Animator the clips play through; disabling it freezes the clip.</summary>
    public Animator animator
    {
        get
        {
            if (!_animator)
            {
                _animator = GetComponent<Animator>();
                if (!_animator)
                {
                    _animator = gameObject.AddComponent<Animator>();
                }
            }
            return _animator;
        }
    }

    /// <summary>Playback speed multiplier.</summary>
    public float Speed { get; set; } = 1f;

    /// <summary>The frame of the current clip (at the clip's frame rate); a looping clip counts from its start each loop.</summary>
    public int currentFrameNumber
    {
        get
        {
            AnimationClip clip = _current.clip;
            if (!clip)
            {
                return 0;
            }
            float time = _current.time;
            if (clip.isLooping && clip.length > 0f)
            {
                time %= clip.length;
            }
            return Mathf.FloorToInt(time * clip.frameRate);
        }
    }

    public State GetCurrentState() => _current;

    /// <summary>Plays the clip from its start; false when there is no clip.</summary>
    public bool PlayClip(AnimationClip clip)
    {
        if (!clip)
        {
            return false;
        }
        _current = new State(clip);
        return true;
    }

    private void Update()
    {
        if (_current.clip && animator.enabled)
        {
            _current.time += Time.deltaTime * Speed;
        }
    }
}

// Stand-in for UnityEngine.AnimationCurve, Keyframe and WrapMode (Unity engine): a curve of keys evaluated as cubic
// Hermite segments with the keys' tangents (infinite tangents make a step); outside the keys it clamps, loops or ping-pongs.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's WrapMode also has Once and Default. Here any mode other than Loop or PingPong
    /// clamps.
    /// </summary>
    public enum WrapMode
    {
        Loop = 2,
        PingPong = 4,
        ClampForever = 8,
    }

    /// <summary>
    /// Keys carry no tangent weights or weighted mode, so every segment is evaluated as an
    /// unweighted Hermite curve. Unity's Keyframe also has inWeight, outWeight and weightedMode.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
            : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] _keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? Array.Empty<Keyframe>();
        }

        public AnimationCurve()
            : this(Array.Empty<Keyframe>())
        {
        }

        public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
        public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

        public Keyframe[] keys
        {
            get => (Keyframe[])_keys.Clone();
            set
            {
                _keys = (Keyframe[])(value ?? Array.Empty<Keyframe>()).Clone();
                Array.Sort(_keys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return new AnimationCurve(new Keyframe(timeStart, value, 0f, 0f), new Keyframe(timeEnd, value, 0f, 0f));
        }

        public float Evaluate(float time)
        {
            if (_keys.Length == 0) return 0f;
            if (_keys.Length == 1) return _keys[0].value;
            float start = _keys[0].time;
            float end = _keys[_keys.Length - 1].time;
            float span = end - start;
            if (time < start) time = Wrap(time, start, span, preWrapMode);
            else if (time > end) time = Wrap(time, start, span, postWrapMode);
            if (time <= start) return _keys[0].value;
            if (time >= end) return _keys[_keys.Length - 1].value;

            int i = 0;
            while (i < _keys.Length - 2 && time > _keys[i + 1].time) i++;
            Keyframe a = _keys[i];
            Keyframe b = _keys[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float t = (time - a.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f;
            float h10 = t3 - 2f * t2 + t;
            float h01 = -2f * t3 + 3f * t2;
            float h11 = t3 - t2;
            return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
        }

        private static float Wrap(float time, float start, float span, WrapMode mode)
        {
            if (span <= 0f) return start;
            return mode switch
            {
                WrapMode.Loop => start + Mathf.Repeat(time - start, span),
                WrapMode.PingPong => start + Mathf.PingPong(time - start, span),
                _ => time,
            };
        }
    }
}

// Stand-in for UnityEngine.Gradient, GradientColorKey, GradientAlphaKey and GradientMode (Unity engine): colour and
// alpha keys blended (or stepped) by time.
using System;

namespace UnityEngine
{
    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1,
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// Nothing here ever changes the colour keys, so Evaluate always gives white with the
        /// blended alpha; Unity's Gradient also lets colour keys be set, through colorKeys and
        /// SetKeys.
        /// </summary>
        private GradientColorKey[] _colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] _alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientMode mode { get; set; } = GradientMode.Blend;

        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])_alphaKeys.Clone();
            set
            {
                _alphaKeys = (GradientAlphaKey[])value.Clone();
                Array.Sort(_alphaKeys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (_colorKeys.Length > 0)
            {
                c = _colorKeys[_colorKeys.Length - 1].color;
                if (time <= _colorKeys[0].time) c = _colorKeys[0].color;
                else
                {
                    for (int i = 0; i < _colorKeys.Length - 1; i++)
                    {
                        GradientColorKey a = _colorKeys[i];
                        GradientColorKey b = _colorKeys[i + 1];
                        if (time > b.time) continue;
                        c = mode == GradientMode.Fixed ? b.color : Color.Lerp(a.color, b.color, Mathf.InverseLerp(a.time, b.time, time));
                        break;
                    }
                }
            }
            float alpha = 1f;
            if (_alphaKeys.Length > 0)
            {
                alpha = _alphaKeys[_alphaKeys.Length - 1].alpha;
                if (time <= _alphaKeys[0].time) alpha = _alphaKeys[0].alpha;
                else
                {
                    for (int i = 0; i < _alphaKeys.Length - 1; i++)
                    {
                        GradientAlphaKey a = _alphaKeys[i];
                        GradientAlphaKey b = _alphaKeys[i + 1];
                        if (time > b.time) continue;
                        alpha = mode == GradientMode.Fixed ? b.alpha : Mathf.Lerp(a.alpha, b.alpha, Mathf.InverseLerp(a.time, b.time, time));
                        break;
                    }
                }
            }
            c.a = alpha;
            return c;
        }
    }
}

// Stand-in for UnityEngine.ParticleSystem.MinMaxCurve and .MinMaxGradient (Unity engine): a constant, a pair of
// constants, a curve or a pair of curves (a colour, colours or gradients), evaluated as Unity documents.
namespace UnityEngine
{
    public partial class ParticleSystem
    {
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
                this = default;
                mode = ParticleSystemCurveMode.Constant;
                constantMax = constant;
                curveMultiplier = 1f;
            }

            public MinMaxCurve(float min, float max)
            {
                this = default;
                mode = ParticleSystemCurveMode.TwoConstants;
                constantMin = min;
                constantMax = max;
                curveMultiplier = 1f;
            }

            public MinMaxCurve(float multiplier, AnimationCurve curve)
            {
                this = default;
                mode = ParticleSystemCurveMode.Curve;
                curveMultiplier = multiplier;
                curveMax = curve;
            }

            public MinMaxCurve(float multiplier, AnimationCurve min, AnimationCurve max)
            {
                this = default;
                mode = ParticleSystemCurveMode.TwoCurves;
                curveMultiplier = multiplier;
                curveMin = min;
                curveMax = max;
            }

            public ParticleSystemCurveMode mode { get; set; }

            public float constantMin { get; set; }

            public float constantMax { get; set; }

            public float constant
            {
                get => constantMax;
                set => constantMax = value;
            }

            public float curveMultiplier { get; set; }

            public AnimationCurve curveMin { get; set; }

            public AnimationCurve curveMax { get; set; }

            public AnimationCurve curve
            {
                get => curveMax;
                set => curveMax = value;
            }

            public float Evaluate(float time) => Evaluate(time, 1f);

            /// <summary><paramref name="lerpFactor"/> picks between the min and the max.</summary>
            public float Evaluate(float time, float lerpFactor)
            {
                switch (mode)
                {
                    case ParticleSystemCurveMode.TwoConstants:
                        return Mathf.Lerp(constantMin, constantMax, lerpFactor);
                    case ParticleSystemCurveMode.Curve:
                        return curveMax != null ? curveMax.Evaluate(time) * curveMultiplier : 0f;
                    case ParticleSystemCurveMode.TwoCurves:
                        float min = curveMin != null ? curveMin.Evaluate(time) : 0f;
                        float max = curveMax != null ? curveMax.Evaluate(time) : 0f;
                        return Mathf.Lerp(min, max, lerpFactor) * curveMultiplier;
                    default:
                        return constantMax;
                }
            }

            /// <summary>What the modules' "...Multiplier" properties read: the (max) constant, else the curve multiplier.</summary>
            internal float Multiplier => mode == ParticleSystemCurveMode.Constant || mode == ParticleSystemCurveMode.TwoConstants ? constantMax : curveMultiplier;

            /// <summary>This curve with its multiplier set; two constants keep their ratio.</summary>
            internal MinMaxCurve WithMultiplier(float value)
            {
                MinMaxCurve result = this;
                if (mode == ParticleSystemCurveMode.TwoConstants)
                {
                    result.constantMin = constantMax != 0f ? constantMin * value / constantMax : constantMin;
                    result.constantMax = value;
                }
                else if (mode == ParticleSystemCurveMode.Constant)
                {
                    result.constantMax = value;
                }
                else
                {
                    result.curveMultiplier = value;
                }
                return result;
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color)
            {
                this = default;
                mode = ParticleSystemGradientMode.Color;
                colorMax = color;
            }

            public MinMaxGradient(Color min, Color max)
            {
                this = default;
                mode = ParticleSystemGradientMode.TwoColors;
                colorMin = min;
                colorMax = max;
            }

            public MinMaxGradient(Gradient gradient)
            {
                this = default;
                mode = ParticleSystemGradientMode.Gradient;
                gradientMax = gradient;
            }

            public MinMaxGradient(Gradient min, Gradient max)
            {
                this = default;
                mode = ParticleSystemGradientMode.TwoGradients;
                gradientMin = min;
                gradientMax = max;
            }

            public ParticleSystemGradientMode mode { get; set; }

            public Color colorMin { get; set; }

            public Color colorMax { get; set; }

            public Color color
            {
                get => colorMax;
                set => colorMax = value;
            }

            public Gradient gradientMin { get; set; }

            public Gradient gradientMax { get; set; }

            public Gradient gradient
            {
                get => gradientMax;
                set => gradientMax = value;
            }

            public Color Evaluate(float time) => Evaluate(time, 1f);

            public Color Evaluate(float time, float lerpFactor)
            {
                switch (mode)
                {
                    case ParticleSystemGradientMode.TwoColors:
                        return Color.Lerp(colorMin, colorMax, lerpFactor);
                    case ParticleSystemGradientMode.Gradient:
                    case ParticleSystemGradientMode.RandomColor:
                        return gradientMax != null ? gradientMax.Evaluate(time) : Color.white;
                    case ParticleSystemGradientMode.TwoGradients:
                        Color min = gradientMin != null ? gradientMin.Evaluate(time) : Color.white;
                        Color max = gradientMax != null ? gradientMax.Evaluate(time) : Color.white;
                        return Color.Lerp(min, max, lerpFactor);
                    default:
                        return colorMax;
                }
            }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);

            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }
    }
}

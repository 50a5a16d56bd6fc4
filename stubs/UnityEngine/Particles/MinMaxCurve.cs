// Stand-in for UnityEngine.ParticleSystem.MinMaxCurve and .MinMaxGradient (Unity engine): a constant, a pair of
// constants, a curve or a pair of curves (a colour, colours or gradients), evaluated as Unity documents.
namespace UnityEngine
{
    public partial class ParticleSystem
    {
        public struct MinMaxCurve
        {
            /// <summary>
            /// There is no implicit conversion from float here, unlike Unity's MinMaxCurve, so a
            /// constant needs this constructor.
            /// </summary>
            public MinMaxCurve(float constant)
            {
                this = default;
                mode = ParticleSystemCurveMode.Constant;
                constantMax = constant;
                curveMultiplier = 1f;
            }

            public ParticleSystemCurveMode mode { get; set; }

            public float constantMin { get; set; }

            public float constantMax { get; set; }

            public float curveMultiplier { get; set; }

            public AnimationCurve curveMin { get; set; }

            public AnimationCurve curveMax { get; set; }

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
        }

        public struct MinMaxGradient
        {
            /// <summary>
            /// There are no implicit conversions from Color or Gradient here, unlike Unity's
            /// MinMaxGradient.
            /// </summary>
            public MinMaxGradient(Color color)
            {
                this = default;
                mode = ParticleSystemGradientMode.Color;
                colorMax = color;
            }

            public ParticleSystemGradientMode mode { get; set; }

            public Color colorMin { get; set; }

            public Color colorMax { get; set; }

            public Gradient gradientMin { get; set; }

            public Gradient gradientMax { get; set; }

            public Color Evaluate(float time, float lerpFactor)
            {
                switch (mode)
                {
                    case ParticleSystemGradientMode.TwoColors:
                        return Color.Lerp(colorMin, colorMax, lerpFactor);
                    case ParticleSystemGradientMode.Gradient:
                    // The random-colour mode reads the gradient at the given time here, while
                    // Unity's random-colour mode picks a random point along the gradient.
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
        }
    }
}

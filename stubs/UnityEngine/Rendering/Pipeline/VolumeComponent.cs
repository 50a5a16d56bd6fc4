// Stand-in for UnityEngine.Rendering.VolumeComponent and the volume parameters (Unity render pipeline core):
// each parameter keeps its value and whether it overrides.
namespace UnityEngine.Rendering
{
    /// <summary>
    /// Empty in this stub, whereas Unity's VolumeComponent has an active flag and gathers its
    /// parameter fields into a parameters list.
    /// </summary>
    public class VolumeComponent : ScriptableObject
    {
    }

    public abstract class VolumeParameter
    {
        public bool overrideState { get; set; }
    }

    public class VolumeParameter<T> : VolumeParameter
    {
        private T _value;

        public VolumeParameter(T value = default, bool overrideState = false)
        {
            _value = value;
            this.overrideState = overrideState;
        }

        public virtual T value
        {
            get => _value;
            set => _value = value;
        }
    }

    public class FloatParameter : VolumeParameter<float>
    {
        public FloatParameter(float value, bool overrideState = false) : base(value, overrideState)
        {
        }
    }

    /// <summary>A float kept within [min, max].</summary>
    public class ClampedFloatParameter : FloatParameter
    {
        public float min;
        public float max;

        public ClampedFloatParameter(float value, float min, float max, bool overrideState = false) : base(value, overrideState)
        {
            this.min = min;
            this.max = max;
            this.value = value;
        }

        public override float value
        {
            get => base.value;
            set => base.value = Mathf.Clamp(value, min, max);
        }
    }
}

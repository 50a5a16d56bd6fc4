// Stand-in for UnityEngine.Rendering.Volume and VolumeProfile (Unity render pipeline core): a volume keeps its
// profile and weight; a profile keeps its post effect components. Nothing is blended or drawn.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour
    {
        private VolumeProfile _profile;

        public float weight = 1f;

        public VolumeProfile sharedProfile;

        /// <summary>The profile this volume uses; created empty on first read when no shared profile is set.</summary>
        public VolumeProfile profile
        {
            get
            {
                if (_profile == null)
                {
                    _profile = sharedProfile != null ? sharedProfile : ScriptableObject.CreateInstance<VolumeProfile>();
                }
                return _profile;
            }
            set => _profile = value;
        }
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (VolumeComponent c in components)
            {
                if (c is T match)
                {
                    component = match;
                    return true;
                }
            }
            component = null;
            return false;
        }
    }
}

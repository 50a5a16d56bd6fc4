// Stand-in for Cinemachine.LensSettings (Cinemachine package): the lens a virtual camera gives the Unity camera.
using System;

namespace Cinemachine
{
    [Serializable]
    public struct LensSettings
    {
        /// <summary>Half the height of the view in world units, copied to the camera while this lens is live.</summary>
        public float OrthographicSize;

        public static LensSettings Default => new LensSettings { OrthographicSize = 10f };
    }
}

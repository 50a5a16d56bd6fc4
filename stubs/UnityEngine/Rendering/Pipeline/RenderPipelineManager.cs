// Stand-in for UnityEngine.Rendering.RenderPipelineManager and ScriptableRenderContext (Unity render pipeline):
// the per-camera render events, raised by StandIn.RenderLoop once a frame.
using System;

namespace UnityEngine.Rendering
{
    public struct ScriptableRenderContext
    {
    }

    public static class RenderPipelineManager
    {
        static RenderPipelineManager()
        {
            StandIn.RenderLoop.Attach();
        }

        public static event Action<ScriptableRenderContext, Camera> beginCameraRendering;

        public static event Action<ScriptableRenderContext, Camera> endCameraRendering;

        internal static void RaiseBeginCameraRendering(Camera camera) => beginCameraRendering?.Invoke(default, camera);

        internal static void RaiseEndCameraRendering(Camera camera) => endCameraRendering?.Invoke(default, camera);
    }
}

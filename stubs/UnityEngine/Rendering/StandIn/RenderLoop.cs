// Stand-in helper, not a Unity API: the engine's render of a frame, reduced to the render pipeline's per-camera
// events; nothing is drawn. The engine loop has no render phase, so the render of a frame runs when the next frame
// starts (Engine.FrameStarted), before its updates: it sees the state that LateUpdate left, as Unity's render does.
using UnityEngine;
using UnityEngine.Rendering;

namespace StandIn
{
    public static class RenderLoop
    {
        private static bool _attached;

        /// <summary>Renders once a frame from now on; called when the render events are first used.</summary>
        internal static void Attach()
        {
            if (_attached)
            {
                return;
            }
            _attached = true;
            Engine.FrameStarted += RenderFrame;
        }

        /// <summary>Raises beginCameraRendering then endCameraRendering for each enabled camera on an active object.</summary>
        public static void RenderFrame()
        {
            if (Time.frameCount <= 1)
            {
                return;
            }
            foreach (Camera camera in Object.FindObjectsOfType<Camera>())
            {
                if (!camera || !camera.enabled)
                {
                    continue;
                }
                RenderPipelineManager.RaiseBeginCameraRendering(camera);
                RenderPipelineManager.RaiseEndCameraRendering(camera);
            }
        }
    }
}

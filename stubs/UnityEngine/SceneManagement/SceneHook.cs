// Part of the SceneManagement stand-in: runs the scene loads at the start of each frame of StandIn.Engine.
using System.Runtime.CompilerServices;

namespace UnityEngine.SceneManagement
{
    internal static class SceneHook
    {
        [ModuleInitializer]
        internal static void Join()
        {
            StandIn.Engine.FrameStarted += SceneManager.AdvanceLoads;
        }
    }
}

// Part of the Physics2D stand-in: joins the fixed step of StandIn.Engine when the stand-in assembly loads.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class PhysicsHook
    {
        [ModuleInitializer]
        internal static void Join()
        {
            StandIn.Engine.PhysicsStep += Physics2D.Step;
        }
    }
}

// Part of the Physics2D stand-in: sends a trigger or collision message to the scripts of a collider's GameObject
// and of its body's GameObject. As in Unity, disabled scripts receive them too.
using System.Reflection;
using StandIn;

namespace UnityEngine
{
    internal static class Messages
    {
        public static void Send(Collider2D col, string message, object argument)
        {
            if (col == null)
            {
                return;
            }

            GameObject own = col.gameObject;
            SendTo(own, message, argument);
            var body = col.attachedRigidbody;
            if (body != null && !ReferenceEquals(body.gameObject, own))
            {
                SendTo(body.gameObject, message, argument);
            }
        }

        private static void SendTo(GameObject target, string message, object argument)
        {
            if (target == null || !target.activeInHierarchy)
            {
                return;
            }

            foreach (var script in target.GetComponents<MonoBehaviour>())
            {
                if (script == null)
                {
                    continue;
                }

                MethodInfo method = Engine.FindMessage(script.GetType(), message, argument);
                if (method != null)
                {
                    Engine.CallMessage(script, method, method.GetParameters().Length == 1 ? new[] { argument } : null);
                }
            }
        }
    }
}

// Stand-in for UnityEngine.MonoBehaviour (Unity engine): coroutines and Invoke timers, run by StandIn.Engine.
using System;
using System.Collections;
using StandIn;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var method = Engine.FindMessage(GetType(), methodName, value);
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError($"Coroutine '{methodName}' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)method.Invoke(this, method.GetParameters().Length == 1 ? new[] { value } : null);
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => c.Root == routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) Engine.StopCoroutines(this, c => c == routine);
        }

        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c.MethodName == methodName);

        public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);

        public void CancelInvoke() => Engine.CancelInvokes(this, null);

        public void CancelInvoke(string methodName) => Engine.CancelInvokes(this, methodName);

        public bool IsInvoking() => Engine.IsInvoking(this, null);

        public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }
}

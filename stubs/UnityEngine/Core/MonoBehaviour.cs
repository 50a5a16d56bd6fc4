// Stand-in for UnityEngine.MonoBehaviour (Unity engine): coroutines and Invoke timers, run by StandIn.Engine.
using System;
using System.Collections;
using StandIn;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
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

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) Engine.StopCoroutines(this, c => c == routine);
        }

        public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
    }
}

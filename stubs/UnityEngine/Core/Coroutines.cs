// Stand-in for Unity's coroutine types (Unity engine): Coroutine, YieldInstruction, WaitForSeconds,
// WaitForSecondsRealtime, WaitForEndOfFrame, WaitForFixedUpdate, CustomYieldInstruction, WaitUntil, WaitWhile.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
        /// <summary>Stand-in hook: a coroutine that yields this waits while it returns true (AsyncOperation overrides it).</summary>
        internal virtual bool KeepWaiting => false;
    }

    /// <summary>A running coroutine: a stack of enumerators (nested ones on top) and what it waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        /// <summary>
        /// Which fields a wait uses: NextFrame and EndOfFrame keep a frame count in Frame,
        /// FixedUpdate keeps a fixed-step count there, Seconds uses Frame and Until, and
        /// Instruction and Coroutine keep the awaited object in Waiting.
        /// </summary>
        internal enum WaitKind
        {
            NextFrame,
            Seconds,
            EndOfFrame,
            FixedUpdate,
            Instruction,
            Coroutine,
        }

        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Root;
        internal readonly string MethodName;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal bool Done;
        internal WaitKind Kind;
        internal int Frame;
        internal float Until;
        internal object Waiting;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
        {
            Owner = owner;
            Root = root;
            MethodName = methodName;
            Stack.Push(root);
        }

        internal override bool KeepWaiting => !Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float _waitUntil = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (_waitUntil < 0f) _waitUntil = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < _waitUntil;
                if (!wait) _waitUntil = -1f;
                return wait;
            }
        }

        public override void Reset() => _waitUntil = -1f;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => !_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => _predicate();
    }
}

// Stand-in for UnityEngine.AsyncOperation (Unity engine): a scene load that completes over the next frames.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private Action _finish;
        private int _frames;

        internal AsyncOperation(Action finish)
        {
            _finish = finish;
        }

        public bool isDone { get; private set; }

        /// <summary>0 to 0.9 while loading, 0.9 while held by allowSceneActivation, 1 when done.</summary>
        public float progress { get; private set; }

        public bool allowSceneActivation { get; set; } = true;

        internal override bool KeepWaiting => !isDone;

        /// <summary>Makes the load happen at the next frame's start (SceneManager.LoadScene).</summary>
        internal void LoadNextFrame()
        {
            _frames = 1;
        }

        /// <summary>One frame of loading: two frames to reach 0.9, then done on the first frame activation is allowed.</summary>
        internal bool Advance()
        {
            if (isDone)
            {
                return true;
            }

            _frames++;
            progress = _frames >= 2 ? 0.9f : 0.45f;
            if (_frames < 2 || !allowSceneActivation)
            {
                return false;
            }

            _finish?.Invoke();
            _finish = null;
            progress = 1f;
            isDone = true;
            return true;
        }
    }
}

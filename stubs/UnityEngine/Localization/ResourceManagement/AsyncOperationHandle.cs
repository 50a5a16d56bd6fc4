// Stand-in for UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<TObject> (Addressables'
// resource manager, which the Localization package's operations return): an operation that is already done.
// A coroutine that yields it goes on at once (it is an enumerator with nothing to run).
using System.Collections;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed,
    }

    public readonly struct AsyncOperationHandle<TObject> : IEnumerator
    {
        public AsyncOperationHandle(TObject result)
        {
            Result = result;
        }

        public TObject Result { get; }

        public bool IsDone => true;

        public AsyncOperationStatus Status => AsyncOperationStatus.Succeeded;

        public float PercentComplete => 1f;

        public TObject WaitForCompletion() => Result;

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext() => false;

        void IEnumerator.Reset()
        {
        }
    }
}

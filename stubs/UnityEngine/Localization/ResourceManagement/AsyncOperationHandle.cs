// Stand-in for UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<TObject> (Addressables'
// resource manager, which the Localization package's operations return): an operation that is already done.
// A coroutine that yields it goes on at once (it is an enumerator with nothing to run).
using System.Collections;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public readonly struct AsyncOperationHandle<TObject> : IEnumerator
    {
        public AsyncOperationHandle(TObject result)
        {
            Result = result;
        }

        public TObject Result { get; }

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext() => false;

        void IEnumerator.Reset()
        {
        }
    }
}

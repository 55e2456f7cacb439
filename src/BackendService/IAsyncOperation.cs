/*
 * Contract for a background operation that is started with Start, reports its OperationState,
 * return value or exception, and raises OnDone; the cancelable variant adds Cancel.
 */
using System;

namespace BackendService {
    public interface IAsyncOperation {
        event Action<IAsyncOperation> OnDone;
        void Start();
        OperationState OperationState { get; }
        object ReturnValue { get; }
        Exception Exception { get; }
    }

    public interface ICancelableAsyncOperation : IAsyncOperation {
        void Cancel();
    }
}

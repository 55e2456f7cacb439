/*
 * Serves as the base for backend operations, each run as an ExtendedCoroutine on the Server
 * singleton. Construction registers the operation with the server, and Start builds the coroutine
 * from the subclass's MainRoutine and launches it. FinalizeExecution then stops the coroutine,
 * unregisters the operation, records the outcome and raises OnDone. The state moves from
 * NotStarted to Waiting on Start, then to whatever FinalizeExecution is given.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using SimpleJsonLibrary;

namespace BackendService.Implementation
{
    public abstract class Operation : IDisposable, IAsyncOperation, ICancelableAsyncOperation
    {
        private ExtendedCoroutine coroutine;
        private bool isCanceled;
        protected string redirectedUrl;

        public event Action<IAsyncOperation> OnDone;

        protected Operation()
        {
            OperationState = OperationState.NotStarted;
            Server.ServerSingleton.AddOperation(this);
        }

        /// <summary>
        /// Performs the same server removal as FinalizeExecution, for an operation disposed without
        /// finishing.
        /// </summary>
        void IDisposable.Dispose()
        {
            Server.ServerSingleton.RemoveOperation(this);
        }

        public OperationState OperationState
        {
            get;
            protected set;
        }

        public Exception Exception
        {
            get;
            protected set;
        }

        public virtual object ReturnValue
        {
            get { return null; }
        }

        protected abstract IEnumerator MainRoutine();
        /// <summary>
        /// Only a fresh operation that was never cancelled can start; a second Start throws.
        /// </summary>
        public void Start()
        {
            if (isCanceled)
                throw new InvalidOperationException("Can't start an ICancelableAsyncOperation after cancel is called.");
            if (OperationState != OperationState.NotStarted)
                throw new InvalidOperationException("Operation Already Started.");
            coroutine = new ExtendedCoroutine(MainRoutine());
            OperationState = OperationState.Waiting;
            Server.ServerSingleton.StartCoroutine(coroutine);
        }
        /// <summary>
        /// Valid only while Waiting; it stops the coroutine and finishes as Fail with an Operation
        /// Cancelled exception, after which Start also throws.
        /// </summary>
        public void Cancel()
        {
            if (OperationState != OperationState.Waiting)
                throw new InvalidOperationException("Can't cancel an Operation if it was not in Waiting Status.");
            
            isCanceled = true;
            coroutine.Stop();
            FinalizeExecution(OperationState.Fail, new Exception("Operation Cancelled."));
        }

        /// <summary>
        /// Relies on coroutine being set, so it must only run after Start, as it does from
        /// MainRoutine or Cancel.
        /// </summary>
        protected void FinalizeExecution(OperationState operationState = OperationState.Success, Exception exception = null)
        {
            coroutine.Stop();
            Server.ServerSingleton.RemoveOperation(this);
            OperationState = operationState;
            Exception = exception;
            RaiseOnDone();
        }

        private void RaiseOnDone()
        {
            // Exceptions from handlers are logged and not rethrown, so they do not propagate into
            // the operation's coroutine.
            if (OnDone != null)
            {
                try
                {
                    OnDone(this);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
        
        /// <summary>
        /// Clears the url preference, opens the browser, waits until the server flags an unpause,
        /// then reads whatever url was stored in the meantime into redirectedUrl.
        /// </summary>
        protected IEnumerator SendToBrowserAndGetBack(string browserUrl)
        {
            PlayerPrefs.SetString("url", string.Empty);
            Application.OpenURL(browserUrl);
            yield return WaitForGettingBack();
            redirectedUrl = PlayerPrefs.GetString("url");
        }

        public IEnumerator WaitForGettingBack()
        {
            Server.ServerSingleton.UnpauseOperationHappened = false;
            while (!Server.ServerSingleton.UnpauseOperationHappened)
                yield return null;
        } 
        /// <summary>
        /// Waits at most 5000 ms for a connection and simply ends on timeout, so callers must check
        /// IsConnected themselves.
        /// </summary>
        public IEnumerator WaitForReconnection()
        {
            DateTime startTime = DateTime.Now;
            while (!Server.ServerSingleton.IsConnected && (DateTime.Now - startTime).TotalMilliseconds < 5000)
                yield return null;
        }
    }
}

/*
 * Runs a parameterless delegate on a thread-pool thread through the Begin/End asynchronous
 * pattern. BeginRun builds a RunAsyncResult, and its constructor queues the work at once. EndRun
 * blocks until that work has finished, then rethrows any exception the delegate raised. The
 * completion flag and a wait event, created only when first asked for, are guarded by one lock, so
 * a waiter never misses the signal whichever comes first. The optional callback runs on the pool
 * thread once completion is visible.
 */
using System;
using System.Threading;

namespace Analysis
{
    internal static class AsyncActionRunner
    {
        /// <summary>
        /// The state object is only stored and handed back through AsyncState; the work is queued
        /// before this method returns.
        /// </summary>
        public static IAsyncResult BeginRun(this UiInvocationDelegate asynchronizer, object asynchronization, AsyncCallback callback)
        {
            return new RunAsyncResult(asynchronizer, callback, asynchronization);
        }

        public static void EndRun(this UiInvocationDelegate asynchronizer, IAsyncResult result)
        {
            // A null result or one not produced by BeginRun fails the cast and raises
            // InvalidOperationException.
            RunAsyncResult asynchronizerResult = result as RunAsyncResult;

            if (asynchronizerResult == null)
            {
                throw new InvalidOperationException("Wrong async result");
            }

            asynchronizerResult.WaitForCompletion();
        }

        #region Nested Types

        private sealed class RunAsyncResult : IAsyncResult
        {
            /// <summary>
            /// Both int flags hold only 0 or 1, and they are volatile so the reads made outside the
            /// lock see writes from the pool thread.
            /// </summary>
            private volatile int _isCompleted;
            private ManualResetEvent _resetEvent;
            private volatile int _waitHandleCreated;
            private readonly AsyncCallback _callback;
            private readonly object _asyncState;
            private Exception _exception;
            private readonly object _syncRoot = new object();

            public RunAsyncResult(UiInvocationDelegate asynchronizer, AsyncCallback callback, object asyncState)
            {
                _callback = callback;
                _asyncState = asyncState;

                // Because queuing happens in the constructor, the delegate may run, finish and
                // even invoke the callback before BeginRun returns, so CompletedSynchronously
                // stays false.
                Invoke(asynchronizer);
            }

            public bool IsCompleted
            {
                get { return _isCompleted == 1; }
            }

            public bool CompletedSynchronously
            {
                get { return false; }
            }

            public WaitHandle AsyncWaitHandle
            {
                get
                {
                    // This fast path skips the lock once the event exists; the locked check below
                    // stops two threads from each creating an event.
                    if (_waitHandleCreated == 1)
                    {
                        return _resetEvent;
                    }

                    lock (_syncRoot)
                    {
                        if (_waitHandleCreated == 0)
                        {
                            // If the work already finished, the event starts signaled, so a waiter
                            // that asks for the handle late does not block forever.
                            _resetEvent = new ManualResetEvent(_isCompleted == 1);
                            _waitHandleCreated = 1;
                        }
                    }

                    return _resetEvent;
                }
            }

            public object AsyncState
            {
                get { return _asyncState; }
            }

            private void Invoke(UiInvocationDelegate asynchronization)
            {
                bool queued = ThreadPool.QueueUserWorkItem(delegate
                {
                    try
                    {
                        asynchronization();
                    }
                    catch (Exception ex)
                    {
                        // The exception is kept rather than left to escape on the pool thread, so
                        // WaitForCompletion can rethrow it to the caller of EndRun.
                        _exception = ex;
                    }
                    finally
                    {
                        // Setting the flag and signaling under the same lock as handle creation
                        // closes the gap where an event could be created unsignaled just after the
                        // flag is set and then never be signaled.
                        lock (_syncRoot)
                        {
                            _isCompleted = 1;

                            if (_waitHandleCreated == 1)
                            {
                                _resetEvent.Set();
                            }
                        }

                        // The callback runs after completion is published and outside the lock, so
                        // it may call EndRun without blocking.
                        if (_callback != null)
                        {
                            _callback(this);
                        }
                    }
                });
            }

            public void WaitForCompletion()
            {
                // When the work is already done, no wait handle is created or waited on.
                if (_isCompleted == 0)
                {
                    AsyncWaitHandle.WaitOne();
                    AsyncWaitHandle.Close();
                }

                if (_exception != null)
                {
                    throw _exception;
                }
            }
        }

        #endregion
    }
}

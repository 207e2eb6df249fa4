/*
 * Bundles a WaitCallback with the state object to pass it and an ExecutionContext. All three are
 * set only by the constructor and are read back through internal getters, so the bundle cannot be
 * changed after it is built.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Threading;

    sealed class ThreadPoolCallbackState
    {
        private WaitCallback _callback;

        private Object _state;

        private ExecutionContext _executionContext;

        internal ThreadPoolCallbackState(WaitCallback callback, Object state, ExecutionContext executionContext)
        {
            _callback = callback;
            _state = state;
            _executionContext = executionContext;
        }

        internal WaitCallback GetCallback()
        {
            return _callback;
        }

        internal Object GetState()
        {
            return _state;
        }

        internal ExecutionContext GetExecutionContext()
        {
            return _executionContext;
        }
    }
}

/*
 * Holds a WaitCallback, its state object and a captured ExecutionContext together, so all three
 * can travel as one object and be read back later through getters. The fields are set only in the
 * constructor and nothing here changes them.
 */
using System.Threading;

namespace Analysis
{
    internal sealed class ThreadPoolCallbackState
    {
        private WaitCallback _callback;
        private object _state;
        private ExecutionContext _executionContext;

        internal ThreadPoolCallbackState(WaitCallback callback, object state, ExecutionContext executionContext)
        {
            _callback = callback;
            _state = state;
            _executionContext = executionContext;
        }

        internal WaitCallback GetCallback()
        {
            return _callback;
        }

        internal object GetState()
        {
            return _state;
        }

        internal ExecutionContext GetExecutionContext()
        {
            return _executionContext;
        }
    }
}

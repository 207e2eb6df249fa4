using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Carries an exception from a worker thread back to the thread that waits for it.
    /// </summary>
    internal class ExceptionHolder
    {
        private Exception exception;

        public Exception GetException()
        {
            return exception;
        }

        public void SetException(Exception value)
        {
            exception = value;
        }
    }
}

using System;

namespace DocComments
{
    /// <summary>
    /// Ends a command whose failure the user has already been told about.
    /// </summary>
    internal class HandledException : Exception
    {
        public HandledException(string message)
            : base(message)
        {
        }
    }
}

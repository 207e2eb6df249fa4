using System;

namespace DocComments
{
    /// <summary>
    /// The configuration holds no rule for an element (not even the default one).
    /// </summary>
    internal class RuleException : ApplicationException
    {
        public RuleException(string message)
            : base(message)
        {
        }
    }
}

/*
 * Defines a serializable exception whose public constructor always carries the fixed message
 * "Maximum violations exceed"; the protected constructor rebuilds it from serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace TalreLio.CodeItRight.Exceptions
{
    [Serializable]
    sealed class MaxViolationsExceedException : ApplicationException
    {
        public MaxViolationsExceedException() 
            : base(string.Format("Maximum violations exceed", new object[0]))
        {
        }

        protected MaxViolationsExceedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

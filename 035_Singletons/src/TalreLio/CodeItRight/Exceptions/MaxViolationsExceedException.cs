/*
 * Serializable exception whose message is the fixed text "Maximum violations exceed" passed
 * through Singletons.Holder0573.Call with no arguments; the protected constructor restores it from
 * serialized data.
 */
namespace TalreLio.CodeItRight.Exceptions
{
    [System.Serializable]
    sealed class MaxViolationsExceedException : System.ApplicationException
    {
        public MaxViolationsExceedException() : base(Singletons.Holder0573.Call("Maximum violations exceed", new object[0]))
        {
        }
		
        protected MaxViolationsExceedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}

using System;

namespace TalreLio.CodeItRight.Cmd
{
    /// <summary>
    /// The protected constructor lets serialization rebuild the exception across boundaries.
    /// </summary>
    [Serializable()]
    public class CommandLineArgumentException: ArgumentException
    {
        public CommandLineArgumentException() { }
        public CommandLineArgumentException(string message): base(message) { }
        protected CommandLineArgumentException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context): base(info, context) { }
    }
}

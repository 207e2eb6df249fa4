using System;

namespace TalreLio.CodeItRight.Cmd
{
    /// <summary>
    /// A switch the command line lacks or gives wrongly; the program answers with its usage text.
    /// </summary>
    [Serializable()]
    public class CommandLineException: Exception
    {
        public CommandLineException() { }
        public CommandLineException(string message): base(message) { }
        protected CommandLineException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context): base(info, context) { }
    }
}

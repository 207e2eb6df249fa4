/*
 * Exception for an unrecognized XML node met while reading a property file.
 */
using System;

namespace TalreLio.Core.Services
{
    [Serializable]
    internal sealed class UnknownPropertyNodeException : Exception
    {
        private const string MessagePrefix = "Unknown XmlNode in a property file is encountered: ";

        public UnknownPropertyNodeException()
        {}

        /// <summary>
        /// A null node still gives a message, since C# string concatenation treats null as empty
        /// and leaves only the prefix.
        /// </summary>
        public UnknownPropertyNodeException(string node)
            : base(MessagePrefix + node)
        {}
    }
}

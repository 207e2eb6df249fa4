using System;

namespace TalreLio.Core.Services
{
    /// <summary>
    /// Manages the exceptions that are occured during the parsing procedure of a
    /// file property.
    /// </summary>
    [Serializable]
    sealed class UnknownPropertyNodeException : Exception
    {
        /// <summary>
        /// The constant shares its name with the constructor parameter; the class-qualified
        /// reference selects it.
        /// </summary>
        const string message = "Unknown XmlNode in a property file is encountered: ";

        public UnknownPropertyNodeException() { }
        /// <summary>
        /// The argument is appended to the fixed prefix, so callers pass only the offending node
        /// name; null yields just the prefix.
        /// </summary>
        public UnknownPropertyNodeException(string message)
            : base(UnknownPropertyNodeException.message + message) { }
    }
}

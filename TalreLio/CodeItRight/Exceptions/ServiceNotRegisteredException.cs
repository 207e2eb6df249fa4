/*
 * Defines a serializable exception whose message names a service type that is not registered with
 * the service manager; the protected constructor restores it from serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace TalreLio.CodeItRight.Exceptions
{
    [Serializable]
    sealed class ServiceNotRegisteredException : ApplicationException
    {
        private const string MessageFormat = 
            "Service {0} has not been registered with the service manager. Please ensure it is " +
            "registered prior to its use.";

        /// <summary>
        /// The type must not be null, because its FullName fills the message.
        /// </summary>
        public ServiceNotRegisteredException(Type type)
            : base(string.Format(MessageFormat, type.FullName))
        {
        }

        protected ServiceNotRegisteredException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

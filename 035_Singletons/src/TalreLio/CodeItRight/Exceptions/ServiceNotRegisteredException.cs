/*
 * Serializable exception for a service type missing from the service manager. Its message comes
 * from passing the template text and Singletons.InstanceHolder03.Invoke(serviceType) to
 * Singletons.SelfInstanceHolder054.Call.
 */
namespace TalreLio.CodeItRight.Exceptions
{
    [System.Serializable]
    sealed class ServiceNotRegisteredException : System.ApplicationException
    {
		const string ServiceNotRegisteredMessage = "Service {0} has not been registered with the service manager. Please ensure it is registered prior to its use.";
        public ServiceNotRegisteredException(System.Type serviceType) : base(Singletons.SelfInstanceHolder054.Call("Service {0} has not been registered with the service manager. Please ensure it is registered prior to its use.", Singletons.InstanceHolder03.Invoke(serviceType)))
        {
        }
		
        /// <summary>
        /// Serialization constructor; it restores message and state from info, so the type itself
        /// adds no fields.
        /// </summary>
        protected ServiceNotRegisteredException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}

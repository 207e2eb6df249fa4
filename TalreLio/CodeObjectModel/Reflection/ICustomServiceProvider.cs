using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Provides methods for accessing custom services.
    /// </summary>
    public interface ICustomServiceProvider
    {
        /// <summary>
        /// Gets the service object.
        /// </summary>
        /// <param name="serviceType">Type of the service.</param>
        object GetService(Type serviceType);
    }
}

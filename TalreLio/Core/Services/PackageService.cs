using System;
using System.Diagnostics.CodeAnalysis;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Utils;

namespace TalreLio.Core.Services
{
    /// <summary>
    /// A service for accessing running package-related data.
    /// </summary>
    public sealed class PackageService : AbstractService, IPackageService, ICustomServiceProvider
    {
        private object _package;

        /// <summary>
        /// Initializes a new instance of the <see cref="PackageService"/> class.
        /// </summary>
        /// <param name="package">The package.</param>
        public PackageService(object package)
        {
            _package = package;
        }

        /// <summary>
        /// Gets the package's <see cref="Microsoft.VisualStudio.OLE.Interop.IServiceProvider"/>.
        /// </summary>
        /// <value>The package service provider.</value>
        public Microsoft.VisualStudio.OLE.Interop.IServiceProvider ServiceProvider
        {
            get
            {
                return _package as Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
            }
        }

        /// <summary>
        /// Gets the package
        /// </summary>
        /// <value>The package.</value>
        public object Package
        {
            get
            {
                return _package;
            }
        }

        #region ICustomServiceProvider Members

        /// <summary>
        /// Gets the service object of the specified type.
        /// </summary>
        /// <returns>A service object of type <paramref name="serviceType"/>.
        /// -or-
        /// null if there is no service object of type <paramref name="serviceType"/>.
        /// </returns>
        /// <param name="serviceType">An object that specifies the type of service object to get. </param>
        /// <filterpriority>2</filterpriority>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public object GetService(Type serviceType)
        {
            try
            {
                // Without a package, the service is queried from the application object through
                // the OLE service provider instead.
                if (_package == null)
                {
                    IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                    if (ambienceAddInService != null)
                    {
                        Microsoft.VisualStudio.OLE.Interop.IServiceProvider provider = ambienceAddInService.ApplicationObject as Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
                        if (provider != null)
                        {
                            Guid serviceIid = serviceType.GUID;
                            // Asks for IUnknown, and the runtime wrapper is then obtained from
                            // that pointer.
                            Guid guid2 = NativeMethods.IID_IUnknown;
                            IntPtr ppvObject;
                            if (NativeMethods.Succeeded(provider.QueryService(ref serviceIid, ref guid2, out ppvObject)))
                            {
                                try
                                {
                                    return System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(ppvObject);
                                }
                                finally
                                {
                                    // GetObjectForIUnknown takes its own reference, so the one
                                    // returned by QueryService is released here to keep the count
                                    // balanced.
                                    int count = System.Runtime.InteropServices.Marshal.Release(ppvObject);
                                }
                            }
                        }
                    }
                    return null;
                }
                // When a package is set it must implement ICustomServiceProvider; otherwise the
                // cast throws and is logged, and null is returned.
                return ((ICustomServiceProvider)_package).GetService(serviceType);
            }
            catch (Exception ex)
            {
                Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(ex);
            }
            return null;
        }

        #endregion
    }
}

/*
 * Resolves services for callers by a COM-style lookup. When the constructor gets a provider, each
 * request goes to that provider. When it gets null, each request goes through the environment's
 * application object, which is queried as an OLE service provider. Any exception is logged, and
 * null is returned.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Utils;
using IServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace TalreLio.Core.Services
{
	#region PackageService
	public sealed class PackageService : AbstractService, IPackageService, ICustomServiceProvider
	{
		private IServiceProvider serviceProvider;
		
		public PackageService(IServiceProvider package)		
		{
			this.serviceProvider = package;
		}
		
		public IServiceProvider ServiceProvider
		{
			get { return serviceProvider; }
		}
		
		public object GetService(Type serviceType)
		{
			try
			{
				if (serviceProvider != null)
				{
					// The provider must also implement ICustomServiceProvider. If it does not, the
					// cast throws, and the catch below logs the error and returns null.
					return ((ICustomServiceProvider)serviceProvider).GetService(serviceType);
				}
				else
				{
					IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
					if (ambienceAddInService != null)
					{
					    EnvDTE._DTE app = ambienceAddInService.ApplicationObject;
						IServiceProvider sp = app as IServiceProvider;
						if (sp != null)
						{
							// NOTE: IVsTextManager and others are SID
							Guid sidService = serviceType.GUID;
							// The type's GUID serves as the service ID, and IUnknown is requested
							// so that any COM object can be wrapped.
							Guid iidObjectType = NativeMethods.IID_IUnknown;
							IntPtr serviceObject = new IntPtr();
							
							int retVal = sp.QueryService(ref sidService, ref iidObjectType, out serviceObject);
							if(NativeMethods.Succeeded(retVal))
							{
							    try
							    {
								    return Marshal.GetObjectForIUnknown(serviceObject);
							    }
							    finally
							    {
							        // The runtime wrapper returned above holds its own reference,
							        // so the raw reference handed out by QueryService is released
							        // here to balance it.
							        int rem = Marshal.Release(serviceObject);
							    }
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
			return null;
		}
	}
	#endregion
}

/*
 * Hosts an object of a named type inside a separately created AppDomain and invokes its public
 * instance methods by name, so the loaded code can be dropped later by unloading that domain. The
 * constructor builds the domain and then creates the object in it. Run calls into that object, and
 * Unload tears the domain down. The constructor and Run each attach the shared AssemblyLoader
 * resolve handler to the current domain only while they work. Failures are logged through the
 * exception services instead of thrown, unless Run is asked to rethrow.
 */
using System;
using System.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.ExceptionHandling;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services.Configuration;
using System.Runtime.Versioning;
namespace TalreLio.Core.Utils
{
    public sealed class RemoteLoader
    {
        /// <summary>
        /// Set by CreateTempAppDomain and cleared by Unload; it stays null when domain creation
        /// failed.
        /// </summary>
        private AppDomain appDomain;
        /// <summary>
        /// Holds the object returned by CreateInstanceAndUnwrap; it stays null if creation failed,
        /// and the constructor does not report that to its caller.
        /// </summary>
        private object loader;

        public RemoteLoader(string appDomainName, string assemblyName, string typeName)
        {
            CreateTempAppDomain(appDomainName);
            AppDomain currentDomain = AppDomain.CurrentDomain;
            // The handler is attached only while the loader is created and removed in finally, so
            // building several loaders does not stack handlers on the current domain.
            ResolveEventHandler eventHandler = new ResolveEventHandler(AssemblyLoader.Instance.AssemblyResolveEventHandler);
            currentDomain.AssemblyResolve += eventHandler;
            try
            {
                CreateLoader(assemblyName, typeName);
            }
            catch (AppDomainUnloadedException)
            {
                // If the domain was unloaded during creation, a fresh domain is built and creation
                // is tried once more; a second failure is only logged.
                try
                {
                    CreateTempAppDomain(appDomainName);
                    CreateLoader(assemblyName, typeName);
                }
                catch (Exception ex)
                {
                    IHandledExceptionService hes = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                    hes.HandledExceptionHandler(ex);
                }
            }
            catch (Exception ex)
            {
                IHandledExceptionService hes = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                hes.HandledExceptionHandler(ex);
            }
            finally
            {
                currentDomain.AssemblyResolve -= eventHandler;
            }
        }

		#region Public Methods

        public object Run(string methodName, params object[] parameters)
        {
            // Errors are logged and null is returned, so a null result looks the same as a method
            // that returns null.
            return Run(methodName, false, parameters);
        }

        public object Run(string methodName, bool throwException, params object[] parameters)
        {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            ResolveEventHandler eventHandler = new ResolveEventHandler(AssemblyLoader.Instance.AssemblyResolveEventHandler);
            currentDomain.AssemblyResolve += eventHandler;
            try
            {
                if (loader == null)
                    UnhandledExceptionManager.LogHandler("Remote loader: loader is null.");
                Type t = null;
                if ((t = loader.GetType()) != null)
                    return t.InvokeMember(methodName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, loader, parameters);
                else
                    UnhandledExceptionManager.LogHandler("Remote loader: t is null.");
            }
            catch (Exception ex)
            {
                // The bare throw keeps the original stack trace for callers that asked for
                // exceptions.
                if (throwException)
                    throw;
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
            finally
            {
                currentDomain.AssemblyResolve -= eventHandler;
            }
            return null;
        }

        public void Unload()
        {
            if (appDomain != null)
            {
                // The reference is dropped before the domain goes away, so it is not used after
                // unloading.
                loader = null;
                try
                {
                    AppDomain.Unload(appDomain);
                }
                catch (System.Threading.ThreadAbortException)
                {
                }
                catch (Exception ex)
                {
                    IHandledExceptionService hes = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                    hes.LogExceptionHandler(ex);
                }
                // Cleared even when unloading failed, so calling Unload again does nothing.
                appDomain = null;
            }
        }

		#endregion

		#region Private Methods

		private void CreateTempAppDomain(string appDomainName)
		{
			try
			{
				AppDomainSetup appSetup = new AppDomainSetup();
				// Assemblies in the new domain are probed from the installed application folder.
				appSetup.ApplicationBase = FileUtilityService.InstalledAppPath;
				appSetup.ApplicationName = appDomainName;

				try
				{
					// On CLR 4 and later, SetCompatibilitySwitches is called through reflection
					// with one null argument; any failure here is ignored so that domain creation
					// still goes ahead.
					if (Environment.Version.Major >= 4)
					{
						ReflectionUtility.RunMethod("SetCompatibilitySwitches", appSetup, new object[1]);
					}
				}
				catch (Exception)
				{
				}

				appDomain = AppDomain.CreateDomain(appDomainName, null, appSetup);

				if (appDomain == null)
				{
					IHandledExceptionService hes = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					hes.LogHandler("Temp AppDomain was not created!!!");
				}
			}
			catch (Exception ex)
			{
				IHandledExceptionService hes = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				hes.HandledExceptionHandler(ex);
			}
		}

		private void CreateLoader(string assemblyName, string typeName)
		{
			if (appDomain != null)
			{
				try
				{
					// The type is created in the new domain, and the result is unwrapped for use
					// from this domain.
					loader = appDomain.CreateInstanceAndUnwrap(assemblyName, typeName);
				}
				catch (Exception ex)
				{
					IHandledExceptionService hes = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					hes.LogExceptionHandler(ex);
				}

				// This also covers the catch above, where a failed creation leaves loader null.
				if (loader == null)
				{
					IHandledExceptionService hes = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					hes.LogHandler("Remote Loader object was not created successfully");
				}
			}
		}

		#endregion
    }
}

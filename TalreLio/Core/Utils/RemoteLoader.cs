/*
 * Creates a separate AppDomain, instantiates a named type from a named assembly inside it, and
 * calls that object's public instance methods by name through reflection. The constructor runs
 * SetupTempAppDomain and then RunRemoteLoader, which share the appDomain and loader fields. Run
 * uses loader, and Unload drops loader and unloads the domain. Each public entry point attaches
 * the shared AssemblyLoader resolve handler to the current domain only while it runs, and removes
 * it in a finally block. Failures are logged or reported rather than propagated, unless Run is
 * asked to rethrow.
 */
using System;
using System.Reflection;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

namespace TalreLio.Core.Utils
{
    public sealed class RemoteLoader
    {
        /// <summary>
        /// The temporary domain. It is null before setup, after a failed creation, and after
        /// Unload.
        /// </summary>
        private AppDomain appDomain;
        /// <summary>
        /// Result of CreateInstanceAndUnwrap in the temporary domain. It stays null if creation
        /// failed.
        /// </summary>
        private object loader;

        public RemoteLoader(string appDomainName, string assemblyName,
                            string typeName)
        {
            SetupTempAppDomain(appDomainName);
            var currentDomain = AppDomain.CurrentDomain;
            // While the remote object is being created and unwrapped, assembly resolution failures
            // in the current domain go to the shared handler.
            currentDomain.AssemblyResolve += AssemblyLoader.Instance.AssemblyResolveEventHandler;
            try
            {
                RunRemoteLoader(assemblyName, typeName);
            }
            catch (AppDomainUnloadedException)
            {
                // Remote Loader was unloaded, so recreate everything
                try
                {
                    // If the domain was unloaded between setup and instantiation, both steps are
                    // tried once more. A second failure is only reported.
                    SetupTempAppDomain(appDomainName);
                    RunRemoteLoader(assemblyName, typeName);
                }
                catch (Exception ex2)
                {
                    ((IHandledExceptionService)ServiceManager
                        .Services
                        .GetService(typeof(IHandledExceptionService)))
                        .HandledExceptionHandler(ex2);
                }
            }
            catch (Exception ex)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).HandledExceptionHandler(
                    ex);
            }
            finally
            {
                // Removing the handler here stops subscriptions from piling up across
                // constructions.
                currentDomain.AssemblyResolve -= AssemblyLoader.Instance.AssemblyResolveEventHandler;
            }
        }

        public object Run(string methodName, params object[] parameters)
        {
            // Failures are logged and the call returns null instead of throwing.
            return Run(methodName, false, parameters);
        }

        public object Run(string methodName, bool throwException, params object[] parameters)
        {
            var currentDomain = AppDomain.CurrentDomain;
            currentDomain.AssemblyResolve += AssemblyLoader.Instance.AssemblyResolveEventHandler;
            try
            {
                if (loader == null)
                    UnhandledExceptionManager.LogHandler("Remote loader: loader is null.");

                var t = loader.GetType();
                if (t != null)
                {
                    // Binding is limited to public instance methods, with arguments matched by the
                    // default binder. A void method yields null.
                    return t.InvokeMember(methodName,
                                          BindingFlags.Instance | BindingFlags.Public |
                                          BindingFlags.InvokeMethod, null, loader,
                                          parameters);
                }
                else
                    UnhandledExceptionManager.LogHandler("Remote loader: t is null.");
            }
            catch (Exception ex)
            {
                // When throwException is true, the original exception is rethrown with its stack.
                // Otherwise it is logged and execution falls through to return null, so a null
                // result can mean either a failure or a method that returned null.
                if (throwException)
                    throw;
                else
                    UnhandledExceptionManager.LogExceptionHandler(ex);
            }
            finally
            {
                currentDomain.AssemblyResolve -= AssemblyLoader.Instance.AssemblyResolveEventHandler;
            }
            return null;
        }

        public void Unload()
        {
            if (appDomain != null)
            {
                // GC the remote reference..
                loader = null;
                try
                {
                    // ThreadAbortException raised while unloading is swallowed, and any other
                    // exception is logged.
                    AppDomain.Unload(appDomain);
                }
                catch (System.Threading.ThreadAbortException)
                {
                }
                catch (Exception ex)
                {
                    ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(
                        ex);
                }
                // The field is cleared even when the unload failed, so a second call to Unload
                // does nothing.
                appDomain = null;
            }
        }

        private void SetupTempAppDomain(string appDomainName)
        {
            try
            {
                var ads = new AppDomainSetup();
                // The new domain probes for assemblies under the installed application path.
                ads.ApplicationBase = FileUtilityService.InstalledAppPath;
                ads.ApplicationName = appDomainName;

                /*
                 * There is a bug in framework 4.0 in the sense that a known and deliberate 
                 * breaking change causes an exit from legacy unhandled exception policy 
                 * (http://msdn.microsoft.com/en-us/library/smczx12d.aspx). In order to bypass 
                 * the breaking behavior while we are still using old unhandled exception policy, 
                 * we have to set compat switches.
                 */
                try
                {
                    // On runtime major version 4 or later, SetCompatibilitySwitches is called on
                    // the setup object through reflection with a one-element array holding null.
                    // If that fails, the domain is still created with the default setup.
                    if (Environment.Version.Major >= 4)
                    {
#pragma warning disable 219
                        object obj = ReflectionUtility.RunMethod("SetCompatibilitySwitches",
                                                                 ads, new object[1]);
#pragma warning restore 219
                    }
                }
                catch (Exception)
                {
                    // no problem because it's a bug in runtime (http://msdn.microsoft.com/en-us/library/smczx12d.aspx)
                }

                // Null evidence makes the new domain use the current domain's evidence.
                appDomain = AppDomain.CreateDomain(appDomainName, null, ads);
                if (appDomain == null)
                {
                    ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogHandler(
                        "Temp AppDomain was not created!!!");
                }
            }
            catch (Exception ex)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).HandledExceptionHandler(
                    ex);
            }
        }

        private void RunRemoteLoader(string assemblyName, string typeName)
        {
            if (appDomain != null)
            {
                try
                {
                    // For a MarshalByRefObject type this returns a proxy to the remote instance.
                    // For a serializable type it returns a copy.
                    loader = appDomain.CreateInstanceAndUnwrap(assemblyName, typeName);
                }
                catch (Exception ex)
                {
                    ((IHandledExceptionService)ServiceManager
                        .Services
                        .GetService(typeof(IHandledExceptionService)))
                        .LogExceptionHandler(ex);
                }
                // This check also covers the case where the exception above left loader unset.
                if (loader == null)
                {
                    ((IHandledExceptionService)ServiceManager
                        .Services
                        .GetService(typeof(IHandledExceptionService)))
                        .LogHandler("Remote Loader object was not created successfully");
                }
            }
        }
    }
}

/*
 * Enters a system-aware DPI scope by reflection when Constants.VersionAsInt is 17: it loads the
 * Visual Studio utilities assembly at run time and invokes its EnterDpiScope with the SystemAware
 * context. Each failed lookup and any caught exception is logged, and the caller then receives a
 * do-nothing disposable.
 */
namespace TalreLio.Core.Utils
{
    using System;
    using System.Reflection;
    using ExceptionHandling;

    public sealed class DpiAwareness
    {
        public static IDisposable EnterDpiScope()
        {
            // Default result, kept when the version differs, a lookup fails or an exception is
            // caught.
            IDisposable scope = new NoOpScope();
            try
            {
                // Any other version skips the reflective path and returns the no-op scope without
                // logging.
                if (Constants.VersionAsInt == 17)
                {
                    Assembly assembly = Assembly.Load("Microsoft.VisualStudio.Utilities, Version=17.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
                    if (assembly != null)
                    {
                        Type dpiType = assembly.GetType("Microsoft.VisualStudio.Utilities.DpiAwareness", false);
                        Type awarenessContext = assembly.GetType("Microsoft.VisualStudio.Utilities.DpiAwarenessContext", false);
                        if (dpiType != null)
                        {
                            // Selects the overload whose only parameter is the DpiAwarenessContext
                            // type.
                            MethodInfo enter = dpiType.GetMethod("EnterDpiScope", new Type[] { awarenessContext });
                            FieldInfo systemAware = awarenessContext.GetField("SystemAware");
                            if (enter != null && systemAware != null)
                            {
                                // SystemAware is read as a static field, so no target object is
                                // passed.
                                object context = systemAware.GetValue(null);

                                // The caller disposes this object to leave the DPI context. The
                                // log records whether the cast to IDisposable succeeded.
                                scope = enter.Invoke(null, new object[] { context }) as IDisposable;
                                UnhandledExceptionManager.LogHandler("Created DpiAwareness scope: " + (scope != null));
                            }
                            else
                            {
                                UnhandledExceptionManager.LogHandler("Cannot load the EnterDpiScope OR DpiAwarenessContext.");
                            }
                        }
                        else
                        {
                            UnhandledExceptionManager.LogHandler("Cannot load the Microsoft.VisualStudio.Utilities.DpiAwareness type.");
                        }
                    }
                    else
                    {
                        UnhandledExceptionManager.LogHandler("Cannot load the Microsoft.VisualStudio.Utilities, Version=17.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a assembly.");
                    }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("EnterDpiScope: ", ex);
            }
            return scope;
        }

        /// <summary>
        /// Its empty Dispose lets a caller dispose the result even when no scope was entered.
        /// </summary>
        private sealed class NoOpScope : IDisposable
        {
            #region IDisposable Members

            void IDisposable.Dispose()
            {
            }

            #endregion
        }
    }
}

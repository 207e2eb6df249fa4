/*
 * Builds the add-in's services and registers them in the shared ServiceManager.Services registry.
 * The constructor stores the package object, and Initialize(isDesignMode) adds a common set of
 * services plus, outside design mode, runtime-only ones such as the status bar, theme, ambience,
 * UI invoker and notification services. The registry's own InitializeServices is called only after
 * all adds. RegisterCoreServices adds a different set (comment rules, ambience add-in, package,
 * property, code analysis) and initializes the registry again. Each Add method catches and logs
 * its own exception, so one failing service does not stop the rest, and UnloadServices unloads
 * three services by type.
 */
using TalreLio.Core.Services;
using System;
using System.IO;
using System.Reflection;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.GhostDoc;
using TalreLio.Core;

namespace DocComments {
    internal class ServiceBootstrapper {
        /// <summary>
        /// Kept untyped; only AddPackageService reads it, converting it with an as-cast to
        /// VsPackage, so an object of another type reaches PackageService as null instead of
        /// failing at the cast.
        /// </summary>
        private object package;

        /// <summary>Initializes a new instance of the ServiceBootstrapper class.</summary>
        /// 
        /// <param name="package">The package.</param>
        public ServiceBootstrapper(object package) {
            this.package = package;
        }

        /// <summary>Initializes the services for runtime.</summary>
        public void Initialize() {
            // Same as Initialize(false), so the runtime-only services are included.
            Initialize(false);
        }

        /// <summary>Initializes the services.</summary>
        /// 
        /// <param name="isDesignMode">True if only the design mode services are needed.</param>
        public void Initialize(bool isDesignMode) {
            InitializeServices(isDesignMode);
        }

        /// <summary>Registers the core services.</summary>
        internal void RegisterCoreServices() {
            // the following services are needed in design mode and runtime
            AddCommentRuleService();
            // Adds run in this order and failures are only logged, so a service whose add threw is
            // simply absent when the registry is initialized below.
            AddAmbienceAddInService();
            AddPackageService();
            AddPropertyService();
            AddCodeAnalysisService();
			
			// Registry initialization comes after every add in this method, so it covers all five
			// services that registered successfully.
			ServiceManager.Services.InitializeServices();
        }

        /// <summary>Unloads the services.</summary>
        internal void UnloadServices() {
            // Each lookup is null-checked, so a service that was never registered, for example
            // because its add threw and was only logged, is skipped rather than unloaded.
            AmbienceAddInService ambienceService = (AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService));
            if (ambienceService != null) {
                ambienceService.UnloadService();
            }

            PackageService packageService = (PackageService)ServiceManager.Services.GetService(typeof(PackageService));
            if (packageService != null) {
                packageService.UnloadService();
            }

            // Fully qualified to name the same Core PropertyService type that AddPropertyService
            // registers.
            TalreLio.Core.Services.PropertyService propertyService = (TalreLio.Core.Services.PropertyService)ServiceManager.Services.GetService(typeof(TalreLio.Core.Services.PropertyService));
            if (propertyService != null) {
                propertyService.UnloadService();
            }
        }

        /// <summary>Initializes the services.</summary>
        /// 
        /// <param name="isDesignMode">True if only the design mode services are needed.</param>
        private void InitializeServices(bool isDesignMode) {
            // services needed in design mode and runtime
            AddFileUtilityService();
            // The property service is also added by RegisterCoreServices, so running both entry
            // points calls AddService for this type twice.
            AddPropertyService();
            AddDefaultProjectService();
			

            // With isDesignMode true this block is skipped, so design mode gets no status bar,
            // theme or ambience service.
            if (!isDesignMode) {
                // services needed in runtime only
                AddStatusBarService();
                AddThemeService();
				AddAmbienceService();


            }

            // From here, services without a guard are added in both modes; the runtime-only ones
            // are interleaved in separate guarded blocks, keeping the add order the same in each
            // mode.
            AddSolutionParserService();
            AddHandledExceptionService();
            
            AddReferenceService();
            AddThreadService();
			
            AddSolutionPropertyService();

            // The UI invoker is runtime-only and is added after the solution property service.
            if (!isDesignMode) {
                AddUserInterfaceInvokerService();
            }

            // The assembler service is added in both modes.
            AddAssemblerService();

            // The notification service is the last service added, and only at runtime.
            if (!isDesignMode) {
                AddNotificationService();

                

			}
			// Runs once per Initialize call, after every add for the chosen mode, so the registry
			// initializes the full set that registered.
			ServiceManager.Services.InitializeServices();

            // Assembly.Location can be an empty string, for example for an assembly loaded from
            // bytes, so a blank or missing path is logged; the outcome is only a log entry and
            // startup continues.
            string packageLocation = Assembly.GetExecutingAssembly().Location;
            if (packageLocation != null) {
                if (packageLocation.Trim().Length == 0 || !File.Exists(packageLocation)) {
                    UnhandledExceptionManager.LogHandler("TalreLio.GhostDoc.Core location problem: " + packageLocation);
                }
            }

            // Same check for the assembly that defines ServiceManager; both messages share one
            // prefix, so the logged path is what tells the two apart.
            string coreLocation = typeof(ServiceManager).Assembly.Location;
            if (coreLocation != null) {
                if (coreLocation.Trim().Length == 0 || !File.Exists(coreLocation)) {
                    UnhandledExceptionManager.LogHandler("TalreLio.GhostDoc.Core location problem: " + coreLocation);
                }
            }
        }

        /// <summary>Adds the comment rule service.</summary>
        private static void AddCommentRuleService() {
            // Any exception from construction or registration is logged and swallowed, so the
            // caller carries on with the next service.
            try {
                CommentRuleService systemService = new CommentRuleService();
                ServiceManager.Services.AddService(systemService);
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>Adds the package service.</summary>
        private void AddPackageService() {
            try {
                // The as-cast yields null when the stored package is not a VsPackage, and that
                // null is passed to PackageService unchanged.
                PackageService packageService = new PackageService((package as VsPackage));
                ServiceManager.Services.AddService(packageService);
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>Adds the ambience add in service.</summary>
        private static void AddAmbienceAddInService() {
            try {
                // Constructed with both arguments null.
                AmbienceAddInService ambienceService = new AmbienceAddInService(null, null);
                ServiceManager.Services.AddService(ambienceService);
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>Adds the theme service (the host's colours, which the shared progress and message forms read).</summary>
        private static void AddThemeService() {
            try {
                // Registered only at runtime, after the status bar service and before the ambience
                // service.
                ServiceManager.Services.AddService(new Analysis.ThemeService());
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }
        /// <summary>Adds the reference service.</summary>
        private static void AddReferenceService() {
            try {
                ServiceManager.Services.AddService(new ReferenceService());
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>Adds the thread service.</summary>
        private static void AddThreadService() {
            try {
                ServiceManager.Services.AddService(new ThreadService());
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>Adds the handled exception service.</summary>
        private static void AddHandledExceptionService() {
            try {
                ServiceManager.Services.AddService(new HandledExceptionService());
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>Adds the solution parser service.</summary>
        private static void AddSolutionParserService() {
            try {
                ServiceManager.Services.AddService(new SolutionParserService());
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        private static void AddAmbienceService() {
            try {
                // Runtime-only; added last in the first guarded block.
                ServiceManager.Services.AddService(new AmbienceService());
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        private static void AddStatusBarService() {
            try {
                StatusBarService statusBarService = new StatusBarService();
                ServiceManager.Services.AddService(statusBarService);
                // The service is already in the registry when AddStatusBar(null) runs, so if this
                // call throws, the exception is logged but the service stays registered.
                statusBarService.AddStatusBar(null);
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>Adds the default project service.</summary>
        private static void AddDefaultProjectService() {
            try {
                ServiceManager.Services.AddService(new DefaultProjectService());
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        private static void AddPropertyService() {
            try {
                // Shared by RegisterCoreServices and InitializeServices.
                ServiceManager.Services.AddService(new TalreLio.Core.Services.PropertyService());
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>Adds the file utility service.</summary>
        private static void AddFileUtilityService() {
            try {
                // The first service added by InitializeServices in either mode.
                ServiceManager.Services.AddService(new FileUtilityService());
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>Adds the user interface invoker service.</summary>
        private static void AddUserInterfaceInvokerService() {
            try {
                // Registered only when isDesignMode is false.
                ServiceManager.Services.AddService(new UserInterfaceInvokerService());
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>Adds the assembler service.</summary>
        private void AddAssemblerService() {
            try {
                ServiceManager.Services.AddService(new AssemblerService());
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>Adds the notification service.</summary>
        private static void AddNotificationService() {
            try {
                // Constructed with a null argument before it is registered.
                NotificationService notificationService = new NotificationService(null);
                ServiceManager.Services.AddService(notificationService);
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>Adds the code analysis service.</summary>
        private static void AddCodeAnalysisService() {
            try {
                // Reached only through RegisterCoreServices; InitializeServices does not add it.
                ServiceManager.Services.AddService(new CodeAnalysisService());
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>Adds the solution property service.</summary>
        private static void AddSolutionPropertyService() {
            try {
                // Added in both modes, after the thread service and before the UI invoker.
                ServiceManager.Services.AddService(new SolutionPropertyService());
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }
    }
}

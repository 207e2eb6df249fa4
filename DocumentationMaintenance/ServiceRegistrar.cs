/*
 * Registers services in the shared ServiceManager.Services registry and unloads some of them
 * again. An instance keeps an owner object, and only the package service uses it. Initialize adds
 * one of two service sets, chosen by isOutlook, runs the registry's InitializeServices, logs
 * problems with two assembly install locations, and then creates an output window.
 * RegisterCoreServices adds a separate, smaller set and runs InitializeServices again.
 * UnloadServices looks up four of those services by type and unloads each one it finds. Each add
 * is wrapped so that a failure is only logged and the remaining services are still added.
 */
using System;
using System.IO;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;
using TalreLio.Spelling.Services;

namespace DocumentationMaintenance
{
    internal class ServiceRegistrar
    {
        /// <summary>
        /// Read only by InitializePackageService. There it is converted with 'as VsPackage', so an
        /// owner of any other type gives the package service null instead of throwing.
        /// </summary>
        private object owner;

        /// <summary>
        /// Constructor
        /// </summary>
        public ServiceRegistrar(object owner) {
            this.owner = owner;
        }

        /// <summary>
        /// Same as Initialize(false). It takes the full non-Outlook path, which includes creating
        /// the output window.
        /// </summary>
        public void Initialize()
        {
            this.Initialize(false);
        }

        public void Initialize(bool isOutlook)
        {
            // Services must be registered before CreateOutputWindow runs, because that method
            // fetches OutputViewService from the registry rather than creating it.
            this.InitializeServices(isOutlook);
            this.CreateOutputWindow(isOutlook);
        }

        /// <summary>
        /// Adds the rule, shared add-in, package, user settings and theme services in that order.
        /// The user settings service is also added by InitializeServices, so running both paths
        /// adds an XmlUserSettingsService twice. How the registry treats the second add is up to
        /// ServiceManager.
        /// </summary>
        internal void RegisterCoreServices()
        {
            InitializeRuleService();
            InitializeSharedAddinService();
            this.InitializePackageService();
            InitializeUserSettingsService();
            InitializeThemeService();
            // Runs only after all five adds, so each service added above is already in the
            // registry when the registry initializes its services.
            ServiceManager.Services.InitializeServices();
        }

        /// <summary>
        /// Unloads the add-in, package, settings and theme services in that order. The rule service
        /// added by RegisterCoreServices is not looked up here. The null checks let this method run
        /// after a partial startup, for example when an add failed and was only logged, provided
        /// GetService returns null for a type it does not hold.
        /// </summary>
        internal void UnloadServices()
        {
            AmbienceAddInService addInService = (AmbienceAddInService) ServiceManager.Services.GetService(typeof(AmbienceAddInService));
            if (addInService != null)
            {
                addInService.UnloadService();
            }
            PackageService packageService = (PackageService) ServiceManager.Services.GetService(typeof(PackageService));
            if (packageService != null)
            {
                packageService.UnloadService();
            }
            XmlUserSettingsService settingsService = (XmlUserSettingsService) ServiceManager.Services.GetService(typeof(XmlUserSettingsService));
            if (settingsService != null)
            {
                settingsService.UnloadService();
            }
            ThemeService themeService = (ThemeService) ServiceManager.Services.GetService(typeof(ThemeService));
            if (themeService != null)
            {
                themeService.UnloadService();
            }
        }

        /// <summary>
        /// The isOutlook flag decides the set. With false, 20 services are added: file utility,
        /// user settings, project lookup, status bar, ambience, solution loader, handled exception,
        /// reference, thread, spell checker, spelling marker, smart tag status, solution property,
        /// UI invoker, documentation maintenance, help builder, XML comment, Growl, TypeScript and
        /// the parameterless output view. With true, the status bar, ambience, spelling, smart tag,
        /// UI invoker, documentation maintenance and Growl services are skipped, and
        /// OutputViewService(true) is added instead, giving 12.
        /// </summary>
        private void InitializeServices(bool isOutlook)
        {
            InitializeFileUtilityService();
            InitializeUserSettingsService();
            InitializeProjectLookupService();
            if (!isOutlook)
            {
                InitializeStatusBarService();
                InitializeAmbienceService();
            }
            InitializeSolutionLoader();
            InitializeDynamicHelpService();
            InitializeEditorService();
            InitializeThreadService();
            if (!isOutlook)
            {
                InitializeSpellCheckerService();
                InitializeSpellingMarkerService();
                InitializeSmartTagStatusService();
            }
            InitializeSolutionPropertyService();
            // The output view service is added at one of two points: here with the Outlook flag,
            // or near the end with the parameterless constructor. Either way, each call adds
            // exactly one OutputViewService.
            if (isOutlook)
            {
                InitializeOutputViewService(isOutlook);
            }
            if (!isOutlook)
            {
                InitializeUserInterfaceInvokerService();
                InitializeDocumentationMaintenanceService();
            }
            this.InitializeHelpDocumentationBuilder();
            this.InitializeXmlCommentService();
            if (!isOutlook)
            {
                InitializeGrowlMessageService();
            }
            InitializeTypeScriptService();
            if (!isOutlook)
            {
                InitializeOutputViewService();
            }
            // Runs once after every add for the chosen mode, so the registry initializes the
            // complete set together.
            ServiceManager.Services.InitializeServices();

            #region [ check install locatiotns of services ]

            // A null result from CheckLocation means there is nothing to check. Otherwise the path
            // is logged if it has no file-name part or the directory does not exist.
            // Path.GetFileName returns an empty string for a path ending in a separator, such as
            // "C:\\dir\\". The check only logs and never stops startup.
            string cdInstallLocation = PathUtils.CheckLocation(GetType().Assembly);
            if (cdInstallLocation != null) {
                if (String.IsNullOrEmpty(Path.GetFileName(cdInstallLocation)) || !Directory.Exists(cdInstallLocation)) {
                    UnhandledExceptionManager.LogHandler("TalreLio.GhostDoc.Core location problem: " + cdInstallLocation);
                }
            }

            // Same check for the assembly that contains ServiceManager. Both messages use the same
            // prefix, so only the logged path tells the two cases apart.
            string dsInstallLocation = PathUtils.CheckLocation(typeof(ServiceManager).Assembly);
            if (dsInstallLocation != null) {
                if (String.IsNullOrEmpty(Path.GetFileName(dsInstallLocation)) || !Directory.Exists(dsInstallLocation)) {
                    UnhandledExceptionManager.LogHandler("TalreLio.GhostDoc.Core location problem: " + dsInstallLocation);
                }
            }

            #endregion
        }

        #region [ service initialization ]

        /// <summary>
        /// Like every Initialize method below, this catches any exception from the constructor or
        /// from AddService and passes it to UnhandledExceptionManager. One failing service
        /// therefore never stops the ones after it.
        /// </summary>
        private static void InitializeRuleService()
        {
            try
            {
                RuleService service = new RuleService();
                ServiceManager.Services.AddService(service);
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        private void InitializePackageService() {
            try {
                // If owner is not a VsPackage, the constructor receives null rather than throwing
                // an InvalidCastException.
                PackageService service = new PackageService(this.owner as VsPackage);
                ServiceManager.Services.AddService(service);
            }
            catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        private static void InitializeSharedAddinService()
        {
            try
            {
                // Constructed with null for both arguments.
                AmbienceAddInService service = new AmbienceAddInService(null, null);
                ServiceManager.Services.AddService(service);
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        private static void InitializeFileUtilityService() {
            try {
                ServiceManager.Services.AddService(new FileUtilityService());
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        private static void InitializeThreadService() {
            try {
                ServiceManager.Services.AddService(new ThreadService());
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Despite the method name, the service added is HandledExceptionService.
        /// </summary>
        private static void InitializeDynamicHelpService()
        {
            try
            {
                ServiceManager.Services.AddService(new HandledExceptionService());
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        private static void InitializeSolutionLoader() {
            try {
                ServiceManager.Services.AddService(new SolutionLoader());
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        private static void InitializeAmbienceService()
        {
            try
            {
                ServiceManager.Services.AddService(new AmbienceService());
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        private static void InitializeStatusBarService()
        {
            try
            {
                // The service is registered before AddStatusBar(null) is called. If AddStatusBar
                // throws, the service stays in the registry and the exception is only logged.
                StatusBarService service = new StatusBarService();
                ServiceManager.Services.AddService(service);
                service.AddStatusBar(null);
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        private static void InitializeProjectLookupService()
        {
            try
            {
                ServiceManager.Services.AddService(new ProjectLookupService());
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        private static void InitializeUserSettingsService()
        {
            try
            {
                ServiceManager.Services.AddService(new XmlUserSettingsService());
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        private static void InitializeUserInterfaceInvokerService()
        {
            try
            {
                ServiceManager.Services.AddService(new UserInterfaceInvokerService());
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        private void InitializeXmlCommentService()
        {
            try
            {
                ServiceManager.Services.AddService(new XmlCommentService());
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        private void InitializeHelpDocumentationBuilder()
        {
            try
            {
                ServiceManager.Services.AddService(new HelpDocumentationBuilder());
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        private static void InitializeGrowlMessageService()
        {
            try
            {
                // Built with a null argument and, like the other services in this method group,
                // added only when isOutlook is false.
                GrowlMessageService service = new GrowlMessageService(null);
                ServiceManager.Services.AddService(service);
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        private static void InitializeThemeService()
        {
            try
            {
                ServiceManager.Services.AddService(new ThemeService());
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Overload used only on the Outlook path. It passes the flag through to the
        /// OutputViewService constructor.
        /// </summary>
        private static void InitializeOutputViewService(bool isOutlook) {
            try {
                ServiceManager.Services.AddService(new OutputViewService(isOutlook));
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Overload used only on the non-Outlook path. This is the instance that CreateOutputWindow
        /// later looks up.
        /// </summary>
        private static void InitializeOutputViewService() {
            try {
                ServiceManager.Services.AddService(new OutputViewService());
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Acts only when isOutlook is false. It fetches the registered OutputViewService and asks
        /// it to create a window named "GhostDoc". If the service was never added and GetService
        /// returns null, the call throws a NullReferenceException, which the catch logs.
        /// </summary>
        private void CreateOutputWindow(bool isOutlook) {
            if(!isOutlook) {
                try {
                    ((OutputViewService) ServiceManager.Services.GetService(typeof(OutputViewService))).CreateOutputWindow("GhostDoc");
                }
                catch (Exception ex) {
                    UnhandledExceptionManager.LogExceptionHandler(ex);
                }
            }
        }

        private static void InitializeSolutionPropertyService() {
            try {
                ServiceManager.Services.AddService(new SolutionPropertyService());
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        private static void InitializeSpellCheckerService() {
            try {
                ServiceManager.Services.AddService(new SpellCheckerService());
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        private static void InitializeSpellingMarkerService() {
            try {
                ServiceManager.Services.AddService(new SpellingMarkerService());
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        private static void InitializeSmartTagStatusService() {
            try {
                ServiceManager.Services.AddService(new SmartTagStatusService());
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        private static void InitializeDocumentationMaintenanceService() {
            try {
                ServiceManager.Services.AddService(new DocumentationMaintenanceService());
            } catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Despite the method name, the service added is ReferenceService.
        /// </summary>
        private static void InitializeEditorService()
        {
            try
            {
                ServiceManager.Services.AddService(new ReferenceService());
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Added in both modes, after the XML comment service and before the non-Outlook output
        /// view service.
        /// </summary>
        private static void InitializeTypeScriptService() {
            try
            {
                ServiceManager.Services.AddService(new TypeScriptService());
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }
        #endregion
    }
}

/*
 * Builds up and tears down the shared service registry held in ServiceManager.Services.
 * RegisterCoreServices adds four services and initializes the registry. Initialize registers a
 * longer list in a fixed order, initializes the registry again, checks where two assemblies were
 * loaded from, and then opens the output window. UnloadServices looks up the four services that
 * RegisterCoreServices adds and unloads whichever are present. The debug flag, set by one
 * constructor, skips several registrations and the output window, and passes the test directory to
 * the property service.
 */
namespace Singletons
{
    #region Using Directives

    using System;
    using System.IO;
    using System.Reflection;
    using TalreLio.CodeItRight.RulesEngine.Services;
    using TalreLio.CodeItRight.Services;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.Core.Services;

    #endregion


    /// <summary>
    /// Registers, initializes and unloads the services used by the package.
    /// </summary>
    internal sealed class ServiceBootstrapper
    {
        #region Constants and Fields

        /// <summary>
        /// Set only by the debug-mode constructor. An instance built from a package keeps the
        /// default false, so it always takes the non-debug path.
        /// </summary>
        private bool m_debugMode;

        /// <summary>
        /// Set only by the package constructor, so it is null on a debug-mode instance.
        /// AddPackageService hands it to PackageService as the OLE service provider.
        /// </summary>
        private TalreLio.CodeItRight.Package m_package;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceBootstrapper"/> class.
        /// </summary>
        /// <param name="debugMode">if set to <c>true</c> runs in debug mode.</param>
        public ServiceBootstrapper(bool debugMode)
        {
            m_debugMode = debugMode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceBootstrapper"/> class.
        /// </summary>
        /// <param name="package">The package.</param>
        public ServiceBootstrapper(TalreLio.CodeItRight.Package package)
        {
            m_package = package;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            // Null means no test directory. A test directory only reaches PropertyService in debug
            // mode.
            this.Initialize(null);
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="testDirectory">The test directory.</param>
        public void Initialize(string testDirectory)
        {
            // The services must be registered first, because CreateOutputWindow looks up the
            // OutputViewService that is added during this step.
            this.InitializeCoreServices(testDirectory);
            this.CreateOutputWindow();
        }

        /// <summary>
        /// Registers the services needed before the full initialization.
        /// </summary>
        internal void RegisterCoreServices()
        {
            // Registers the four services that UnloadServices later looks up, then initializes the
            // registry at once instead of waiting for Initialize.
            AddCommandHostService();
            AddAmbienceAddInService();
            this.AddPackageService();
            // Null here means no test directory. In debug mode, InitializeCoreServices adds a
            // further PropertyService built with the directory it is given.
            AddPropertyService(null);
            ServiceManager.Services.InitializeServices();
        }

        /// <summary>
        /// Unloads the services.
        /// </summary>
        internal void UnloadServices()
        {
            // Each lookup uses as, so a service that is absent or of another type gives null and
            // its unload is skipped. This covers a registration that failed and was only logged.
            var commandHostService = ServiceManager.Services.GetService(typeof (CommandHostService)) as CommandHostService;
            if (commandHostService != null)
            {
                commandHostService.UnloadService();
            }

            var ambienceService = ServiceManager.Services.GetService(typeof (AmbienceAddInService)) as AmbienceAddInService;
            if (ambienceService != null)
            {
                ((AbstractService)ambienceService).UnloadService();
            }

            var packageService = ServiceManager.Services.GetService(typeof (PackageService)) as PackageService;
            if (packageService != null)
            {
                ((AbstractService)packageService).UnloadService();
            }

            var propertyService = ServiceManager.Services.GetService(typeof (PropertyService)) as PropertyService;
            if (propertyService != null)
            {
                propertyService.UnloadService();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes the core services.
        /// </summary>
        /// <param name="testDirectory">The test directory.</param>
        private void InitializeCoreServices(string testDirectory)
        {
            // Order matters wherever a helper looks up a service registered earlier, as
            // AddSolutionAnalyzer does with the rule service.
            AddFileUtilityService();

            // In debug mode the property service is built around the test directory. Outside debug
            // mode this step adds none.
            if (m_debugMode)
            {
                AddPropertyService(testDirectory);
            }

            AddSolutionLoadService();

            // Debug mode skips this group and every other guarded group below, so a debug run
            // registers only the unguarded services.
            if (!m_debugMode)
            {
                AddUserInterfaceInvoker();
            }

            if (!m_debugMode)
            {
                AddStatusBarService();
                AddAmbienceService();
            }

            AddCompilationUnitService();
            AddExpressionEvaluatorService();
            // The only instance helper in this sequence, because OutputViewService is built with
            // the debug flag.
            this.AddOutputViewService();

            if (!m_debugMode)
            {
                AddCodeReviewService();
                AddResourceService();
            }

            AddHandledExceptionService();
            AddReferenceService();
            AddThreadManagerService();

            if (!m_debugMode)
            {
                AddMessageService();
                AddExtensionService();
            }

            // Must stay before AddSolutionAnalyzer, which fetches the registered IRuleService to
            // build the analyzer.
            AddRuleService();
            AddPluginService();
            AddSolutionAnalyzer();
            AddProfileService();
            AddSqlService();
            AddExcludeLoader();

            if (!m_debugMode)
            {
                AddDocumentMarkerService();
            }

            if (!m_debugMode)
            {
                AddUndoContextService();
                AddUndoTransactionService();
            }

            if (!m_debugMode)
            {
                AddSolutionEventsService();
                AddDocumentEventsService();
            }

            AddCommandRegistryService();
            AddCodeMetricsService();
            AddThemeService();
            AddSolutionPropertyService();

            // Called once after the whole sequence, not after each registration.
            ServiceManager.Services.InitializeServices();

            // Despite its name, this holds the full file path of the executing assembly, which is
            // empty when the assembly was loaded without a file. A blank path or a path to no
            // existing file is logged, not thrown.
            string configurationDirectory = Assembly.GetExecutingAssembly().Location;
            if (configurationDirectory != null)
            {
                if (configurationDirectory.Trim().Length == 0
                    || !File.Exists(configurationDirectory))
                {
                    UnhandledExceptionManager.LogHandler("TalreLio.CodeItRight.Core location problem: " + configurationDirectory);
                }
            }

            // Applies the same check and the same message prefix to the assembly that defines
            // ServiceManager.
            string serviceManagerDirectory = typeof (ServiceManager).Assembly.Location;
            if (serviceManagerDirectory != null)
            {
                if (serviceManagerDirectory.Trim().Length == 0
                    || !File.Exists(serviceManagerDirectory))
                {
                    UnhandledExceptionManager.LogHandler("TalreLio.CodeItRight.Core location problem: " + serviceManagerDirectory);
                }
            }
        }

        /// <summary>
        /// Creates the output window when not in debug mode.
        /// </summary>
        private void CreateOutputWindow()
        {
            // Debug mode opens no output window.
            if (!m_debugMode)
            {
                try
                {
                    // The direct cast throws if the registered object is not an OutputViewService.
                    // If the lookup gives null, the next line throws instead. Either way the
                    // exception lands in the catch and is only logged.
                    OutputViewService outputViewService = (OutputViewService)ServiceManager.Services.GetService(typeof (OutputViewService));
                    outputViewService.CreateOutputWindow(TalreLio.Core.Constants.ApplicationShortName);
                }
                catch (Exception e)
                {
                    UnhandledExceptionManager.LogExceptionHandler(e);
                }
            }
        }

        #endregion

        #region AddServices

        /// <summary>
        /// Like every Add helper below, this wraps construction and registration in its own
        /// try/catch and logs any failure. The calling sequence therefore goes on to the next
        /// service.
        /// </summary>
        private static void AddAmbienceAddInService()
        {
            try
            {
                AmbienceAddInService service = new AmbienceAddInService(null, null);
                ServiceManager.Services.AddService(service);
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddAmbienceService()
        {
            try
            {
                ServiceManager.Services.AddService(new AmbienceService());
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddCodeMetricsService()
        {
            try
            {
                ServiceManager.Services.AddService(new ICodeMetricsService());
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddCodeReviewService()
        {
            try
            {
                ServiceManager.Services.AddService(new CodeReviewService());
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddCommandHostService()
        {
            try
            {
                CommandHostService service = new CommandHostService();
                ServiceManager.Services.AddService(service);
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddCommandRegistryService()
        {
            try
            {
                ServiceManager.Services.AddService(new CommandRegistryService());
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddCompilationUnitService()
        {
            try
            {
                ServiceManager.Services.AddService(new ICompilationUnitService());
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddDocumentEventsService()
        {
            try
            {
                ServiceManager.Services.AddService(new DocumentEventsService());
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddDocumentMarkerService()
        {
            try
            {
                ServiceManager.Services.AddService(new DocumentMarkerService());
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddExcludeLoader()
        {
            try
            {
                ServiceManager.Services.AddService(new ExcludeLoader());
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddExpressionEvaluatorService()
        {
            try
            {
                ServiceManager.Services.AddService(new TalreLio.Refactoring.Services.ExpressionEvaluatorService());
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddExtensionService()
        {
            try
            {
                ExtensionService service = new ExtensionService();
                ServiceManager.Services.AddService(service);
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddFileUtilityService()
        {
            try
            {
                ServiceManager.Services.AddService(new FileUtilityService());
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddHandledExceptionService()
        {
            try
            {
                ServiceManager.Services.AddService(new HandledExceptionService());
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddMessageService()
        {
            try
            {
                MessageService service = new MessageService(null);
                ServiceManager.Services.AddService(service);
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private void AddOutputViewService()
        {
            try
            {
                ServiceManager.Services.AddService(new OutputViewService(m_debugMode));
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private void AddPackageService()
        {
            try
            {
                // The package is cast to the OLE IServiceProvider. A null field passes through the
                // cast as null.
                PackageService service = new PackageService((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)m_package);
                ServiceManager.Services.AddService(service);
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddPluginService()
        {
            try
            {
                ServiceManager.Services.AddService(new PluginService());
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddPropertyService(string testDirectory)
        {
            try
            {
                // testDirectory may be null, as it is when RegisterCoreServices makes this call.
                ServiceManager.Services.AddService(new PropertyService(testDirectory));
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddReferenceService()
        {
            try
            {
                ServiceManager.Services.AddService(new ReferenceService());
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddResourceService()
        {
            try
            {
                ServiceManager.Services.AddService(new ResourceService());
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddRuleService()
        {
            try
            {
                TalreLio.CodeItRight.RulesEngine.Services.RuleService ruleService = new TalreLio.CodeItRight.RulesEngine.Services.RuleService();
                ServiceManager.Services.AddService(ruleService);
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddProfileService()
        {
            try
            {
                ServiceManager.Services.AddService(new TalreLio.CodeItRight.RulesEngine.Services.ProfileService());
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddSolutionAnalyzer()
        {
            try
            {
                // The rule service is fetched by its interface. If the lookup gives null, the
                // analyzer is built with null. An object of another type makes the cast throw,
                // which is logged and leaves the analyzer unregistered.
                IRuleService ruleService = (IRuleService)ServiceManager.Services.GetService(typeof (IRuleService));
                ServiceManager.Services.AddService(new SolutionAnalyzer(ruleService));
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddSolutionEventsService()
        {
            try
            {
                ServiceManager.Services.AddService(new SolutionEventsService());
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddSolutionLoadService()
        {
            try
            {
                ServiceManager.Services.AddService(new SolutionLoadService());
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddSolutionPropertyService()
        {
            try
            {
                ServiceManager.Services.AddService(new SolutionPropertyService());
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddSqlService()
        {
            try
            {
                ServiceManager.Services.AddService(new SqlService());
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddStatusBarService()
        {
            try
            {
                // The service is registered before AddStatusBar runs. If that call throws, the
                // service stays registered and only the error is logged.
                StatusBarService statusBarService = new StatusBarService();
                ServiceManager.Services.AddService(statusBarService);
                statusBarService.AddStatusBar(null);
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddThemeService()
        {
            try
            {
                ServiceManager.Services.AddService(new IThemeService2());
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddThreadManagerService()
        {
            try
            {
                ServiceManager.Services.AddService(new ThreadService());
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddUndoContextService()
        {
            try
            {
                ServiceManager.Services.AddService(new UndoContextService());
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddUndoTransactionService()
        {
            try
            {
                ServiceManager.Services.AddService(new UndoTransactionService());
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        private static void AddUserInterfaceInvoker()
        {
            try
            {
                ServiceManager.Services.AddService(new UserInterfaceInvokerService());
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
        }

        #endregion
    }
}

/*
 * Registers a fixed set of services into the shared ServiceManager.Services registry and provides
 * a command that opens a project wizard in the host IDE. ServiceRegistrar.Initialize adds the core
 * services in a fixed order and calls InitializeServices once. It then checks that two assembly
 * paths exist on disk and, unless layoutShutDown is set, creates the output window. Start
 * separately adds the command registry, add-in, package and property services and initializes
 * again; UnloadServices looks up those same four and unloads whichever are found.
 * LaunchTemplateCommand reads the IDE object from the add-in service, picks a project, builds the
 * wizard's context parameters and launches it, sending failures other than memory exceptions to
 * the handled-exception service.
 */
using System;
using System.IO;
using System.Reflection;
using EnvDTE;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Refactoring.Services;


namespace Analysis {
	#region utility

	/// <summary>
	/// The two constructors set different fields: the bool overload leaves package null, and the
	/// package overload leaves layoutShutDown false, so a package-built registrar always registers
	/// the interface services in AddServices.
	/// </summary>
	sealed class ServiceRegistrar {
		/// <summary>
		/// When true, AddServices skips every interface-facing service, adds the property service
		/// with the config path instead, and passes true to OutputViewService; CreateOutputWindow
		/// then does nothing.
		/// </summary>
		bool layoutShutDown;
		/// <summary>
		/// Handed to PackageService in Start; it is null when the bool constructor was used.
		/// </summary>
		TalreLio.CodeItRight.Package package;
		
		public ServiceRegistrar(bool layoutShutDown) {
			this.layoutShutDown = layoutShutDown;
		}
		
		public ServiceRegistrar(TalreLio.CodeItRight.Package package) {
			this.package = package;
		}
		
		/// <summary>
		/// The null path has an effect only when layoutShutDown is true, because only then does
		/// AddServices pass it to PropertyService.
		/// </summary>
		public void Initialize() {
			Initialize(null);
		}
		
		/// <summary>
		/// Registration must come first because CreateOutputWindow looks up OutputViewService; if
		/// that service failed to register, the lookup gives null and the resulting exception is
		/// logged, not thrown.
		/// </summary>
		public void Initialize(string configPath) {
			AddServices(configPath);
			CreateOutputWindow();
		}
		
		/// <summary>
		/// AddPropertyService(null) runs here whether or not AddServices already added one with a
		/// config path; InitializeServices then runs over the whole registry.
		/// </summary>
		internal void Start() {
			AddCommandRegistryService();
			AddAmbienceAddInService();
			AddPackageService();
			AddPropertyService(null);
			ServiceManager.Services.InitializeServices();
		}
		
		/// <summary>
		/// Each lookup is null-checked because the Add methods log and swallow constructor
		/// failures, so any of these four may be absent from the registry.
		/// </summary>
		internal void UnloadServices() {
			CommandRegistryService commandRegistryService = (CommandRegistryService) 
				ServiceManager.Services.GetService(typeof(CommandRegistryService));
			if (commandRegistryService != null)
			{
				commandRegistryService.UnloadService();
			}
			
			AmbienceAddInService ambienceAddInService = (AmbienceAddInService) 
				ServiceManager.Services.GetService(typeof(AmbienceAddInService));
			if (ambienceAddInService != null)
			{
				ambienceAddInService.UnloadService();
			}
			
			PackageService packageService = (PackageService) 
				ServiceManager.Services.GetService(typeof(PackageService));
			if (packageService != null)
			{
				packageService.UnloadService();
			}
			
			PropertyService propertyService = (PropertyService) 
				ServiceManager.Services.GetService(typeof(PropertyService));
			if (propertyService != null)
			{
				propertyService.UnloadService();
			}
		}
		
		/// <summary>
		/// Order matters where a service reads another while being built: AddAnalyzeService fetches
		/// IRuleService, so AddRuleService must run before it. Since every Add method catches and
		/// logs, one failing service does not stop the later ones.
		/// </summary>
		void AddServices(string configPath) {
			AddFileUtilityService();
			if (layoutShutDown)
			{
				AddPropertyService(configPath);
			}
			AddVsProjectService();
			if (!layoutShutDown)
			{
				AddUserInterfaceInvokerService();
			}
			if (!layoutShutDown)
			{
				AddStatusBarService();
				AddAmbienceService();
			}
			AddSolutionParserService();
			AddExpressionEvaluatorService();
			AddOutputViewService();
			if (!layoutShutDown)
			{
				AddViolationViewGridService();
				AddSessionService();
			}
			AddHandledExceptionService();
			AddReferenceService();
			AddThreadService();
			if (!layoutShutDown)
			{
				AddMessageService();
				AddRenameDialogService();
			}
			AddRuleService();
			AddPluginService();
			AddAnalyzeService();
			AddProfileService();
			AddSqlService();
			AddPageCacheLoader();
			if (!layoutShutDown)
			{
				AddInstantReviewMarkerService();
			}
			if (!layoutShutDown)
			{
				AddUndoContextService();
				AddDocCommentService();
			}
			if (!layoutShutDown)
			{
				AddResourceService();
				AddClassIconService();
			}
			AddStatisticsReporter();
			AddMetricsService();
			AddThemeService();
			AddSolutionPropertyService();
			// A single initialization pass runs only after every service has been added, so
			// services can find each other during it.
			ServiceManager.Services.InitializeServices();
			
			// These checks only log; an empty, whitespace-only or missing path does not stop
			// initialization, and the null check keeps Trim from throwing.
			string statePath = Assembly.GetExecutingAssembly().Location;
			
			if (statePath != null)
			{
				if (statePath.Trim().Length == 0 || !File.Exists(statePath))
				{
					UnhandledExceptionManager.LogHandler("TalreLio.CodeItRight.Core location problem: " +
						statePath);
				}
			}
			
			// The same check is repeated for the assembly that defines ServiceManager, reusing the
			// same message text.
			string coreServicePath = 
				typeof(ServiceManager).Assembly.Location;
			
			if (coreServicePath != null)
			{
				if (coreServicePath.Trim().Length == 0 || !File.Exists(coreServicePath))
				{
					UnhandledExceptionManager.LogHandler("TalreLio.CodeItRight.Core location problem: " +
						coreServicePath);
				}
			}
		}
		
		/// <summary>
		/// Constructs the service, registers it and logs any exception instead of propagating it;
		/// the Add methods below follow this pattern.
		/// </summary>
		static void AddClassIconService() {
			try
			{
				ServiceManager.Services.AddService(new ClassIconService());
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddResourceService() {
			try
			{
				ServiceManager.Services.AddService(new ResourceService());
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddStatisticsReporter() {
			try
			{
				ServiceManager.Services.AddService(new StatisticsReporter());
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddDocCommentService() {
			try
			{
				ServiceManager.Services.AddService(new DocCommentService());
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddUndoContextService() {
			try
			{
				ServiceManager.Services.AddService(new UndoContextService());
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddInstantReviewMarkerService() {
			try
			{
				ServiceManager.Services.AddService(new InstantReviewMarkerService());
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddPageCacheLoader() {
			try
			{
				ServiceManager.Services.AddService(new PageCacheLoader());
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddSqlService() {
			try
			{
				ServiceManager.Services.AddService(new SqlService());
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddProfileService() {
			try
			{
				ServiceManager.Services.AddService(new ProfileService());
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		/// <summary>
		/// Reads the rule service registered earlier in AddServices; if it is missing, the cast of
		/// null succeeds and AnalyzeService receives null.
		/// </summary>
		static void AddAnalyzeService() {
			try
			{
				IRuleService ruleService = 
					(IRuleService) ServiceManager.Services.GetService(typeof(IRuleService));
				ServiceManager.Services.AddService(new AnalyzeService(ruleService));
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddRuleService() {
			try
			{
				RuleService contentLoadingService = new RuleService();
				ServiceManager.Services.AddService(contentLoadingService);
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		/// <summary>
		/// Not static because it reads the package field, which is null for a registrar built with
		/// the bool overload.
		/// </summary>
		void AddPackageService() {
			try
			{
				PackageService packageService = 
					new PackageService(package);
				ServiceManager.Services.AddService(packageService);
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddRenameDialogService() {
			try
			{
				RenameDialogService renameDialogService = new RenameDialogService();
				ServiceManager.Services.AddService(renameDialogService);
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddMessageService() {
			try
			{
				MessageService messageService = new MessageService(null);
				ServiceManager.Services.AddService(messageService);
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddCommandRegistryService() {
			try
			{
				CommandRegistryService commandRegistryService = new CommandRegistryService();
				ServiceManager.Services.AddService(commandRegistryService);
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddAmbienceAddInService() {
			try
			{
				// Built with two null arguments; LaunchTemplateCommand later reads
				// ApplicationObject from this service through IAmbienceAddInService.
				AmbienceAddInService services = new AmbienceAddInService(null, null);
				ServiceManager.Services.AddService(services);
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddThreadService() {
			try
			{
				ServiceManager.Services.AddService(new ThreadService());
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddReferenceService() {
			try
			{
				ServiceManager.Services.AddService(new ReferenceService());
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddHandledExceptionService() {
			try
			{
				ServiceManager.Services.AddService(new HandledExceptionService());
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddSessionService() {
			try
			{
				ServiceManager.Services.AddService(new SessionService());
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddViolationViewGridService() {
			try
			{
				ServiceManager.Services.AddService(new ViolationViewGridService());
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		/// <summary>
		/// Not static because it forwards layoutShutDown to the output view service.
		/// </summary>
		void AddOutputViewService() {
			try
			{
				ServiceManager.Services.AddService(new OutputViewService(layoutShutDown));
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddSolutionParserService() {
			try
			{
				ServiceManager.Services.AddService(new SolutionParserService());
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddExpressionEvaluatorService() {
			try
			{
				ServiceManager.Services.AddService(new ExpressionEvaluatorService());
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddAmbienceService() {
			try
			{
				ServiceManager.Services.AddService(new AmbienceService());
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddStatusBarService() {
			try
			{
				// Registering before AddStatusBar keeps the service in the registry even if
				// AddStatusBar throws; that exception is only logged.
				StatusBarService statusBarService = new StatusBarService();
				ServiceManager.Services.AddService(statusBarService);
				
				statusBarService.AddStatusBar(null);
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddVsProjectService() {
			try
			{
				ServiceManager.Services.AddService(new VsProjectService());
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		/// <summary>
		/// Called from AddServices with the caller's config path when layoutShutDown is true, and
		/// from Start with null.
		/// </summary>
		static void AddPropertyService(string configPath) {
			try
			{
				ServiceManager.Services.AddService(new PropertyService(configPath));
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddFileUtilityService() {
			try
			{
				ServiceManager.Services.AddService(new FileUtilityService());
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddUserInterfaceInvokerService() {
			try
			{
				ServiceManager.Services.AddService(new UserInterfaceInvokerService());
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddMetricsService() {
			try
			{
				ServiceManager.Services.AddService(new MetricsService());
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddThemeService() {
			try
			{
				ServiceManager.Services.AddService(new ThemeService());
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddSolutionPropertyService() {
			try
			{
				ServiceManager.Services.AddService(new SolutionPropertyService());
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		static void AddPluginService() {
			try
			{
				ServiceManager.Services.AddService(new PluginService());
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		/// <summary>
		/// Depends on OutputViewService having been registered by AddServices; the window is named
		/// from TalreLio.Core.Constants.ApplicationShortName.
		/// </summary>
		void CreateOutputWindow() {
			if (!layoutShutDown)
			{
				try
				{
					OutputViewService outputViewService = (OutputViewService) 
						ServiceManager.Services.GetService(typeof(OutputViewService));
					outputViewService.CreateOutputWindow(TalreLio.Core.Constants.ApplicationShortName);
				}
				catch (Exception ex)
				{
					UnhandledExceptionManager.LogExceptionHandler(ex);
				}
			}
		}
	}

	#endregion

	#region command

	/// <summary>
	/// The constructor assigns a fixed value to the inherited windowHandleValue field.
	/// </summary>
	sealed class LaunchTemplateCommand : GridRuleHandlerBase {
		public LaunchTemplateCommand() {
			windowHandleValue = 8726u;
		}

		/// <summary>
		/// Reports the command as supported and enabled unconditionally, with no check of IDE or
		/// solution state.
		/// </summary>
		public override OLECMDF CommandStatus()
		{
			{ return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED; }
		}

		/// <summary>
		/// The argument pointers are not read. If the add-in service is missing, nothing happens;
		/// if no project is found, project.Name throws and the outer catch reports it.
		/// </summary>
		public override void ProcessMessage(IntPtr inArgPtr, IntPtr outArgPtr)
		{
			try
			{
				IAmbienceAddInService aai = 
					(IAmbienceAddInService) ServiceManager.Services.GetService(
					typeof(IAmbienceAddInService));
				
				if (aai != null)
				{
					_DTE dteInstance = aai.ApplicationObject;
					
					Project project = GetFirstProject(dteInstance);
					
					string templateID;
					// A fixed GUID string passed as the first wizard context parameter.
					templateID = "{0F90E1D1-4999-11D1-B6D1-00A0C90F2744}";
					// The seven entries are positional: template id, project name, project items,
					// project directory (from Path.GetDirectoryName of the project's full path),
					// null, the solution's Name property and false.
					object[] contextParams = new object[] {templateID, project.Name, project.ProjectItems,
						 Path.GetDirectoryName(project.FullName), null, dteInstance.Solution.Properties.Item("Name"), false};
					
					// The result may be null, which is why the failure log below spells out "null"
					// explicitly.
					string filepath = RuleTemplateLocator.GetAddRuleWizardPath(dteInstance, project);
					
					try
					{
						dteInstance.LaunchWizard(filepath, ref contextParams);
					}
					catch (Exception)
					{
						// Logs the wizard path, then rethrows so the outer catch also reports the
						// exception through HandledExceptionHandler.
						IHandledExceptionService exceptionService = (IHandledExceptionService) 
							ServiceManager.Services.GetService(typeof(IHandledExceptionService));
						exceptionService.LogHandler("dteInstance.LaunchWizard, templateFilePath: " + 
							(filepath == null ? "null" : filepath));
						throw;
					}
				}
				
			}
			catch (InsufficientMemoryException)
			{
				// Memory exceptions are rethrown so the general catch below cannot swallow them.
				throw;
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception ex)
			{
				// Every other exception is reported and not rethrown; if the handled-exception
				// service is not registered, the lookup gives null and this call itself throws out
				// of the method.
				IHandledExceptionService exceptionService = (IHandledExceptionService) 
							ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				exceptionService.HandledExceptionHandler(ex);
			}
		}
		
		/// <summary>
		/// Tries the first entry of ActiveSolutionProjects, then the solution's first project, and
		/// returns null if neither gives a project or a lookup throws.
		/// </summary>
		EnvDTE.Project GetFirstProject(EnvDTE._DTE dte)
		{
			Array activeProjects = null;
			try
			{
				// A failure here is only logged, and the code falls through to the solution's
				// project list.
				activeProjects = dte.ActiveSolutionProjects as Array;
			}
			catch (Exception ex)
			{
				IHandledExceptionService exceptionService = (IHandledExceptionService) 
							ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				exceptionService.LogExceptionHandler(ex);
			}
			
			try
			{
				if (activeProjects != null)
				{
					if (activeProjects.Length > 0)
					{
						// The as cast yields null rather than throwing if the first element is not
						// a Project, and that null is returned without trying the fallback.
						return activeProjects.GetValue(0) as EnvDTE.Project;
					}
				}
				
				if (dte.Solution != null)
				{
					if (dte.Solution.Projects != null)
					{
                        if (dte.Solution.Projects.Count > 0) 
						{
							// DTE collections are 1-based, so Item(1) is the first project; the
							// Count check above keeps the call from running on an empty
							// collection.
							return dte.Solution.Projects.Item(1);
                        }
					}
				}
			}
			catch (Exception ex)
			{
				IHandledExceptionService exceptionService = (IHandledExceptionService) 
							ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				exceptionService.LogExceptionHandler(ex);
			}
			// A null result makes ProcessMessage throw on project.Name, which its general catch
			// then reports.
			return null;
		}
	}

	#endregion
}

namespace TalreLio.GhostDoc
{
    using System;
    using System.Configuration;
    using System.ComponentModel.Design;
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Microsoft.VisualStudio.OLE.Interop;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.VisualStudio;

    using EnvDTE80;
    using DocComments;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.Core.Services;
    using TalreLio.Core.Utils;
    using TalreLio.GhostDoc.Gui;

    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    /// </summary>
    /// <remarks>
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
    /// to do it: it derives from the Package class that provides the implementation of the 
    /// IVsPackage interface.
    /// </remarks>
    [ProvideToolWindow(typeof(CommentPreviewToolWindow),
       Window = "{34E76E81-EE4A-11D0-AE2E-00A0C90FFFC3}",
       Style = VsDockStyle.Tabbed)]
    [ProvideToolWindowVisibility(typeof(CommentPreviewToolWindow), "f1536ef8-92ec-443c-9ed7-fdadf150da82")]
    [Guid("f646ea44-feb2-4168-802a-80c9b64bb8bb")]
    [ComVisible(true)]
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [DebuggerNonUserCode]
    public sealed class VsPackage : Microsoft.VisualStudio.Shell.Package, IVsInstalledProduct, IOleCommandTarget, IVsShellPropertyEvents, ICustomServiceProvider
    {
        #region Constants

        private const string initializeErrorShutDownMessage =
            "GhostDoc experienced initialization error and has to shut down.\n\nYou can load it again using Tools -> GhostDoc -> Load menu.\nPlease report this to us at support@company.example";

        private const string ghostDocLoadErrorMessage =
            "GhostDoc experienced initialization error and has to shut down.\nPlease report this to us at support@company.example";

        private const string ghostDocErrorMessage =
            "GhostDoc experienced exception '{0}' and cannot continue.\nPlease make sure the directory exists and you have read/write permissions then run GhostDoc again.";

        private const string configurationFolder = "GhostDoc.AddIn";

        private const uint loadCommandId = 8198;

        private const int commandNotSupported = -2147221248;

        private const int unknownCommandGroup = -2147221244;

        private const int virtualRegistryRootPropertyId = -9002;

        #endregion Constants

        #region Private Variables

        private RuleConfigurationFile configuration;

        private uint cookie;

        private bool loaded;

        private bool wasInitializeError;

        /// <summary>
        /// Indicates if InitializeAddIn method was executed.
        /// </summary>
        private bool cInitializeAddInRun = false;

        private Timer toolUpdaterTimer;

        private System.Threading.Timer subscriptionCheckerTimer;

        private static System.Resources.ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        #endregion Private Variables

        #region Constructors

        /// <summary>
        /// Default constructor of the package. Inside this method you can place any 
        /// initialization code that does not require any Visual Studio service because
        /// at this point the package object is created but not sited yet inside Visual Studio 
        /// environment. The place to do all 
        /// the other initialization is the Initialize method.
        /// </summary>
        public VsPackage()
        {
            try
            {
                LoggingService.LogInitialized = true;
                LoggingService.LoggingTarget = LoggingTarget.DebugView;
            }
            catch (Exception ex)
            {
                LoggingService.LogError("VsPackage ctor", ex);
            }
        }

        #endregion Constructors

        #region Public Members

        public RuleConfigurationFile RuleConfigurationFile
        {
            get { return this.configuration; }
            set { this.configuration = value; }
        }

        /// <summary>
        /// Gets or sets if the add-in is loaded or not.
        /// </summary>
        /// <remarks>
        /// If you set the value and it is the same as the existing loaded value, nothing happens.
        /// </remarks>
        public bool Loaded
        {
            get { return this.loaded; }
            set
            {
                if (loaded != value)
                {
                    this.loaded = value;
                    if (loaded)
                    {
                        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("VsPackage Loaded, m_dteApplication != null");
                        bool isToolbarVisible = false;
                        LoadPackage(isToolbarVisible);
                    }
                    else
                    {
                        UnloadPackage();
                    }
                }
            }
        }

        #endregion Public Members

        #region IVsInstalledProduct Members

        public int IdBmpSplash(out uint pIdBmp)
        {
            pIdBmp = 400;
            return VSConstants.S_OK;
        }

        public int IdIcoLogoForAboutbox(out uint pIdIco)
        {
            pIdIco = 400;
            return VSConstants.S_OK;
        }

        public int OfficialName(out string pbstrName)
        {
            pbstrName = GetResourceString("@100");
            return VSConstants.S_OK;
        }

        public int ProductDetails(out string pbstrProductDetails)
        {
            pbstrProductDetails = GetResourceString("@102");
            return VSConstants.S_OK;
        }

        public int ProductID(out string pbstrPID)
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            pbstrPID = version.ToString();
            if (!this.loaded)
            {
                pbstrPID = pbstrPID + "  (Not Loaded)";
            }
            return VSConstants.S_OK;
        }

        #endregion IVsInstalledProduct Members

        #region IOleCommandTarget Members

        int IOleCommandTarget.QueryStatus(
            ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            if (prgCmds == null)
            {
                throw new ArgumentNullException("prgCmds", "prgCmds is null");
            }

            OLECMDF olecmdf = 0;
            uint commandID = prgCmds[0].cmdID;
            int returnCode = VSConstants.S_OK;

            try
            {
                if (pguidCmdGroup == CommandConstants.CommandGroup)
                {
                    if (!this.loaded && commandID != loadCommandId)
                    {
                        prgCmds[0].cmdf = (uint)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE);
                        return (int)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE);
                    }
                    else if (this.loaded && commandID == loadCommandId)
                    {
                        prgCmds[0].cmdf = (uint)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE);
                        return (int)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE);
                    }
                    else if (!this.loaded && commandID == loadCommandId)
                    {
                        prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_ENABLED | (uint)OLECMDF.OLECMDF_SUPPORTED;
                        return returnCode;
                    }

                    var commandService =
                        ServiceManager.Services.GetService(typeof(CommentRuleService)) as CommentRuleService;
                    if (commandService != null && commandService.Contains(commandID))
                    {
                        CommandHandler command = commandService.FindRule(commandID);
                        command.Update(pCmdText);
                        olecmdf = command.CommandFlags();
                    }
                    else
                    {
                        returnCode = commandNotSupported;
                    }
                }
                else
                {
                    return unknownCommandGroup;
                }
            }
            catch (Exception ex)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("VSPackage->QueryStatus", ex);
                LoggingService.LogError(
                    string.Format("Exception thrown in QueryStatus ({0})", commandID), ex);
                return commandNotSupported;
            }

            prgCmds[0].cmdf = (uint)olecmdf;
            return returnCode;
        }

        int IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint cmdID, uint nCmdexecopt,
            IntPtr pvaIn, IntPtr pvaOut)
        {
            int returnCode = VSConstants.S_OK;

            try
            {
                if (pguidCmdGroup == CommandConstants.CommandGroup)
                {
                    var commandService =
                        ServiceManager.Services.GetService(typeof(CommentRuleService)) as CommentRuleService;

                    if (commandService != null && commandService.Contains(cmdID))
                    {
                        CommandHandler command = commandService.FindRule(cmdID);

                        try
                        {
                            command.Execute(pvaIn, pvaOut);
                        }
                        finally
                        {
                            if (command != null)
                            {
                                ((IDisposable)command).Dispose();
                            }
                        }
                    }
                    else
                    {
                        returnCode = commandNotSupported;
                    }
                }
                else
                {
                    returnCode = unknownCommandGroup;
                }
            }
            catch (Exception ex)
            {
                LoggingService.LogError(
                    string.Format("Exception thrown in Exec ({0})", cmdID), ex);
            }

            return returnCode;
        }

        #endregion IOleCommandTarget Members

        #region IVsShellPropertyEvents Members

        public int OnShellPropertyChange(int propid, object var)
        {
            // when zombie state changes to false, finish package initialization
            if ((int)__VSSPROPID.VSSPROPID_Zombie == propid)
            {
                if ((bool)var == false)
                {
                    string version = Core.Constants.Version;
                    LoggingService.LogInfo(
                        "Initialize DTE v" + version);

                    if (version != "8.0" && version != "9.0")
                    {
                        var propertyService =
                            (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                        var isToolLoaded = propertyService.GetProperty("Load", true);
                        if (isToolLoaded)
                        {
                            this.Loaded = true;
                        }
                    }

                    if (version == "10.0" || version == "11.0" || version == "12.0" || version == "14.0" || version == "15.0") 
                    {
                        if (this.loaded && !this.cInitializeAddInRun)
                        {
                            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("Run InitializeAddIn from OnShellPropertyChange");
                            this.InitializeAddIn();
                            this.cInitializeAddInRun = true;
                        }
                    }

                    var shell =
                        this.GetService(typeof(SVsShell)) as IVsShell;
                    if (shell != null)
                    {
                        int hr = ErrorHandler.ThrowOnFailure(shell.UnadviseShellPropertyChanges(this.cookie));
                    }

                    EnvDTE80.DTE2 application = this.GetService(typeof(SDTE)) as EnvDTE80.DTE2;
                    if (application != null)
                    {
                        Core.Constants.Version = application.Version;
                    }

                    // check configuration directory - if the user has mapped the
                    // Documents folder to a network drive show user a warning
                    string configurationFolderPath = Core.Constants.ApplicationDirectory;
                    if (FileUtilityService.IsDirectoryMappedOrNetwork(configurationFolderPath))
                    {
                        var propertyService =
                            (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                        bool result = propertyService.GetProperty("ShowMappedFolderWarning", true);
                        if (result)
                        {
                            var cmb2 = new CustomMessageBoxWithCheckBox(
                                "It appears your Documents folder is mapped to a network drive. " +
                                "This may affect GhostDoc performance and we recommend changing location of the GhostDoc user folder to a local drive." +
                                "\n\nWould you like to change it now?",
                                Core.Constants.ApplicationShortName,
                                MessageBoxIcon.Question, AboutBoxIcon, 92, MessageBoxButtons.YesNo);

                            try
                            {
                                DialogResult dr = DialogResult.No;
                                WinWrapper owner = null;
                                var ambienceAddInService =
                                    (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                                if (ambienceAddInService != null)
                                {
                                    owner = new WinWrapper();
                                    owner.applicationObject = ambienceAddInService.ApplicationObject;
                                }

                                dr = cmb2.ShowDialog(owner);
                                propertyService.SetProperty("ShowMappedFolderWarning", cmb2.ShowDialogAgain.ToString());
                                if (dr == DialogResult.Yes && ambienceAddInService != null)
                                {
                                    var configureCommand = new ConfigureCommand();
                                    configureCommand.ShowConfiguration(ambienceAddInService.ApplicationObject, OptionType.Local);
                                }
                            }
                            finally
                            {
                                if (cmb2 != null)
                                {
                                    ((IDisposable)cmb2).Dispose();
                                }
                            }
                        }
                    }

                    this.cookie = 0;
                }
            }

            return VSConstants.S_OK;
        }

        #endregion IVsShellPropertyEvents Members

        private void toolRefreshTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Only run one time, so stop after the first tick.
                this.toolUpdaterTimer.Enabled = false;

                // Free timer memory by calling Dispose when you are done with the timer.
                this.toolUpdaterTimer.Dispose();
                this.toolUpdaterTimer = null;

                var ambienceAddInService =
                    (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                if (ambienceAddInService != null)
                {
                    new UnloadCommand().Execute(IntPtr.Zero, IntPtr.Zero);
                }
            }
            catch (Exception)
            {
            }
        }

        #region Private
        private void InitializeAddIn()
        {
            try
            {
                var configurationFilePath = LoggingService.GetGhostDocConfigurationFolderPath();

                this.configuration = new RuleConfigurationFile(configurationFilePath);

                if (IsJustInstalled())
                {
                    if (!File.Exists(configurationFilePath))
                    {
                        this.LoadConfiguration();
                        this.configuration.AutomaticRefreshEnabled = false;
                        this.configuration.Configuration.Save(configurationFilePath);
                        this.configuration.AutomaticRefreshEnabled = true;
                    }
                    else if (!SharePointMappingUpgrade.ReplaceSharePoint2010Mapping(configurationFilePath))
                    {
                        this.ShowConfigurationDialog(false);
                        this.LoadConfiguration();
                    }
                    else
                    {
                        this.LoadConfiguration();
                    }
                }
                else
                {
                    this.LoadConfiguration();
                }

                // Attach an event handler to the
                // configuration object so that it can notify the user
                // if it can't successfully reload
                this.configuration.RefreshErrorOccurred += new RefreshErrorEventHandler(configuration_RefreshError);
                this.configuration.FileHasChanged += new System.ComponentModel.CancelEventHandler(configuration_Cancelling);

                // Now that we've told it how to reload, make it reload.
                this.configuration.AutomaticRefreshEnabled = true;

                var propertyService =
                    (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                if (propertyService != null)
                {
                    propertyService.SetProperty("ConfigurationFolderPath", Path.GetDirectoryName(configurationFilePath));
                }
            }
            catch (Exception ex)
            {
                LoggingService.LogError(
                    "Exception thrown in InitializeAddIn(): ", ex);
            }
        }

        private bool IsJustInstalled()
        {
            var result = false;

            try
            {
                var configurationSetupFilePath = Path.Combine(
                    Path.GetDirectoryName(LoggingService.GetGhostDocConfigurationFolderPath()), "GhostDocSetup.xml");

                var configurationSetupFilePathApplication = Path.Combine(
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "GhostDocSetup.xml");

                #region Update installed data from older versions
                if (File.Exists(configurationSetupFilePath))
                {
                    try {
                        File.Delete(configurationSetupFilePath);
                    } catch (Exception) { }
                }
                #endregion Update installed data from older versions

                string installationTimestamp = IntegrationSetup.GetInstallationTimestamp();
                string integrationTimestamp;
                IntegrationSetup.GetIntegrationInformation(
                    configurationSetupFilePathApplication,
                    Core.Constants.Version,
                    out integrationTimestamp);

                if (installationTimestamp == null)
                {
                    IntegrationSetup.SetInstallationTimestamp(integrationTimestamp);
                    result = true;
                }
                else if (installationTimestamp != null && integrationTimestamp != null)
                {
                    if (integrationTimestamp.Length > 0)
                    {
                        if (installationTimestamp != integrationTimestamp)
                        {
                            IntegrationSetup.SetInstallationTimestamp(integrationTimestamp);
                            result = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("IsJustInstalled: ", ex);
            }

            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler(
                string.Format("IsJustInstalled: {0};{1}", result, !this.configuration.Exists));
            if (!result)
            {
                return !this.configuration.Exists;
            }

            return true;
        }

        internal void ShowConfigurationDialog(bool specificConfiguration)
        {
            LoggingService.LogStackTrace();

            WinWrapper owner = null;
            var ambienceAddInService =
                (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            if (ambienceAddInService != null)
            {
                owner = new WinWrapper();
                owner.applicationObject = ambienceAddInService.ApplicationObject;
            }

            RuleConfigurationFile gdc = null;
            if (this.configuration.Exists)
            {
                gdc = new RuleConfigurationFile(this.configuration.FilePath);
            }

            if (gdc == null)
            {
                // check previous configuration and load
                var oldConfigurationPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "FormerVendor\\GhostDoc for VS2005\\Configuration.gdc");

                if (File.Exists(oldConfigurationPath))
                {
                    var configurationFolderPath = Path.GetDirectoryName(this.configuration.FilePath);
                    if (!Directory.Exists(configurationFolderPath))
                    {
                        Directory.CreateDirectory(configurationFolderPath);
                    }

                    try
                    {
                        File.Copy(oldConfigurationPath, this.configuration.FilePath);
                        LoggingService.LogStackTrace();
                        File.Delete(oldConfigurationPath);
                    }
                    catch (Exception) { }

                    if (this.configuration.Exists)
                    {
                        gdc = new RuleConfigurationFile(this.configuration.FilePath);
                    }
                }
            }

            var dlgConfigAction = new ConfigurationDialog(specificConfiguration);
            try
            {
                dlgConfigAction.ConfigurationDocument = gdc;
                dlgConfigAction.OriginalConfiguration = this.configuration;
                dlgConfigAction.InitializeConfiguration();

                var diaResult = dlgConfigAction.ShowDialog(owner);
                if (specificConfiguration && diaResult == DialogResult.Abort)
                {
                    return;
                }
            }
            finally
            {
                if (dlgConfigAction != null)
                {
                    ((IDisposable)dlgConfigAction).Dispose();
                }
            }
        }

        internal void LoadConfiguration()
        {
            if (this.configuration.Exists)
            {
                try
                {
                    this.configuration.Load();
                }
                catch (Exception ex)
                {
                    var notificationService =
                        (NotificationService)ServiceManager.Services.GetService(typeof(NotificationService));
                    notificationService.ShowErrorMessage(string.Format(
                        "Error loading the configuration file:\r\n{0}\r\n\r\nGhostDoc will use the default configuration.\r\n\r\nThe corrupted file will NOT be overwritten unless you\r\ncommit changes in the configuration dialog.",
                        ex.Message));
                    this.configuration.Configuration.Load(Path.Combine(Path.GetDirectoryName(typeof(RuleConfigurationFile).Assembly.Location), RuleConfigurationFile.RuleConfigurationFileName));
                }
            }
            else
            {
                this.configuration.Configuration.Load(Path.Combine(Path.GetDirectoryName(typeof(RuleConfigurationFile).Assembly.Location), RuleConfigurationFile.RuleConfigurationFileName));
                this.configuration.Save();
            }
        }

        private void configuration_RefreshError(object sender, RefreshErrorEventArgs e)
        {
            var ambienceAddInService =
                (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            WinWrapper owner = null;
            if (ambienceAddInService != null)
            {
                owner = new WinWrapper();
                owner.applicationObject = ambienceAddInService.ApplicationObject;
            }

            DialogResult result = MessageBox.Show(
                owner,
                string.Format("The configuration file could not be reloaded:\r\n{0}\r\n\r\nGhostDoc will continue to use the current configuration.", e.Message),
                Platform.GhostDoc.VersionIndependentName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void configuration_Cancelling(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Initialization of the package; this method is called right after the package is sited, so this is the place
        /// where you can put all the initialization code that rely on services provided by VisualStudio.
        /// </summary>
        protected override void Initialize()
        {
            try
            {
                var serviceBootstrapper = new ServiceBootstrapper(this);
                serviceBootstrapper.RegisterCoreServices();
            }
            catch (Exception ex)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(
                    "VSPackage->Initialize", ex);
                this.wasInitializeError = true;

                return;
            }

            LoggingService.LogInfo("Initialize package...");
            CommandFactory.GetCommandFactory(this);

            try
            {
                IVsShell shellService =
                    this.GetService(typeof(SVsShell)) as IVsShell;
                if (shellService != null)
                {
                    int hr = ErrorHandler.ThrowOnFailure(shellService.AdviseShellPropertyChanges(this, out this.cookie));
                }
            }
            catch (Exception ex)
            {
                LoggingService.LogError(
                    "Exception thrown in Initialize(): ", ex);
            }

            LoggingService.LogInfo("The package initialized successfully");
        }

        internal object GetServiceFromShell(Type type)
        {
            return GetService(type);
        }
        #endregion Private

        #region Standard Command Overrides
        /// <summary>
        /// Called when the package is unloaded
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    try
                    {
                        var serviceBootstrapper = new ServiceBootstrapper(this);
                        serviceBootstrapper.UnloadServices();
                    }
                    catch (Exception ex)
                    {
                        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(
                            "VSPackage->Dispose", ex);
                    }

                    ServiceManager.Services.UnloadAllServices();
                    if (new Version(Core.Constants.Version) <= new Version(9, 0))
                    {
                        return;
                    }

                    try
                    {
                        if (this.configuration != null)
                        {
                            this.configuration.AutomaticRefreshEnabled = false;
                            this.configuration.RefreshErrorOccurred -= new
                                RefreshErrorEventHandler(configuration_RefreshError);
                            this.configuration.FileHasChanged -= new
                                System.ComponentModel.CancelEventHandler(configuration_Cancelling);
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggingService.LogError("Exception thrown in Dispose", ex);
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// This method loads a localized string based on the specified resource.
        /// </summary>
        /// <param name="resourceName">Resource to load</param>
        /// <returns>String loaded for the specified resource</returns>
        private string GetResourceString(string resourceName)
        {
            string resourceValue;
            var resourceManager = (IVsResourceManager)
                GetService(typeof(SVsResourceManager));
            if (resourceManager == null)
            {
                throw new InvalidOperationException(
                    "Could not get SVsResourceManager service. " +
                        "Make sure the package is Sited before calling this method");
            }

            Guid packageGuid = GetType().GUID;
            int hr = resourceManager.LoadResourceString(
                ref packageGuid, -1, resourceName, out resourceValue);
            return resourceValue;
        }

        /// <summary>
        /// Called due to Ctrl+Q, Alt+F4, and File-Exit
        /// </summary>
        protected override int QueryClose(out bool canClose)
        {
            return base.QueryClose(out canClose);
        }

        #endregion Standard Command Overrides

        #region Load/Unload

        /// <summary>
        /// Load package. Called when user loads add-in manually or on start when Load property is true.
        /// </summary>
        /// <param name="isToolbarVisible">Indicate if toolbar should be shown</param>
        public void LoadPackage(bool isToolbarVisible)
        {
            if (wasInitializeError)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("LoadPackage, _wasInitializeError = " + wasInitializeError.ToString());
            }
            else
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("LoadPackage v" + Assembly.GetExecutingAssembly().GetName().Version.ToString());
            }

            if (wasInitializeError)
            {
                try
                {
                    var coreBootstrapper = new ServiceBootstrapper(this);
                    coreBootstrapper.RegisterCoreServices();
                    wasInitializeError = false;
                }
                catch (Exception ex)
                {
                    UnloadPackageWithException(ex, false);
                    return;
                }
            }

            try
            {
                var serviceBootstrapper = new ServiceBootstrapper(this);
                serviceBootstrapper.Initialize();
            }
            catch (Exception ex)
            {
                UnloadPackageWithException(ex, false);
                return;
            }

            string version = Core.Constants.Version;
            if (version == "10.0" || version == "11.0" || version == "12.0" || version == "14.0" || version == "15.0")
            {
                var application = this.GetService(typeof(SDTE)) as EnvDTE80.DTE2;
                if (application != null)
                {
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("Run InitializeAddIn from LoadPackage: application != null");
                    this.InitializeAddIn();
                    this.cInitializeAddInRun = true;
                }
            }
            else
            {
                this.InitializeAddIn();
            }

            // Register events
            IVsTrackProjectDocuments2 trackDoc;
            try
            {
                trackDoc = (IVsTrackProjectDocuments2)this.GetService(typeof(SVsTrackProjectDocuments));
                ProjectDocumentsListener.GetInstance().AdviseEvents(trackDoc);
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.GenericExceptionHandler(ex);
            }

            IVsRunningDocumentTable table;
            try
            {
                table = (IVsRunningDocumentTable)this.GetService(typeof(SVsRunningDocumentTable));
                RunningDocumentTableListener.GetInstance().AdviseEvents(table);
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.GenericExceptionHandler(ex);
            }

            try
            {
                TripleSlashCommentListener.GetInstance().AdviseEvents();
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.GenericExceptionHandler(ex);
            }

            IVsSolution solution;
            try
            {
                solution = (IVsSolution)this.GetService(typeof(SVsSolution));
                DteAccessor.GetInstance().AdviseEvents(solution);
                if (solution != null)
                {
                    if (!DteAccessor.GetInstance().IsSolutionLoaded())
                    {
                        if (SolutionQueries.IsSolutionOpen(solution))
                        {
                            if (SolutionQueries.GetSolutionIntProperty(solution) > 0)
                            {
                                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("VsPackage->Initialize-> solution exists...");
                                // the package is loaded after the solution was opened,
                                // so the solution open event was not received
                                if (version != "15.0")
                                {
                                    int hr = DteAccessor.GetInstance().OnAfterOpenSolution(null, 1);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.GenericExceptionHandler(ex);
            }

            // check last time checked subscription/update
            int delay = 900000; // first time in fifteen minutes
            int period = 86400000; // interval of twenty-four hours
            System.Threading.TimerCallback callback = new System.Threading.TimerCallback(this.CheckSubscriptions);
            this.subscriptionCheckerTimer = new System.Threading.Timer(callback, null, delay, period);
        }

        /// <summary>
        /// Unload the package.
        /// </summary>
        public void UnloadPackage()
        {
            this.cInitializeAddInRun = false;
            if (this.subscriptionCheckerTimer != null)
            {
                this.subscriptionCheckerTimer.Dispose();
                this.subscriptionCheckerTimer = null;
            }

            try
            {
                TripleSlashCommentListener.GetInstance().UnadviseEvents();
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.GenericExceptionHandler(ex);
            }

            // even in exception case - call unload
            try
            {
                ServiceManager.Services.UnloadAllServices();
                var serviceBootstrapper = new ServiceBootstrapper(this);
                serviceBootstrapper.RegisterCoreServices();
            }
            catch (Exception ex)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("VSPackage->UnloadPackage", ex);
            }
        }

        /// <summary>
        /// Copies the add-in file into the add-ins folder of the given Visual Studio version.
        /// </summary>
        /// <param name="sourceFilePath">The add-in file to copy.</param>
        /// <param name="visualStudioVersion">The Visual Studio version.</param>
        /// <returns>Path of the add-in file in the add-ins folder.</returns>
        private static string CopyAddInFile(string sourceFilePath, string visualStudioVersion)
        {
            string addInsFolder = GetAddInsFolder(visualStudioVersion);
            if (!Directory.Exists(addInsFolder))
            {
                DirectoryInfo directoryInfo = Directory.CreateDirectory(addInsFolder);
            }
            string addInFilePath = Path.Combine(addInsFolder, configurationFolder);

            if (!File.Exists(addInFilePath))
            {
                File.Copy(sourceFilePath, addInFilePath, false);
            }
            return addInFilePath;
        }

        /// <summary>
        /// Gets the add-ins folder of the given Visual Studio version.
        /// </summary>
        /// <param name="visualStudioVersion">The Visual Studio version.</param>
        /// <returns>Path of the add-ins folder.</returns>
        private static string GetAddInsFolder(string visualStudioVersion)
        {
            string addInsFolderFormat = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Microsoft\\VisualStudio\\{0}\\Addins");
            return string.Format(CultureInfo.CurrentCulture, addInsFolderFormat, visualStudioVersion);
        }

        public string GetVersion()
        {
            IVsShell shell = (IVsShell)this.GetService(typeof(SVsShell));

            object propertyValue = null;
            int hr;
            if (shell != null)
            {
                hr = shell.GetProperty(virtualRegistryRootPropertyId, out propertyValue);

                if (propertyValue != null)
                {
                    string val = (string)propertyValue;

                    if (val.Length > 3)
                    {
                        int point = val.LastIndexOf(@"\");
                        if (point >= 0)
                        {
                            val = val.Substring(point + 1);
                            if (val.ToLower(CultureInfo.InvariantCulture).EndsWith("exp"))
                            {
                                return val.Substring(0, val.Length - 3);
                            }
                            else
                            {
                                return val;
                            }
                        }
                    }
                }
            }
            return "9.0";
        }

        private void UnloadPackageWithException(Exception exception, bool useMessageBox)
        {
            this.loaded = false;
            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("VSPackage->UnloadPackageWithException", exception);

            if (!useMessageBox)
            {
                var ambienceAddInService =
                    (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                if (ambienceAddInService != null)
                {
                    var owner = new WinWrapper();
                    owner.applicationObject = ambienceAddInService.ApplicationObject;
                    if (owner.applicationObject != null
                        && owner.applicationObject.MainWindow != null
                        && owner.applicationObject.MainWindow.Visible
                        && owner.applicationObject.MainWindow.HWnd != IntPtr.Zero)
                    {
                        bool messageShown = false;
                        if (exception is UnauthorizedAccessException)
                        {
                            messageShown = true;
                            var notificationService =
                                (NotificationService)ServiceManager.Services.GetService(typeof(NotificationService));
                            notificationService.ShowErrorMessage(
                                string.Format(CultureInfo.CurrentCulture, ghostDocErrorMessage, exception.Message));
                        }

                        if (!messageShown)
                        {
                            var notificationService =
                                (NotificationService)ServiceManager.Services.GetService(typeof(NotificationService));
                            notificationService.ShowErrorMessage(initializeErrorShutDownMessage);
                        }
                    }
                }
            }
            else if (exception is UnauthorizedAccessException)
            {
                MessageBox.Show(string.Format(CultureInfo.CurrentCulture, ghostDocErrorMessage, exception.Message));
            }
            else
            {
                MessageBox.Show(ghostDocLoadErrorMessage);
            }

            this.toolUpdaterTimer = new Timer();
            this.toolUpdaterTimer.Interval = 1000;
            this.toolUpdaterTimer.Tick += new EventHandler(toolRefreshTimer_Tick);
            this.toolUpdaterTimer.Enabled = true;
        }
        #endregion Load/Unload

        #region CheckSubscriptions

        /// <summary>
        /// Check subscription status. Run in separate thread by timer.
        /// </summary>
        /// <param name="state">Object passed from Timer.</param>
        private void CheckSubscriptions(object state)
        {
            try
            {
                IPropertyService propertyService =
                    (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                bool checkNewVersion = propertyService.GetProperty("CheckNewVersion", true);
                if (!checkNewVersion) { return; }

                int updateFrequency = GetFrequencyHours();
                if (updateFrequency < 0) { return; }

                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("CheckSubscriptions method start");

                IHandledExceptionService hes = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

                string lastUpdateDateString = propertyService.GetProperty("LastUpdateDate", String.Empty);
                if (lastUpdateDateString != null && lastUpdateDateString.Length > 0)
                {
                    try
                    {
                        DateTime lastUpdateDate = DateTime.MinValue;
                        try
                        {
                            lastUpdateDate = DateTime.ParseExact(lastUpdateDateString, "g", CultureInfo.CurrentCulture);
                        }
                        catch (Exception exc)
                        {
                            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(
                                "VSPackage->CheckSubscriptions, lastUpdateDateString = " + lastUpdateDateString + ": ", exc);
                            lastUpdateDate = DateTime.Parse(lastUpdateDateString, CultureInfo.CurrentCulture);
                        }

                        DateTime dtnow = DateTime.Now;
                        TimeSpan ts = new TimeSpan(dtnow.Ticks - lastUpdateDate.Ticks);
                        int hours = ts.Days * 24 + ts.Hours;
                        if (hours <= updateFrequency)
                        {
                            hes.LogHandler("Finish CheckSubscriptions without updating, last update was " + hours + " hours ago.");
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("VSPackage->CheckSubscriptions", ex);

                        hes.LogHandler("Finish CheckSubscriptions without updating, because of error during get last update date, lastUpdateDateString = " + lastUpdateDateString);
                        return;
                    }
                }

                if (DteAccessor.GetInstance().IsInDebugMode())
                {
                    hes.LogHandler("Unexpected finish of automatic update, because in debug mode.");
                    return;
                }

                IAmbienceAddInService ambienceAddInService =
                    (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                if (ambienceAddInService != null)
                {
                    var cmd = new CheckLatestVersionCommand();
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("CheckSubscriptions run UpdateRulesCommand...");
                    UserInterfaceInvokerService _uiInvoker =
                                (UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService));
                    if (_uiInvoker != null)
                    {
                        MethodInvoker del = delegate
                        {
                            _uiInvoker.InvokeOnUserInterface(
                                () =>
                                {
                                    try
                                    {
                                        cmd.CheckLatestVersion(ambienceAddInService.ApplicationObject, true);
                                    }
                                    catch (Exception ex)
                                    {
                                        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("VSPackage->CheckSubscriptions, Execute", ex);
                                    }
                                });
                        };
                        del.Invoke();
                    }
                }
            }
            catch (Exception ex)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(ex);
            }
            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("CheckSubscriptions method finished");
        }

        /// <summary>
        /// Get the update check frequency in hours.
        /// </summary>
        /// <returns>Update frequency</returns>
        private int GetFrequencyHours()
        {
            string frequency = string.Empty;
            IPropertyService propertyService =
                (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            frequency = propertyService.GetProperty("CheckUpdateFrequency", "Every Week");

            if (String.Compare(frequency, "Every Hour", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return 1;
            }
            else if (String.Compare(frequency, "Every Day", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return 24;
            }
            else if (String.Compare(frequency, "Every Week", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return 24 * 7;
            }
            else if (String.Compare(frequency, "Every Month", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return 24 * 30;
            }
            return -1;
        }

        #endregion CheckSubscriptions

        #region ICustomServiceProvider Members

        /// <summary>
        /// Gets a type-specified service from the Visual Studio.
        /// </summary>
        /// <param name="type">Type of wanted service</param>
        /// <returns>Reference from the Visual Studio of specified service</returns>
        object ICustomServiceProvider.GetService(Type type)
        {
            return GetService(type);
        }

        #endregion ICustomServiceProvider Members

        #region Resource Strings

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager(
                        typeof(VsPackage).FullName, typeof(VsPackage).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string OfficialNameText
        {
            get
            {
                return ResourceManager.GetString("100", resourceCulture);
            }
        }

        internal static string _101
        {
            get
            {
                return ResourceManager.GetString("101", resourceCulture);
            }
        }

        internal static string ProductDetailsText
        {
            get
            {
                return ResourceManager.GetString("102", resourceCulture);
            }
        }

        internal static string _103
        {
            get
            {
                return ResourceManager.GetString("103", resourceCulture);
            }
        }

        internal static string _104
        {
            get
            {
                return ResourceManager.GetString("104", resourceCulture);
            }
        }

        internal static string _105
        {
            get
            {
                return ResourceManager.GetString("105", resourceCulture);
            }
        }

        internal static string _150
        {
            get
            {
                return ResourceManager.GetString("150", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SplashBitmap
        {
            get
            {
                object obj = ResourceManager.GetObject("300", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon AboutBoxIcon
        {
            get
            {
                object obj = ResourceManager.GetObject("400", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ToolDictionary
        {
            get
            {
                object obj = ResourceManager.GetObject("ToolDictionary", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ToolUserDictionary
        {
            get
            {
                object obj = ResourceManager.GetObject("ToolUserDictionary", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        #endregion Resource Strings
    }
}

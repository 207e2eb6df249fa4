/*
 * Hosts a Visual Studio package that loads and unloads a rule-based add-in inside the IDE, routes
 * the add-in's menu commands and reports product details to the shell. Initialize registers the
 * editor factory, core services and a shell-property subscription. Once the shell finishes
 * starting, OnShellPropertyChange sets Loaded, and that setter runs GlobalInitialization or
 * GlobalShutdown. QueryStatus and Exec send command ids of one command group to registered
 * handlers, or to command classes chosen by id range. State is shared through
 * ServiceManager.Services, the fIsLoaded flag and a threading timer that periodically runs
 * CheckSubscriptions to look for rule updates.
 */
namespace TalreLio.CodeItRight
{
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.OLE.Interop;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using TalreLio.CodeItRight.Gui;
    using TalreLio.CodeItRight.Gui.Licensing;
    using TalreLio.CodeItRight.RulesEngine.Services;
    using TalreLio.CodeItRight.Sdk.Core.Collections;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.Core.Services;
    using TalreLio.Core.Utils;
    using Singletons;
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;
    using Timer = System.Windows.Forms.Timer;
    using Constants = TalreLio.Core.Constants;

    [DefaultRegistryRoot("Software\\Microsoft\\VisualStudio\\10.0Exp"), ProvideMenuResource("Menus.ctmenu", 1), ProvideLoadKey("Standard", "1.0", "CodeIt.Right", "daldaNo.com, LLC", 1), Guid("485fbbb9-edfa-4775-94f3-79ed9d5ce70e"), LicenseProvider(typeof(CIRLicenseProvider)), PackageRegistration(UseManagedResourcesOnly=true)]
    public sealed partial class VsPackage : Package, IVsInstalledProduct, IVsShellPropertyEvents
    {
        // Fields
        private const string cOOMerrorDlgText = "CodeIt.Right experienced initialization error and has to shut down.\n\nYou can load it again using CodeIt.Right -> Load menu.\nPlease report this to us at support@vendor.example";
        /// <summary>
        /// Console version of the initialization error text, printed by GlobalExceptionHandling in
        /// command-line mode when the exception is not an UnauthorizedAccessException.
        /// </summary>
        private const string cOOMerrorStdout = "CodeIt.Right experienced initialization error and has to shut down.\nPlease report this to us at support@vendor.example";
        /// <summary>
        /// Static, so every package instance and the static ShowOomDialog share one dialog
        /// instance; Dispose(true) disposes both boxes and sets them to null.
        /// </summary>
        private static OomMessageBox cOomMessageBox = new OomMessageBox();
        /// <summary>
        /// Alternative dialog that ShowOomDialog shows instead of the first one when the parser
        /// service is set to optimize for speed.
        /// </summary>
        private static OomMessageBox2 cOomMessageBox2 = new OomMessageBox2();
        /// <summary>
        /// Format string whose {0} receives the exception message; it is used only for
        /// UnauthorizedAccessException, in both dialog and console form.
        /// </summary>
        private const string cUnexpectedErrorText = "CodeIt.Right experienced exception '{0}' and cannot continue.\nPlease make sure the directory exists and you have read/write permissions then run CodeIt.Right again.";
        private EditorFactory editorFactory;
        /// <summary>
        /// Backing field for Loaded. GlobalExceptionHandling clears it directly, which skips the
        /// setter and therefore also skips GlobalShutdown.
        /// </summary>
        private bool fIsLoaded;
        private MarkerTypeProvider fMarkerTypeProvider;
        /// <summary>
        /// Created at the end of GlobalInitialization to call CheckSubscriptions on a thread-pool
        /// thread; GlobalShutdown disposes it and sets it to null.
        /// </summary>
        private System.Threading.Timer fSubscriptionTimer;
        /// <summary>
        /// Records that the stored toolbar visibility has been applied, so OnShellPropertyChange on
        /// older shell versions applies it only once; GlobalShutdown resets it.
        /// </summary>
        private bool fToolBarVisibilityInitialized;
        /// <summary>
        /// Cookie returned by AdviseShellPropertyChanges in Initialize, which OnShellPropertyChange
        /// needs to unadvise; it is zeroed after that.
        /// </summary>
        private uint fVSPackageCookie;
        /// <summary>
        /// Set when core service registration fails in Initialize, so that GlobalInitialization
        /// retries the registration before doing anything else.
        /// </summary>
        private bool fServicesRegistrationFailed;
        /// <summary>
        /// One-shot UI timer created by GlobalExceptionHandling; its tick handler disposes it and
        /// runs the announcement command.
        /// </summary>
        private Timer timerFeatureIntro;
        /// <summary>
        /// Disposed and set to null by hotFeatureIntroHide_Tick on its first tick.
        /// </summary>
        private Timer timerFeatureIntroHide;

        // Methods
        public VsPackage()
        {
        }

        /// <summary>
        /// Switching this flag is how the add-in is loaded or unloaded at run time;
        /// OnShellPropertyChange sets it to true at startup.
        /// </summary>
        public bool Loaded
        {
            get
            {
                return this.fIsLoaded;
            }
            set
            {
                // Only a real change has any effect, so setting the same value twice neither
                // initializes twice nor shuts down twice.
                if (this.fIsLoaded != value)
                {
                    this.fIsLoaded = value;
                    if (this.fIsLoaded)
                    {
                        // Initialization runs only when this registry check returns 3415; any
                        // other result leaves the flag true without initializing.
                        if (RegistryAccess.CheckForFooValue() == 3415)
                        {
                            IPropertyService service = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
                            // The stored visibility defaults to true when the property is missing,
                            // and GlobalInitialization reapplies it to the command bar.
                            bool isToolbarVisible = service.GetProperty("IsToolbarVisible", true);
                            this.GlobalInitialization(isToolbarVisible);
                        }
                    }
                    else
                    {
                        IPropertyService service2 = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
                        // The toolbar's current visibility is read before GlobalShutdown hides it,
                        // so the next load restores the state the user last saw.
                        bool isVisible = this.IsToolBarVisibility();
                        service2.SetProperty("IsToolbarVisible", isVisible.ToString());
                        this.GlobalShutdown();
                    }
                }
            }
        }

        /// <summary>
        /// Public entry point that runs the disposing path of Dispose(bool).
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Both static message boxes are disposed and cleared; base disposal still runs in
                // the finally block if this throws.
                if (disposing)
                {
                    cOomMessageBox.Dispose();
                    cOomMessageBox2.Dispose();
                    cOomMessageBox = null;
                    cOomMessageBox2 = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Reports S_OK without storing the provider.
        /// </summary>
        public int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp)
        {
            return 0;
        }

        /// <summary>
        /// Runs when the shell sites the package, and the order of steps matters. The
        /// shell-property subscription comes first so that OnShellPropertyChange can later trigger
        /// loading. Core services must be registered before settings are read. A registration
        /// failure sets fServicesRegistrationFailed and returns early, skipping settings and
        /// templates, so that GlobalInitialization can retry.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            this.editorFactory = new EditorFactory();
            base.RegisterEditorFactory(this.editorFactory);
            try
            {
                IVsShell shellService = this.GetService(typeof(SVsShell)) as IVsShell;
                if (shellService != null)
                {
                    // The cookie goes into fVSPackageCookie for the matching unadvise. A failure
                    // here is only logged, and the package then gets no startup notification.
                    ErrorHandler.ThrowOnFailure(shellService.AdviseShellPropertyChanges(this, out this.fVSPackageCookie));
                }
            }
            catch (Exception exception)
            {
                UnhandledExceptionManager.LogExceptionHandler(exception);
            }
            try
            {
                ServiceBootstrapper bootstrapper = new ServiceBootstrapper(this);
                bootstrapper.RegisterCoreServices();
            }
            catch (Exception exception2)
            {
                UnhandledExceptionManager.LogExceptionHandler(exception2);
                this.fServicesRegistrationFailed = true;
                return;
            }
            try
            {
                // A missing settings file is not fatal: instant review is switched off and startup
                // continues. Any other exception from Load leaves Initialize.
                SettingsLoader.Load();
            }
            catch (FileNotFoundException)
            {
                IPropertyService service2 = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
                if (service2 != null)
                {
                    service2.SetProperty("InstantReview", false.ToString());
                }
            }
            // Seeds the user templates folder from the install folder only if the user folder does
            // not exist yet.
            CopyInstalledTemplates();
            this.CompleteInitialization();
        }

        /// <summary>
        /// Shuts down the loaded features first and then unloads services. GlobalShutdown runs even
        /// if the package was never loaded. Unload failures are logged, and the base Close result
        /// is returned either way.
        /// </summary>
        protected override int Close()
        {
            this.GlobalShutdown();
            try
            {
                ServiceBootstrapper bootstrapper = new ServiceBootstrapper(this);
                bootstrapper.UnloadServices();
            }
            catch (Exception exception)
            {
                UnhandledExceptionManager.LogExceptionHandler(exception);
            }
            return base.Close();
        }

        protected override void ResetDefaults(uint flags)
        {
        }

        /// <summary>
        /// Tool windows are not created this way; the result is OLECMDERR_E_NOTSUPPORTED
        /// (0x80040100).
        /// </summary>
        protected override int CreateTool(ref Guid guidPersistenceSlot)
        {
            return -2147221248;
        }

        protected override bool QueryClose()
        {
            // Saves the toolbar visibility while the IDE can still report it. Errors are logged
            // and never stop closing.
            try
            {
                if (this.fIsLoaded)
                {
                    IPropertyService service = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
                    bool isVisible = this.IsToolBarVisibility();
                    string value = isVisible.ToString();
                    if (service != null)
                    {
                        service.SetProperty("IsToolbarVisible", value);
                    }
                }
            }
            catch (Exception exception)
            {
                UnhandledExceptionManager.LogExceptionHandler("QueryClose: ", exception);
            }
            return base.QueryClose();
        }

        /// <summary>
        /// Only the first entry of prgCmds is read and updated. In the package's own group the load
        /// state decides first: command 0x2250 is shown and enabled only while unloaded, every
        /// other command is hidden while unloaded, and 0x2250 is hidden once loaded. Other ids go
        /// to a handler registered with CommandHostService, or else to a command class chosen by id
        /// range; for example, 0x3300 falls in [0x3220, 0x4220) and is handled by RulesCommand.
        /// </summary>
        protected override int QueryStatus(ref Guid guidCmdGroup, uint cmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            if (prgCmds == null)
            {
                throw new NullReferenceException("QueryStatus");
            }
            OLECMDF flags = (OLECMDF) 0;
            int hr = 0;
            if (guidCmdGroup == ProductIdentity.ClassGuids.ClassGuid02)
            {
                uint commandId = prgCmds[0].cmdID;
                if (!this.fIsLoaded && (commandId != 0x2250))
                {
                    // 0x11 is OLECMDF_SUPPORTED | OLECMDF_INVISIBLE, and the same value is also
                    // returned as the result code.
                    prgCmds[0].cmdf = 0x11;
                    return 0x11;
                }
                if (this.fIsLoaded && (commandId == 0x2250))
                {
                    prgCmds[0].cmdf = 0x11;
                    return 0x11;
                }
                if (!this.fIsLoaded && (commandId == 0x2250))
                {
                    // 3 is OLECMDF_SUPPORTED | OLECMDF_ENABLED, returned with S_OK.
                    prgCmds[0].cmdf = 3;
                    return hr;
                }
                CommandHostService service = (CommandHostService) ServiceManager.Services.GetService(typeof(CommandHostService));
                if ((service != null) && service.HasCommand(commandId))
                {
                    CommandStatusHandler item = service.GetCommand(commandId);
                    // A registered handler may write its own menu text into pCmdText before
                    // reporting its flags.
                    item.SetCommandText(pCmdText);
                    flags = item.GetStatus();
                }
                else if ((commandId >= 0x2520) && (commandId < 0x3220))
                {
                    SettingsCommand manager2 = new SettingsCommand(commandId, pCmdText);
                    flags = manager2.GetStatus();
                    // When the range class does not claim the id, the result is
                    // OLECMDERR_E_NOTSUPPORTED, but its flags are still copied into cmdf at the
                    // end.
                    if ((flags & OLECMDF.OLECMDF_SUPPORTED) == 0)
                    {
                        hr = -2147221248;
                    }
                }
                else if ((commandId >= 0x3220) && (commandId < 0x4220))
                {
                    RulesCommand manager3 = new RulesCommand(commandId, pCmdText);
                    flags = manager3.GetStatus();
                    if ((flags & OLECMDF.OLECMDF_SUPPORTED) == 0)
                    {
                        hr = -2147221248;
                    }
                }
                else if ((commandId >= 0x4220) && (commandId < 0x5220))
                {
                    ToolsCommand manager4 = new ToolsCommand(commandId, pCmdText);
                    flags = manager4.GetStatus();
                    if ((flags & OLECMDF.OLECMDF_SUPPORTED) == 0)
                    {
                        hr = -2147221248;
                    }
                }
                else if (commandId >= 0x5220)
                {
                    HelpCommand manager5 = new HelpCommand(commandId, pCmdText);
                    flags = manager5.GetStatus();
                    if ((flags & OLECMDF.OLECMDF_SUPPORTED) == 0)
                    {
                        hr = -2147221248;
                    }
                }
                else
                {
                    // Ids below 0x2520 that have no registered handler are not supported.
                    hr = -2147221248;
                }
            }
            else
            {
                // Any other command group gets OLECMDERR_E_UNKNOWNGROUP (0x80040104), and cmdf is
                // set to 0.
                hr = -2147221244;
            }
            prgCmds[0].cmdf = (uint) flags;
            return hr;
        }

        /// <summary>
        /// Runs a command of the package's group by trying, in order, the submenu query, a
        /// registered handler, the toolbar-toggle fallback and then the same id ranges as
        /// QueryStatus. Each handler is disposed after Execute whether or not it throws. Caught
        /// exceptions leave hr at 0, so the shell sees success after the out-of-memory dialog, the
        /// placeholder message for unimplemented commands, or a handled-exception report.
        /// </summary>
        protected override int Exec(ref Guid guidCmdGroup, uint cmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            int hr = 0;
            try
            {
                if (guidCmdGroup == ProductIdentity.ClassGuids.ClassGuid02)
                {
                    if (IsFlagHasSubMenu(cmdID, pvaIn, pvaOut, nCmdexecopt))
                    {
                        string name = "~";
                        // The string is written as a native VARIANT into the caller's output
                        // buffer, and the command is reported as handled.
                        Marshal.GetNativeVariantForObject(name, pvaOut);
                        return 0;
                    }
                    CommandHostService service = (CommandHostService) ServiceManager.Services.GetService(typeof(CommandHostService));
                    if ((service != null) && service.HasCommand(cmdID))
                    {
                        CommandStatusHandler edit = service.GetCommand(cmdID);
                        try
                        {
                            edit.Execute(pvaIn, pvaOut);
                            return 0;
                        }
                        finally
                        {
                            if (edit != null)
                            {
                                edit.Dispose();
                            }
                        }
                    }
                    // When CommandHostService is present but has no registered commands, 0x2250
                    // still runs through a new ToggleToolbarCommand.
                    if ((service != null) && (service.GetRegisteredCommandCount() == 0) && (cmdID == 0x2250))
                    {
                        CommandStatusHandler toggleCommand = new ToggleToolbarCommand();
                        try
                        {
                            toggleCommand.Execute(pvaIn, pvaOut);
                            return 0;
                        }
                        finally
                        {
                            if (toggleCommand != null)
                            {
                                toggleCommand.Dispose();
                            }
                        }
                    }
                    if ((cmdID >= 0x2520) && (cmdID < 0x3220))
                    {
                        // Range classes get IntPtr.Zero as the text pointer because Exec has no
                        // command text to fill in.
                        SettingsCommand command3 = new SettingsCommand(cmdID, IntPtr.Zero);
                        try
                        {
                            command3.Execute(pvaIn, pvaOut);
                            return 0;
                        }
                        finally
                        {
                            if (command3 != null)
                            {
                                command3.Dispose();
                            }
                        }
                    }
                    if ((cmdID >= 0x3220) && (cmdID < 0x4220))
                    {
                        RulesCommand command4 = new RulesCommand(cmdID, IntPtr.Zero);
                        try
                        {
                            command4.Execute(pvaIn, pvaOut);
                            return 0;
                        }
                        finally
                        {
                            if (command4 != null)
                            {
                                command4.Dispose();
                            }
                        }
                    }
                    if ((cmdID >= 0x4220) && (cmdID < 0x5220))
                    {
                        ToolsCommand command5 = new ToolsCommand(cmdID, IntPtr.Zero);
                        try
                        {
                            command5.Execute(pvaIn, pvaOut);
                            return 0;
                        }
                        finally
                        {
                            if (command5 != null)
                            {
                                command5.Dispose();
                            }
                        }
                    }
                    if (cmdID >= 0x5220)
                    {
                        HelpCommand manager = new HelpCommand(cmdID, IntPtr.Zero);
                        try
                        {
                            manager.Execute(pvaIn, pvaOut);
                            return 0;
                        }
                        finally
                        {
                            if (manager != null)
                            {
                                manager.Dispose();
                            }
                        }
                    }
                    // An id in this group that nothing above matched, that is, below 0x2520 and
                    // not registered, is reported as OLECMDERR_E_NOTSUPPORTED.
                    hr = -2147221248;
                }
                else
                {
                    hr = -2147221244;
                }
            }
            catch (OutOfMemoryException)
            {
                // hr is still 0 here, so the shell treats the command as executed.
                ShowOomDialog();
            }
            catch (NotImplementedException)
            {
                // Commands that throw NotImplementedException show a placeholder notice instead of
                // an error report.
                IMessageService service3 = (IMessageService) ServiceManager.Services.GetService(typeof(IMessageService));
                if (service3 != null)
                {
                    service3.ShowExclamation("To be added.", Constants.ApplicationShortName);
                }
            }
            catch (Exception exception)
            {
                IHandledExceptionService service4 = (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                if (service4 != null)
                {
                    service4.HandledExceptionHandler(exception);
                }
            }
            return hr;
        }

        int IVsInstalledProduct.IdBmpSplash(out uint pIdSplash)
        {
            // Fixed resource ids for the splash bitmap and the about-box icon, returned with S_OK.
            pIdSplash = 0x12d;
            return 0;
        }

        int IVsInstalledProduct.IdIcoLogoForAboutbox(out uint pIdIco)
        {
            pIdIco = 0x191;
            return 0;
        }

        int IVsInstalledProduct.OfficialName(out string pbstrName)
        {
            // The name comes from the first AssemblyProductAttribute on this assembly.
            object[] customAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
            pbstrName = ((AssemblyProductAttribute)customAttributes[0]).Product;
            return 0;
        }

        int IVsInstalledProduct.ProductDetails(out string pbstrPID)
        {
            // The details text comes from the first AssemblyDescriptionAttribute on this assembly.
            object[] customAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
            pbstrPID = ((AssemblyDescriptionAttribute)customAttributes[0]).Description;
            return 0;
        }

        int IVsInstalledProduct.ProductID(out string pbstrPID)
        {
            // Reports the four-part assembly version and appends "  (Not Loaded)" while fIsLoaded
            // is false, so the about box shows the load state.
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            pbstrPID = version.ToString();
            if (!this.fIsLoaded)
            {
                pbstrPID = pbstrPID + "  (Not Loaded)";
            }
            return 0;
        }

        /// <summary>
        /// Acts only when VSSPROPID_Zombie (-9014) turns false, meaning the shell has finished
        /// starting. It loads the package if the stored Load setting allows it, applies toolbar
        /// visibility, and unsubscribes so the work happens only once per subscription. It then
        /// offers to move the user folder if that folder is on a mapped or network drive. Every
        /// other property returns S_OK with nothing done.
        /// </summary>
        public int OnShellPropertyChange(int propid, object var)
        {
            if (-9014 == propid)
            {
                if (!((bool) var))
                {
                    UnhandledExceptionManager.LogHandler("Initialize DTE v" + Constants.Version);
                    // Shell versions 8.0 and 9.0 are never loaded here; for other versions the
                    // stored Load property, which defaults to true, decides.
                    if ((Constants.Version != "8.0") && (Constants.Version != "9.0"))
                    {
                        IPropertyService service = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
                        if (service.GetProperty("Load", true))
                        {
                            this.Loaded = true;
                        }
                    }
                    // On versions 10.0 to 15.0 the stored visibility is reapplied whenever the
                    // package is loaded, even though GlobalInitialization already set it, and an
                    // unloaded package leaves the toolbar untouched. Other versions apply the
                    // stored visibility only once, or hide the toolbar when the package is not
                    // loaded.
                    if ((Constants.Version == "10.0") || (Constants.Version == "11.0") || (Constants.Version == "12.0") || (Constants.Version == "14.0") || (Constants.Version == "15.0"))
                    {
                        if (this.fIsLoaded)
                        {
                            this.fToolBarVisibilityInitialized = true;
                            IPropertyService service2 = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
                            bool flag = service2.GetProperty("IsToolbarVisible", true);
                            this.SetIsVisibleObjectValue(flag);
                        }
                    }
                    else if (this.fIsLoaded)
                    {
                        if (!this.fToolBarVisibilityInitialized)
                        {
                            this.fToolBarVisibilityInitialized = true;
                            IPropertyService service3 = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
                            bool isVisibleObject = service3.GetProperty("IsToolbarVisible", true);
                            this.SetIsVisibleObjectValue(isVisibleObject);
                        }
                    }
                    else
                    {
                        this.SetIsVisibleObjectValue(false);
                    }
                    IVsShell shellService = this.GetService(typeof(SVsShell)) as IVsShell;
                    if (shellService != null)
                    {
                        // After unadvising, the cookie is no longer valid, and it is cleared at
                        // the end of this block.
                        ErrorHandler.ThrowOnFailure(shellService.UnadviseShellPropertyChanges(this.fVSPackageCookie));
                    }
                    string appDirectory = Constants.ApplicationDirectory;
                    // The warning depends on where Constants.ApplicationDirectory resolves, not on
                    // where the package is installed.
                    if (FileUtilityService.IsDirectoryMappedOrNetwork(appDirectory))
                    {
                        IPropertyService service5 = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
                        if (service5.GetProperty("ShowMappedFolderWarning", true))
                        {
                            // The dialog appears only while ShowMappedFolderWarning is true. Its
                            // check-box result is saved back, so clearing the box stops later
                            // prompts.
                            CustomMessageBoxWithCheckBox cmbc = new CustomMessageBoxWithCheckBox("It appears your Documents folder is mapped to a network drive. This may affect CodeIt.Right performance and we recommend changing location of the CodeIt.Right user folder to a local drive.\n\nWould you like to change it now?", Constants.ApplicationShortName, MessageBoxIcon.Question, MarkerImages.App, 0x5c, MessageBoxButtons.YesNo);
                            try
                            {
                                WinWrapper wrapper = null;
                                IAmbienceAddInService service7 = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                                if (service7 != null)
                                {
                                    wrapper = new WinWrapper();
                                    wrapper.applicationObject = service7.ApplicationObject;
                                }
                                DialogResult result = cmbc.ShowDialog(wrapper);
                                bool showAgain = cmbc.ShowDialogAgain;
                                service5.SetProperty("ShowMappedFolderWarning", showAgain.ToString());
                                // MappedFolderCommand runs only for a Yes answer and only when the
                                // add-in service was found.
                                if ((result == DialogResult.Yes) && (service7 != null))
                                {
                                    MappedFolderCommand command = new MappedFolderCommand();
                                    command.Execute(IntPtr.Zero, IntPtr.Zero);
                                }
                            }
                            finally
                            {
                                if (cmbc != null)
                                {
                                    cmbc.Dispose();
                                }
                            }
                        }
                    }
                    this.fVSPackageCookie = 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// Brings every feature online when Loaded becomes true. Each hook-up has its own try
        /// block, so one failing subscription does not stop the rest. Only a failure in service
        /// registration or bootstrapper initialization ends loading early, through
        /// GlobalExceptionHandling, which clears fIsLoaded. It ends by applying the toolbar state
        /// and starting the subscription timer.
        /// </summary>
        private void GlobalInitialization(bool isToolbarVisible)
        {
            // Initialize could not register core services, so registration is retried here. On
            // success, the template copy that Initialize skipped is done now.
            if (this.fServicesRegistrationFailed)
            {
                try
                {
                    ServiceBootstrapper registration = new ServiceBootstrapper(this);
                    registration.RegisterCoreServices();
                    this.fServicesRegistrationFailed = false;
                }
                catch (Exception exception)
                {
                    this.GlobalExceptionHandling(exception, false);
                    return;
                }
                CopyInstalledTemplates();
            }
            try
            {
                ServiceBootstrapper bootstrapper = new ServiceBootstrapper(this);
                bootstrapper.Initialize();
            }
            catch (Exception exception1)
            {
                this.GlobalExceptionHandling(exception1, false);
                return;
            }
            // Outside a VSIX install, pending update DLLs start the update installer. Failures,
            // including a missing updates folder, are only logged.
            if (!Constants.IsVSIX)
            {
                try
                {
                    this.CheckIfAnyUpdatesAvailable();
                }
                catch (Exception exception2)
                {
                    UnhandledExceptionManager.LogExceptionHandler(exception2);
                }
            }
            try
            {
                // Broadcast messages are subscribed only on shell versions 11.0 to 15.0, the same
                // set that GlobalShutdown unsubscribes.
                if ((Constants.Version == "11.0") || (Constants.Version == "12.0") || (Constants.Version == "14.0") || (Constants.Version == "15.0"))
                {
                    BroadcastMessageListener.Instance().Subscribe();
                }
            }
            catch (Exception exception3)
            {
                UnhandledExceptionManager.LogExceptionHandler(exception3);
            }
            try
            {
                IVsTrackProjectDocuments2 documentTracker = (IVsTrackProjectDocuments2) this.GetService(typeof(SVsTrackProjectDocuments));
                ProjectDocumentTracker.get_Instance().AdviseDocumentEvents(documentTracker);
            }
            catch (Exception exception4)
            {
                UnhandledExceptionManager.GenericExceptionHandler(exception4);
            }
            try
            {
                IVsRunningDocumentTable rdt = (IVsRunningDocumentTable) this.GetService(typeof(SVsRunningDocumentTable));
                RunningDocumentWatcher.GetInstance().Initialize(rdt);
            }
            catch (Exception exception5)
            {
                UnhandledExceptionManager.GenericExceptionHandler(exception5);
            }
            try
            {
                IVsMonitorSelection monitorSelection = (IVsMonitorSelection) this.GetService(typeof(IVsMonitorSelection));
                SelectionListener.Instance().Subscribe(monitorSelection);
            }
            catch (Exception exception6)
            {
                UnhandledExceptionManager.GenericExceptionHandler(exception6);
            }
            try
            {
                // Added with promote set to true, so the provider is also offered through the
                // shell's service chain; GlobalShutdown removes it the same way.
                this.fMarkerTypeProvider = new MarkerTypeProvider();
                ((IServiceContainer) this).AddService(typeof(MarkerTypeProvider), this.fMarkerTypeProvider, true);
            }
            catch (Exception exception7)
            {
                UnhandledExceptionManager.GenericExceptionHandler(exception7);
            }
            try
            {
                IVsSolution solution = (IVsSolution) this.GetService(typeof(SVsSolution));
                SolutionLoadWatcher.GetInstance().SubscribeToSolutionEvents(solution);
                // If a solution with projects was already open before loading, its open event is
                // replayed so the watcher catches up; while a load is still in progress, the
                // watcher's own subscription handles it. Version 15.0 replays background-load
                // completion instead of the open event.
                if (solution != null)
                {
                    if (!SolutionLoadWatcher.GetInstance().IsSolutionLoading())
                    {
                        if (SolutionHelper.IsSolutionOpen(solution) && (SolutionHelper.GetProjectCount(solution) > 0))
                        {
                            UnhandledExceptionManager.LogHandler("VsPackage->Initialize-> solution exists...");
                            if (Constants.Version == "15.0")
                            {
                                SolutionLoadWatcher.GetInstance().OnAfterBackgroundSolutionLoadComplete();
                            }
                            else
                            {
                                SolutionLoadWatcher.GetInstance().OnAfterOpenSolution(null, 1);
                            }
                        }
                    }
                }
            }
            catch (Exception exception8)
            {
                UnhandledExceptionManager.GenericExceptionHandler(exception8);
            }
            try
            {
                DebuggerModeListener.Instance().Subscribe();
            }
            catch (Exception exception9)
            {
                UnhandledExceptionManager.GenericExceptionHandler(exception9);
            }
            try
            {
                // Settings are loaded again after the services are initialized; a missing file
                // again switches instant review off.
                SettingsLoader.Load();
            }
            catch (FileNotFoundException)
            {
                IPropertyService service3 = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
                if (service3 != null)
                {
                    service3.SetProperty("InstantReview", false.ToString());
                }
            }
            try
            {
                // The log line records the three-part assembly version, the IsAdmin mode as TCM or
                // AM, and the shell version.
                UnhandledExceptionManager.LogHandler("Running v" + Assembly.GetExecutingAssembly().GetName().Version.ToString(3) + " EE (" + (Constants.Property.IsAdmin() ? "TCM" : "AM") + ") for VS " + Constants.Version);
            }
            catch (Exception exception10)
            {
                UnhandledExceptionManager.LogExceptionHandler(exception10);
            }
            // The toolbar is shown or hidden as stored, and the flag stops OnShellPropertyChange
            // on older versions from applying it again.
            this.SetIsVisibleObjectValue(isToolbarVisible);
            this.fToolBarVisibilityInitialized = true;
            // The first check runs after 900000 ms (15 minutes) and then every 86400000 ms (24
            // hours), or every 3600000 ms (1 hour) when IsAdmin is false. CheckSubscriptions
            // applies the user's own frequency on top of these ticks.
            int num4 = 900000;
            int num5 = 86400000;
            if (!Constants.Property.IsAdmin())
            {
                num5 = 3600000;
            }
            TimerCallback callback = new TimerCallback(this.CheckSubscriptions);
            this.fSubscriptionTimer = new System.Threading.Timer(callback, null, num4, num5);
        }

        /// <summary>
        /// Undoes GlobalInitialization: it stops the update timer, disables violation margins,
        /// unsubscribes listeners, removes the marker provider, closes the profile service and
        /// hides the toolbar. Each step is isolated, so a failure is logged and the remaining steps
        /// still run. It can also run when nothing was initialized, for example from Close.
        /// </summary>
        private void GlobalShutdown()
        {
            this.fToolBarVisibilityInitialized = false;
            if (this.fSubscriptionTimer != null)
            {
                this.fSubscriptionTimer.Dispose();
                this.fSubscriptionTimer = null;
            }
            ViolationMarkMarginFactory.SetMarginsEnabled(false);
            try
            {
                IVsSolution solution = (IVsSolution) this.GetService(typeof(SVsSolution));
                SolutionLoadWatcher.GetInstance().UnsubscribeFromSolutionEvents(solution);
            }
            catch (Exception exception)
            {
                UnhandledExceptionManager.GenericExceptionHandler(exception);
            }
            try
            {
                if ((Constants.Version == "11.0") || (Constants.Version == "12.0") || (Constants.Version == "14.0") || (Constants.Version == "15.0"))
                {
                    BroadcastMessageListener.Instance().Unsubscribe();
                }
            }
            catch (Exception exception2)
            {
                UnhandledExceptionManager.LogExceptionHandler(exception2);
            }
            try
            {
                DebuggerModeListener.Instance().Unsubscribe();
            }
            catch (Exception exception3)
            {
                UnhandledExceptionManager.GenericExceptionHandler(exception3);
            }
            try
            {
                ((IServiceContainer) this).RemoveService(typeof(MarkerTypeProvider), true);
                this.fMarkerTypeProvider = null;
            }
            catch (Exception exception4)
            {
                UnhandledExceptionManager.GenericExceptionHandler(exception4);
            }
            try
            {
                IVsTrackProjectDocuments2 documentTracker = (IVsTrackProjectDocuments2) this.GetService(typeof(SVsTrackProjectDocuments));
                ProjectDocumentTracker.get_Instance().UnadviseDocumentEvents(documentTracker);
            }
            catch (Exception exception5)
            {
                UnhandledExceptionManager.GenericExceptionHandler(exception5);
            }
            try
            {
                IVsRunningDocumentTable rdt = (IVsRunningDocumentTable) this.GetService(typeof(SVsRunningDocumentTable));
                RunningDocumentWatcher.GetInstance().Uninitialize(rdt);
            }
            catch (Exception exception6)
            {
                UnhandledExceptionManager.GenericExceptionHandler(exception6);
            }
            try
            {
                IProfileService service7 = (IProfileService) ServiceManager.Services.GetService(typeof(IProfileService));
                if (service7 != null)
                {
                    service7.Close();
                }
            }
            catch (Exception exception7)
            {
                UnhandledExceptionManager.GenericExceptionHandler(exception7);
            }
            try
            {
                IVsMonitorSelection monitorSelection = (IVsMonitorSelection) this.GetService(typeof(IVsMonitorSelection));
                if (monitorSelection != null)
                {
                    SelectionListener.Instance().Unsubscribe(monitorSelection);
                }
            }
            catch (Exception exception8)
            {
                UnhandledExceptionManager.GenericExceptionHandler(exception8);
            }
            this.SetIsVisibleObjectValue(false);
            try
            {
                // All services are unloaded and the core set is registered again, so services such
                // as the property service read by the Loaded setter stay available for a later
                // load.
                ServiceManager.Services.UnloadAllServices();
                ServiceBootstrapper processor2 = new ServiceBootstrapper(this);
                processor2.RegisterCoreServices();
            }
            catch (Exception exception9)
            {
                UnhandledExceptionManager.LogExceptionHandler(exception9);
            }
        }

        /// <summary>
        /// GUI form of the out-of-memory notice, used by Exec.
        /// </summary>
        public static void ShowOomDialog()
        {
            ShowOomDialog(false);
        }

        /// <summary>
        /// In GUI mode it shows one of the two static dialogs, owned by the IDE window; in console
        /// mode it prints the first box's message. It logs the event in both modes.
        /// </summary>
        public static void ShowOomDialog(bool isConsole)
        {
            if (!isConsole)
            {
                WinWrapper wrapper = new WinWrapper();
                IAmbienceAddInService service = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                if (service != null)
                {
                    wrapper.applicationObject = service.ApplicationObject;
                }
                // The default dialog is replaced by the second one only when the parser service
                // exists and optimizes for speed.
                Form dialog = cOomMessageBox;
                IParserService service2 = (IParserService) ServiceManager.Services.GetService(typeof(IParserService));
                if (service2 != null)
                {
                    if (service2.Optimization == OptimizeFor.Speed)
                    {
                        dialog = cOomMessageBox2;
                    }
                }
                // The wrapper acts as the owner window; its application object stays unset when
                // the add-in service is missing.
                dialog.ShowDialog(wrapper);
            }
            else
            {
                Console.WriteLine(cOomMessageBox.GetMessage());
            }
            UnhandledExceptionManager.LogHandler("Out of memory exception occurred!");
        }

        public void LoadExcludes(string fileName, ref RulesCollection excludeViolations, ref RulesCollection excludeRules, ref FileCollection excludeModules, ref ProjectCollection excludeProjects, ref string[] includes, bool isQuiet)
        {
            // The registered ExcludeLoader fills the ref collections and includes from fileName.
            // If no loader is registered, the cast gives null and the call throws a
            // NullReferenceException.
            ExcludeLoader service2 = (ExcludeLoader) ServiceManager.Services.GetService(typeof(ExcludeLoader));
            service2.Load(fileName, ref excludeViolations, ref excludeRules, ref excludeModules, ref excludeProjects, ref includes, isQuiet);
        }

        /// <summary>
        /// Command-line setup. It initializes services from a property file, opens the named
        /// solution with the given configuration, registers the opened solution for file tracking
        /// and selects a profile. A bootstrapper failure is reported to the console and ends setup
        /// before the solution is opened.
        /// </summary>
        public void Initialize(string solutionFileName, string profileName, string projectConfiguration, string propertyFilePath)
        {
            try
            {
                ServiceBootstrapper bootstrapper = new ServiceBootstrapper(true);
                bootstrapper.Initialize(propertyFilePath);
            }
            catch (Exception exception)
            {
                this.GlobalExceptionHandling(exception, true);
                return;
            }
            IProjectService service = (IProjectService) ServiceManager.Services.GetService(typeof(IProjectService));
            service.OpenSolutionFromFileName(solutionFileName, projectConfiguration);
            if (service.CurrentOpenSolution != null)
            {
                ProjectFileTracker.RegisterSolution(service.CurrentOpenSolution);
            }
            IProfileService service2 = (IProfileService) ServiceManager.Services.GetService(typeof(IProfileService));
            // A non-empty name gets a prefix, so "Strict" becomes "[User] Strict"; a null or empty
            // name selects the profile at index 0.
            if ((profileName != null) && (profileName.Length > 0))
            {
                profileName = "[User] " + profileName;
                service2.SetCurrentProfile(profileName);
            }
            else
            {
                service2.SetCurrentProfile(0);
            }
        }

        private static uint GetFlagCommandIdBit(uint commandId)
        {
            // Returns the high 16 bits; for example, 0x00010003 gives 1.
            return ((commandId >> 0x10) & ((ushort) 0xffff));
        }

        private static uint GetFlagMenuIdsCountBit(uint commandId)
        {
            // Returns the low 16 bits; for example, 0x00010003 gives 3.
            return (commandId & ((ushort) 0xffff));
        }

        /// <summary>
        /// This matches only command 0x2218 with a null input and non-null output variant pointer and exec options whose
        /// low word is 3 and high word is 1, i.e. exactly 0x00010003.
        /// </summary>
        private static bool IsFlagHasSubMenu(uint commandId, IntPtr commandArgIn, IntPtr commandArgOut, uint execOptions)
        {
            if ((commandId == 0x2218) && (commandArgIn == IntPtr.Zero))
            {
                if (commandArgOut != IntPtr.Zero)
                {
                    if (GetFlagMenuIdsCountBit(execOptions) == 3)
                    {
                        if (GetFlagCommandIdBit(execOptions) == 1)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Timer callback that runs on a thread-pool thread. It returns at once for an unrecognized
        /// frequency setting, and skips the update when the last update recorded in the registry is
        /// recent enough. Otherwise it loads the update assembly, declines while debugging, and
        /// then runs the registered update command 0x2237 in its Execute(true) form. Each early
        /// exit after the frequency check is logged.
        /// </summary>
        private void CheckSubscriptions(object userData)
        {
            int frequency = this.GetCheckUpdateFrequency();
            if (frequency < 0)
            {
                return;
            }
            UnhandledExceptionManager.LogHandler("CheckSubscriptions method start");
            IPropertyService service2 = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
            bool property = service2.GetProperty("TurnOffAutoUpdate", false);
            bool flag2 = service2.GetProperty("CheckNewCirVersion", true);
            // The check goes ahead unless auto-update is turned off and new-version checks are
            // also off.
            if (!property || flag2)
            {
                IHandledExceptionService service3 = (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                string stringRegistryValue = RegistryAccess.GetStringRegistryValue("LastUpdateDate", string.Empty);
                // With no stored date, the update goes ahead as if none had ever run.
                if ((stringRegistryValue != null) && (stringRegistryValue.Length > 0))
                {
                    try
                    {
                        DateTime time = DateTime.MinValue;
                        try
                        {
                            // The date is parsed with the current culture's general short
                            // date/time pattern "g". If that fails, a looser Convert.ToDateTime is
                            // tried, and a failure there ends the check through the outer catch.
                            time = DateTime.ParseExact(stringRegistryValue, "g", CultureInfo.CurrentCulture);
                        }
                        catch (Exception exception)
                        {
                            service3.LogExceptionHandler(exception);
                            time = Convert.ToDateTime(stringRegistryValue, CultureInfo.CurrentCulture);
                        }
                        DateTime now = DateTime.Now;
                        long num4 = now.Ticks - time.Ticks;
                        TimeSpan span = new TimeSpan(num4);
                        // Counts whole elapsed hours: 2 days 5 hours 40 minutes gives 2*24+5 = 53,
                        // which exceeds a daily frequency of 24, so the update continues; 20 hours
                        // does not exceed it, so the method returns.
                        int num5 = (span.Days * 0x18) + span.Hours;
                        if (num5 <= frequency)
                        {
                            service3.LogHandler("Finish CheckSubscriptions without updating, last update was " + num5.ToString() + " hours ago.");
                            return;
                        }
                    }
                    catch (Exception exception2)
                    {
                        service3.LogExceptionHandler(exception2);
                        service3.LogHandler("Finish CheckSubscriptions without updating, because of error during get last update date, lastUpdateDateString = " + stringRegistryValue);
                        return;
                    }
                }
                try
                {
                    UpdateAssemblyLoader.Load();
                }
                catch (FileNotFoundException)
                {
                    service3.LogHandler("Unexpected finish of automatic update, because file is not found.");
                    return;
                }
                catch (Exception exception3)
                {
                    service3.LogHandler("Unexpected finish of automatic update, because of unknown exception.");
                    service3.LogExceptionHandler(exception3);
                    return;
                }
                if (DebuggerModeListener.Instance().IsInDebugMode())
                {
                    service3.LogHandler("Unexpected finish of automatic update, because in debug mode.");
                    return;
                }
                CommandHostService service7 = (CommandHostService) ServiceManager.Services.GetService(typeof(CommandHostService));
                uint num6 = 0x2237;
                UpdateRulesCommand command4 = service7.GetCommand(num6) as UpdateRulesCommand;
                try
                {
                    UnhandledExceptionManager.LogHandler("CheckSubscriptions run UpdateRulesCommand...");
                    // Execute(true) runs the registered update command, and the command is
                    // disposed afterwards even if Execute throws.
                    command4.Execute(true);
                }
                finally
                {
                    if (command4 != null)
                    {
                        command4.Dispose();
                    }
                }
            }
            UnhandledExceptionManager.LogHandler("CheckSubscriptions method finished");
        }

        /// <summary>
        /// Maps the CheckUpdateFrequency setting, compared case-insensitively, to hours: Every Hour
        /// is 1, Every Day 24, Every Week 168 and Every Month 720. Any other value returns -1,
        /// which makes CheckSubscriptions return at once. The default is daily when IsAdmin is
        /// false and weekly when it is true.
        /// </summary>
        private int GetCheckUpdateFrequency()
        {
            string property = string.Empty;
            IPropertyService service = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
            if (!Constants.Property.IsAdmin())
            {
                property = service.GetProperty("CheckUpdateFrequency", "Every Day");
            }
            else
            {
                property = service.GetProperty("CheckUpdateFrequency", "Every Week");
            }
            if (string.Compare(property, "Every Hour", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return 1;
            }
            if (string.Compare(property, "Every Day", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return 0x18;
            }
            if (string.Compare(property, "Every Week", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return 0xa8;
            }
            if (string.Compare(property, "Every Month", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return 0x2d0;
            }
            return -1;
        }

        /// <summary>
        /// Looks for any .dll in the updates folder and, if there is one, starts the update
        /// installer from the install folder with the shell's default handling. GetFiles throws
        /// when the folder is missing, and the caller logs that.
        /// </summary>
        private void CheckIfAnyUpdatesAvailable()
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(FileUtilityService.CodeItRightUpdatesPath);
            if (directoryInfo != null)
            {
                FileInfo[] fileInfoArray = directoryInfo.GetFiles("*.dll");
                bool flag = (fileInfoArray != null) && (fileInfoArray.Length > 0);
                if (flag)
                {
                    try
                    {
                        ProcessStartInfo startInfo = new ProcessStartInfo();
                        startInfo.UseShellExecute = true;
                        startInfo.WorkingDirectory = FileUtilityService.InstalledAppPath;
                        startInfo.FileName = "TalreLio.CodeItRight.UpdateInstall.exe";
                        // The shell version is passed as an argument; for version 12.0 the
                        // arguments are "/copyfiles /12.0".
                        startInfo.Arguments = "/copyfiles /" + Constants.Version;
                        startInfo.WindowStyle = ProcessWindowStyle.Normal;
                        Process.Start(startInfo);
                    }
                    catch (Exception exception)
                    {
                        IHandledExceptionService exceptionService = (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                        exceptionService.LogExceptionHandler(exception);
                    }
                }
            }
        }

        /// <summary>
        /// Reads Visible of the add-in's command bar through late-bound reflection on the DTE
        /// CommandBars collection. A missing service, object or value, or any error, gives true, so
        /// a failed read keeps the toolbar shown on the next load.
        /// </summary>
        private bool IsToolBarVisibility()
        {
            IAmbienceAddInService service = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            if (service != null)
            {
                try
                {
                    EnvDTE._DTE application = service.ApplicationObject;
                    if (application != null)
                    {
                        object obj3 = ReflectionUtility.GetProperty("CommandBars", application);
                        if (obj3 != null)
                        {
                            object obj4 = ReflectionUtility.GetProperty("Item", obj3, new object[] { "CodeIt.Right" });
                            if (obj4 != null)
                            {
                                object obj5 = ReflectionUtility.GetProperty("Visible", obj4);
                                if (obj5 != null)
                                {
                                    return (bool) obj5;
                                }
                            }
                            else
                            {
                                UnhandledExceptionManager.LogHandler("CIR commandBar is null");
                            }
                        }
                        else
                        {
                            UnhandledExceptionManager.LogHandler("CommandBars is null");
                        }
                    }
                }
                catch (Exception exception)
                {
                    UnhandledExceptionManager.LogExceptionHandler("VSPackage->IsToolbarVisible", exception);
                }
            }
            return true;
        }

        /// <summary>
        /// Follows the same reflection path as IsToolBarVisibility but writes Visible, and only
        /// when it differs from value. Errors are swallowed, so a toolbar problem never fails
        /// startup or shutdown.
        /// </summary>
        private void SetIsVisibleObjectValue(bool value)
        {
            IAmbienceAddInService service = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            if (service != null)
            {
                try
                {
                    EnvDTE._DTE application = service.ApplicationObject;
                    if (application != null)
                    {
                        object obj3 = ReflectionUtility.GetProperty("CommandBars", application);
                        if (obj3 != null)
                        {
                            object obj4 = ReflectionUtility.GetProperty("Item", obj3, new object[] { "CodeIt.Right" });
                            if (obj4 != null)
                            {
                                object obj5 = ReflectionUtility.GetProperty("Visible", obj4);
                                if (obj5 != null)
                                {
                                    if (((bool) obj5) != value)
                                    {
                                        ReflectionUtility.SetProperty("Visible", obj4, new object[] { value });
                                    }
                                }
                                else
                                {
                                    UnhandledExceptionManager.LogHandler("isVisibleObject == null");
                                }
                            }
                            else
                            {
                                UnhandledExceptionManager.LogHandler("CIR commandBar is null");
                            }
                        }
                        else
                        {
                            UnhandledExceptionManager.LogHandler("CommandBars is null");
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Copies the installed Templates folder into the user application directory only when the
        /// user copy is missing, so user edits are never overwritten. Copy errors are logged, and a
        /// partial copy can remain.
        /// </summary>
        private static void CopyInstalledTemplates()
        {
            string path = Path.Combine(Constants.ApplicationDirectory, "Templates");
            if (!Directory.Exists(path))
            {
                try
                {
                    string str2 = Path.Combine(FileUtilityService.InstalledAppPath, "Templates");
                    if (Directory.Exists(str2))
                    {
                        CopyDirectory(str2, path);
                    }
                }
                catch (Exception exception)
                {
                    UnhandledExceptionManager.LogExceptionHandler(exception);
                }
            }
        }

        /// <summary>
        /// Recursively copies every file and subfolder. A missing or null source does nothing. A
        /// null destination reaches Directory.CreateDirectory, which throws ArgumentNullException.
        /// </summary>
        public static void CopyDirectory(string sourceDirectory, string destinationDirectory)
        {
            if ((sourceDirectory != null) && Directory.Exists(sourceDirectory))
            {
                if ((destinationDirectory != null) && (destinationDirectory.Length > 0))
                {
                    // A trailing separator is added so the target is always treated as a folder
                    // path; Path.Combine below gives the same result either way.
                    if (destinationDirectory[destinationDirectory.Length - 1] != Path.DirectorySeparatorChar)
                    {
                        destinationDirectory = destinationDirectory + Path.DirectorySeparatorChar;
                    }
                }
                if (!Directory.Exists(destinationDirectory))
                {
                    Directory.CreateDirectory(destinationDirectory);
                }
                string[] entries = Directory.GetFileSystemEntries(sourceDirectory);
                foreach (string str in entries)
                {
                    if (Directory.Exists(str))
                    {
                        CopyDirectory(str, Path.Combine(destinationDirectory, Path.GetFileName(str)));
                    }
                    else
                    {
                        // Files that already exist at the destination are overwritten.
                        File.Copy(str, Path.Combine(destinationDirectory, Path.GetFileName(str)), true);
                    }
                }
            }
        }

        /// <summary>
        /// The timer is stopped and disposed before the command runs, so the announcement appears
        /// once per timer. Exceptions are swallowed, so nothing escapes into the message loop.
        /// </summary>
        private void timerFeatureIntro_OnTick(object sender, EventArgs e)
        {
            try
            {
                this.timerFeatureIntro.Enabled = false;
                this.timerFeatureIntro.Dispose();
                this.timerFeatureIntro = null;
                new AnnouncementCommand().Execute(IntPtr.Zero, IntPtr.Zero);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// One-shot like timerFeatureIntro_OnTick. It runs command 0x2259 as a FeatureIntroCommand
        /// only while Announce_Hide_1 is false, and it does nothing if the registered command has
        /// another type.
        /// </summary>
        private void hotFeatureIntroHide_Tick(object sender, EventArgs e)
        {
            try
            {
                this.timerFeatureIntroHide.Enabled = false;
                this.timerFeatureIntroHide.Dispose();
                this.timerFeatureIntroHide = null;
                IPropertyService service2 = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
                bool flag = service2.GetProperty("Announce_Hide_1", false);
                UnhandledExceptionManager.LogHandler("FeatureIntroTimer_Tick -> Announce_Hide_1 = " + flag.ToString());
                if (!flag)
                {
                    uint id = 0x2259;
                    CommandHostService commandHost = (CommandHostService) ServiceManager.Services.GetService(typeof(CommandHostService));
                    FeatureIntroCommand cOb = commandHost.GetCommand(id) as FeatureIntroCommand;
                    if (cOb != null)
                    {
                        cOb.Execute(IntPtr.Zero, IntPtr.Zero);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Marks the package as unloaded and logs the exception. In GUI mode it shows a dialog
        /// owned by the IDE window; in command-line mode it prints to the console. An
        /// UnauthorizedAccessException gets the formatted directory message, and anything else gets
        /// the generic shutdown text.
        /// </summary>
        private void GlobalExceptionHandling(Exception ex, bool isCommandLine)
        {
            this.fIsLoaded = false;
            UnhandledExceptionManager.LogExceptionHandler(ex);
            if (!isCommandLine)
            {
                IAmbienceAddInService service = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                if (service != null)
                {
                    WinWrapper wrapper = new WinWrapper();
                    wrapper.applicationObject = service.ApplicationObject;
                    if (wrapper.applicationObject != null)
                    {
                        if (wrapper.applicationObject.MainWindow != null)
                        {
                            if (wrapper.applicationObject.MainWindow.Visible)
                            {
                                // The dialog is shown only when the IDE main window exists, is
                                // visible and has a non-zero handle; otherwise the failure is only
                                // logged.
                                if (wrapper.applicationObject.MainWindow.HWnd != 0)
                                {
                                    bool isUnauthorizedAccess = false;
                                    if (ex is UnauthorizedAccessException)
                                    {
                                        isUnauthorizedAccess = true;
                                        MessageBox.Show(wrapper, string.Format(CultureInfo.CurrentCulture, cUnexpectedErrorText, ex.Message), Constants.ApplicationShortName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                    }
                                    if (!isUnauthorizedAccess)
                                    {
                                        MessageBox.Show(wrapper, cOOMerrorDlgText, Constants.ApplicationShortName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (ex is UnauthorizedAccessException)
            {
                Console.WriteLine(string.Format(CultureInfo.CurrentCulture, cUnexpectedErrorText, ex.Message));
            }
            else
            {
                Console.WriteLine(cOOMerrorStdout);
            }
            // In both modes a one-second timer is then started, and its first tick runs the
            // announcement command.
            this.timerFeatureIntro = new Timer();
            this.timerFeatureIntro.Interval = 1000;
            this.timerFeatureIntro.Tick += new EventHandler(this.timerFeatureIntro_OnTick);
            this.timerFeatureIntro.Enabled = true;
        }

        /// <summary>
        /// Walks GAC entries matching a computed name. For each entry, num holds
        /// major&lt;&lt;16|minor and num2 holds build&lt;&lt;16|revision, and only entries whose
        /// revision is 0x19 are judged. A major or minor above 1 returns true. A build of 30 or
        /// more returns true, except that at 1.1 or below with build 30 to 33 it also needs a
        /// global Version registry value, and returns false without one. For example, 1.0.40 gives
        /// true and 1.0.31 depends on the registry value. Builds 7 to 29 are logged and the search
        /// continues.
        /// </summary>
        private static bool IsVS2013SDKInstalled()
        {
            IAssemblyName name = null;
            uint num = 0;
            uint num2 = 0;
            try
            {
                IAssemblyEnum enum2 = Fusion.CreateGACEnum(ProductIdentity.ComputeKeyedHash(ProductIdentity.EmbeddedBlobs.EmbeddedBlob109));
                if (enum2 != null)
                {
                    while (enum2.GetNextAssembly(IntPtr.Zero, ref name, 0) == 0)
                    {
                        if (name != null)
                        {
                            name.GetVersion(ref num, ref num2);
                            if ((num2 & 0xffff) == 0x19)
                            {
                                if ((num >> 0x10) > 1)
                                {
                                    uint major = num >> 0x10;
                                    UnhandledExceptionManager.LogHandler(major.ToString());
                                    return true;
                                }
                                if ((num & 0xffff) > 1)
                                {
                                    uint minor = num & 0xffff;
                                    UnhandledExceptionManager.LogHandler(minor.ToString());
                                    return true;
                                }
                                if ((num2 >> 0x10) >= 7)
                                {
                                    uint build = num2 >> 0x10;
                                    UnhandledExceptionManager.LogHandler("SDK: v" + build.ToString());
                                    if ((num2 >> 0x10) >= 30)
                                    {
                                        if (((num >> 0x10) <= 1) && ((num & 0xffff) <= 1) && ((num2 >> 0x10) <= 33))
                                        {
                                            if (RegistryAccess.GetGlobalStringRegistryValue("Version", null) == null)
                                            {
                                                return false;
                                            }
                                        }
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                UnhandledExceptionManager.LogExceptionHandler(exception);
            }
            return false;
        }
    }
}

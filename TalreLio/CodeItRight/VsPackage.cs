/*
 * Hosts the add-in inside the Visual Studio shell as a package, and loads or unloads its services
 * when the Loaded property is toggled. Initialize registers the editor factory, listens for shell
 * property changes and starts the service registrar. Once the shell leaves its zombie state,
 * OnShellPropertyChange may set Loaded, which runs StartPackage to subscribe the IDE listeners and
 * start a periodic update timer. Clearing Loaded or closing runs StopBackgroundJobs, which undoes
 * those subscriptions and restarts the registrar. QueryStatus and Exec send menu commands, by
 * command id or id range, to handler objects. A second Initialize overload loads a solution and
 * profile without the IDE, for console use.
 */
namespace TalreLio.CodeItRight
{
    using Analysis;
    using Microsoft.VisualStudio.OLE.Interop;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using TalreLio.CodeItRight.Gui;
    using TalreLio.CodeItRight.Gui.Licensing;
    using TalreLio.CodeItRight.RulesEngine.Services;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.Core.Services;
    using TalreLio.Core.Utils;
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
    using Constants = TalreLio.Core.Constants;
    using NativeMethods = Analysis.NativeMethods;
    using MarkerTypeProvider = Singletons.MarkerTypeProvider;

    /// <summary>
    /// Visual Studio package class whose licensing goes through CIRLicenseProvider. It also reports
    /// About-box details through IVsInstalledProduct and listens for shell property changes through
    /// IVsShellPropertyEvents.
    /// </summary>
    [Guid("485fbbb9-edfa-4775-94f3-79ed9d5ce70e"), LicenseProvider(typeof(CIRLicenseProvider))]
    public sealed class VsPackage : Package, IVsInstalledProduct, IVsShellPropertyEvents
    {
        /// <summary>
        /// HandleInitializationException shows this text in a message box when the IDE main window
        /// is visible; the console overload prints the next constant instead.
        /// </summary>
        private const string InitializationErrorMessage = "CodeIt.Right experienced initialization error and has to shut down.\n\nYou can load it again using CodeIt.Right -> Load menu.\nPlease report this to us at support@vendor.example";
        private const string ConsoleInitializationErrorMessage = "CodeIt.Right experienced initialization error and has to shut down.\nPlease report this to us at support@vendor.example";
        /// <summary>
        /// The {0} placeholder receives the UnauthorizedAccessException message, used only when
        /// initialization fails with that exception type.
        /// </summary>
        private const string AccessErrorMessageFormat = "CodeIt.Right experienced exception '{0}' and cannot continue.\nPlease make sure the directory exists and you have read/write permissions then run CodeIt.Right again.";
        /// <summary>
        /// Created and registered with the shell in Initialize, before anything that may fail, so
        /// the editor factory exists even if service startup throws.
        /// </summary>
        private EditorFactory factory;
        /// <summary>
        /// Set in StartPackage and exposed to the shell as a promoted service; StopBackgroundJobs
        /// removes the service and clears this field.
        /// </summary>
        private MarkerTypeProvider markerTypeProvider;
        /// <summary>
        /// Created at the end of StartPackage to run automaticUpdateIsolatedThreadMethod on a
        /// thread-pool thread; disposed and cleared by StopBackgroundJobs.
        /// </summary>
        private System.Threading.Timer timer;
        /// <summary>
        /// Backing field for Loaded. QueryStatus and ProductID read it, and
        /// HandleInitializationException clears it directly, which skips the teardown done by the
        /// Loaded setter.
        /// </summary>
        private bool isInitialized;
        /// <summary>
        /// Cookie returned by AdviseShellPropertyChanges in Initialize. OnShellPropertyChange
        /// passes it to UnadviseShellPropertyChanges and then resets it to zero.
        /// </summary>
        private uint m_appShutdownCookie;
        /// <summary>
        /// Set true by StartPackage and cleared by StopBackgroundJobs. For shell versions outside
        /// 10.0–15.0, OnShellPropertyChange uses it to restore toolbar visibility only once.
        /// </summary>
        private bool m_firstTime;
        /// <summary>
        /// Set when ServiceRegistrar.Start throws in Initialize. StartPackage then retries Start,
        /// and on success copies the templates that Initialize skipped.
        /// </summary>
        private bool servicesStartFailed;
        /// <summary>
        /// One-shot Windows Forms timer armed by HandleInitializationException; its tick unloads
        /// the package about one second after a failed start.
        /// </summary>
        private System.Windows.Forms.Timer unloadTimer;
        /// <summary>
        /// Shared out-of-memory dialogs. ShowOomDialog picks the second one when the parser is set
        /// to optimize for speed, and Dispose(true) disposes both and sets them to null.
        /// </summary>
        private static OomMessageBox OomDialog = new OomMessageBox();
        private static OomMessageBox2 OomDialog2 = new OomMessageBox2();

        public VsPackage()
        {
        }

        /// <summary>
        /// Reading it returns isInitialized. Setting it starts or stops the package, but only when
        /// the value actually changes; assigning the current value does nothing.
        /// </summary>
        public bool Loaded
        {
            get
            {
                return this.isInitialized;
            }
            set
            {
                if (this.isInitialized != value)
                {
                    // The flag is updated before StartPackage runs, so Loaded reads true even when
                    // the registry check below does not match and nothing is started. It stays
                    // true until HandleInitializationException clears it.
                    this.isInitialized = value;
                    if (this.isInitialized)
                    {
                        // The package starts only when this registry check returns 3415; any other
                        // result leaves the flag set with no services initialized.
                        if (RegistryAccess.CheckForFooValue() == 3415)
                        {
                            IPropertyService service = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
                            // The toolbar state saved at the last unload or close is restored,
                            // defaulting to visible when no value was stored.
                            bool ToolBarVisible = service.GetProperty("IsToolbarVisible", true);
                            this.StartPackage(ToolBarVisible);
                        }
                    }
                    else
                    {
                        IPropertyService service2 = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
                        IPropertyService service3 = service2;
                        string property = "IsToolbarVisible";
                        // The current toolbar visibility is read from the IDE and saved before
                        // StopBackgroundJobs hides it, so the next load can restore it. The stored
                        // value is a "True" or "False" string.
                        bool flag = this.IsToolbarVisible();
                        service3.SetProperty(property, flag.ToString());
                        this.StopBackgroundJobs();
                    }
                }
            }
        }

        /// <summary>
        /// Public shortcut that runs the disposing path of Dispose(bool).
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Only the disposing path releases the static dialogs. Because they are static and
                // then set to null, ShowOomDialog in any later call would have no dialog to show.
                if (disposing)
                {
                    OomDialog.Dispose();
                    OomDialog2.Dispose();
                    OomDialog = null;
                    OomDialog2 = null;
                }
            }
            finally
            {
                // Runs in finally so the base package is disposed even if disposing a dialog
                // throws.
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Returns success without storing or using the provider.
        /// </summary>
        public int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp)
        {
            return 0;
        }

        /// <summary>
        /// Runs once when the shell loads the package. It prepares the services but does not start
        /// the package itself; that happens later through Loaded.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            this.factory = new EditorFactory();
            base.RegisterEditorFactory(this.factory);
            try
            {
                // The returned cookie is saved so OnShellPropertyChange can unadvise the same
                // subscription. A failure here is only logged, so the remaining startup still
                // runs.
                IVsShell shell = base.GetService(typeof(SVsShell)) as IVsShell;
                if (shell != null)
                {
                    NativeMethods.ThrowIfFailed(shell.AdviseShellPropertyChanges(this, out this.m_appShutdownCookie), new int[0]);
                }
            }
            catch (Exception exception)
            {
                UnhandledExceptionManager.LogExceptionHandler(exception);
            }
            try
            {
                // When the registrar fails, the package records the failure and returns early,
                // which skips the configuration check and the template copy. StartPackage retries
                // both later.
                ServiceRegistrar registrar = new ServiceRegistrar(this);
                registrar.Start();
            }
            catch (Exception exception2)
            {
                UnhandledExceptionManager.LogExceptionHandler(exception2);
                this.servicesStartFailed = true;
                return;
            }
            try
            {
                // A FileNotFoundException from the configuration cache turns the InstantReview
                // property off; other exceptions are not caught here and leave Initialize.
                ConfigurationCache.CanConnect();
            }
            catch (FileNotFoundException)
            {
                IPropertyService service = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
                if (service != null)
                {
                    service.SetProperty("InstantReview", false.ToString());
                }
            }
            // Runs only after the service registrar has started successfully.
            LoadVSTemplates();
        }

        /// <summary>
        /// Stops background jobs first, which reloads the services, and then unloads the services
        /// so none remain when the base package closes.
        /// </summary>
        protected override int Close()
        {
            this.StopBackgroundJobs();
            try
            {
                ServiceRegistrar registrar = new ServiceRegistrar(this);
                // Unload failures are logged and do not stop base.Close from running.
                registrar.UnloadServices();
            }
            catch (Exception exception)
            {
                UnhandledExceptionManager.LogExceptionHandler(exception);
            }
            return base.Close();
        }

        /// <summary>
        /// Intentionally empty, so the shell's reset request changes nothing in this package.
        /// </summary>
        protected override void ResetDefaults(uint flags)
        {
        }

        /// <summary>
        /// Reports failure for every persistence slot, so this package never creates a tool window
        /// through this path.
        /// </summary>
        protected override int CreateTool(ref Guid guidPersistenceSlot)
        {
            return -2147221248;
        }

        /// <summary>
        /// Saves the toolbar visibility before the IDE closes, but only while loaded, because
        /// unloading already saved it in the Loaded setter.
        /// </summary>
        protected override bool QueryClose()
        {
            try
            {
                if (this.isInitialized)
                {
                    IPropertyService service = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
                    bool flag = this.IsToolbarVisible();
                    string newValue = flag.ToString();
                    if (service != null)
                    {
                        service.SetProperty("IsToolbarVisible", newValue);
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors are logged with a "QueryClose: " prefix and never block shutdown; the
                // base result decides whether closing may go ahead.
                UnhandledExceptionManager.LogExceptionHandler("QueryClose: ", exception);
            }
            return base.QueryClose();
        }

        /// <summary>
        /// Answers the shell's status query for the first command in prgCmds only. It returns 0 for
        /// handled commands and writes the state flags into prgCmds[0].cmdf.
        /// </summary>
        protected override int QueryStatus(ref Guid guidCmdGroup, uint cmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            if (prgCmds == null)
            {
                throw new ArgumentNullException("QueryStatus");
            }
            OLECMDF flags = 0;
            int num = 0;
            // Commands from any other group fall to the final else, which returns a different
            // negative failure code and leaves cmdf at zero.
            if (guidCmdGroup == VersionInfo.ComponentIds.ComGuidPackage)
            {
                uint cmdID = prgCmds[0].cmdID;
                // Command 0x2250 is the mirror of every other command: it is hidden while loaded,
                // while all other commands are hidden while not loaded. This returns 0x11 instead
                // of 0.
                if ((!this.isInitialized && (cmdID != 0x2250)) || (this.isInitialized && (cmdID == 0x2250)))
                {
                    prgCmds[0].cmdf = (uint) (OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE);
                    return 0x11;
                }
                // While not loaded, 0x2250 is the only visible and enabled command in this group.
                if (!this.isInitialized && (cmdID == 0x2250))
                {
                    prgCmds[0].cmdf = (uint) (OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED);
                    return num;
                }
                // Commands registered with the command registry take priority over the id ranges
                // below. The handler gets the text pointer so it can fill in the menu text.
                CommandRegistryService service = (CommandRegistryService) ServiceManager.Services.GetService(typeof(CommandRegistryService));
                if ((service != null) && service.HasCommand(cmdID))
                {
                    GridRuleHandlerBase command = service.FindCommand(cmdID);
                    command.ObjectHandle = pCmdText;
                    flags = command.CommandStatus();
                }
                else if ((cmdID >= 0x2520) && (cmdID < 0x3220))
                {
                    // Ids from 0x2520 up to but not including 0x3220 are dynamic profile-selection
                    // entries, each built from its id. When the handler reports it as unsupported,
                    // a negative failure code is returned.
                    SelectProfileCommand description = new SelectProfileCommand(cmdID, pCmdText);
                    flags = description.CommandStatus();
                    if ((flags & OLECMDF.OLECMDF_SUPPORTED) == 0)
                    {
                        num = -2147221248;
                    }
                }
                else if ((cmdID >= 0x3220) && (cmdID < 0x4220))
                {
                    // The next 0x1000-wide block, from 0x3220 to 0x4220, holds rule-correction
                    // commands.
                    RuleCorrectionCommand description2 = new RuleCorrectionCommand(cmdID, pCmdText);
                    flags = description2.CommandStatus();
                    if ((flags & OLECMDF.OLECMDF_SUPPORTED) == 0)
                    {
                        num = -2147221248;
                    }
                }
                else if ((cmdID >= 0x4220) && (cmdID < 0x5220))
                {
                    // The block from 0x4220 to 0x5220 holds instant-review profile commands.
                    InstantReviewProfileCommand description3 = new InstantReviewProfileCommand(cmdID, pCmdText);
                    flags = description3.CommandStatus();
                    if ((flags & OLECMDF.OLECMDF_SUPPORTED) == 0)
                    {
                        num = -2147221248;
                    }
                }
                else if (cmdID >= 0x5220)
                {
                    // Every id from 0x5220 upward, with no upper limit, goes to
                    // SolutionStatusCommand.
                    SolutionStatusCommand description4 = new SolutionStatusCommand(cmdID, pCmdText);
                    flags = description4.CommandStatus();
                    if ((flags & OLECMDF.OLECMDF_SUPPORTED) == 0)
                    {
                        num = -2147221248;
                    }
                }
                else
                {
                    // Ids below 0x2520 that are not in the registry are reported as unsupported
                    // with a negative code.
                    num = -2147221248;
                }
            }
            else
            {
                num = -2147221244;
            }
            // Reached on every path except the two early returns; unhandled commands get cmdf 0.
            prgCmds[0].cmdf = (uint) flags;
            return num;
        }

        /// <summary>
        /// Runs a command by sending it to the same handlers that QueryStatus uses. Each handler is
        /// created or fetched for this one call and disposed in a finally block, even when
        /// ProcessMessage throws.
        /// </summary>
        protected override int Exec(ref Guid guidCmdGroup, uint cmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            int num = 0;
            try
            {
                if (guidCmdGroup == VersionInfo.ComponentIds.ComGuidPackage)
                {
                    // A parameter-list query for command 0x2218 is answered with "~" written as a
                    // VARIANT into pvaOut, and the command itself is not run.
                    if (IsQueryParameterList(cmdID, pvaIn, pvaOut, nCmdexecopt))
                    {
                        string parameterList = "~";
                        Marshal.GetNativeVariantForObject(parameterList, pvaOut);
                        return 0;
                    }
                    CommandRegistryService service = (CommandRegistryService) ServiceManager.Services.GetService(typeof(CommandRegistryService));
                    // A registry command is fetched and then disposed after use, so FindCommand is
                    // expected to hand back an object this caller owns.
                    if ((service != null) && service.HasCommand(cmdID))
                    {
                        GridRuleHandlerBase command = service.FindCommand(cmdID);
                        try
                        {
                            command.ProcessMessage(pvaIn, pvaOut);
                        }
                        finally
                        {
                            if (command != null)
                            {
                                command.Dispose();
                            }
                        }
                    }
                    else if ((service != null) && (service.Count == 0) && (cmdID == 0x2250))
                    {
                        GridRuleHandlerBase command2 = new LoadCommand();
                        try
                        {
                            command2.ProcessMessage(pvaIn, pvaOut);
                        }
                        finally
                        {
                            if (command2 != null)
                            {
                                command2.Dispose();
                            }
                        }
                    }
                    else if ((cmdID >= 0x2520) && (cmdID < 0x3220))
                    {
                        // The range handlers receive IntPtr.Zero as their text pointer here,
                        // because Exec has no text to fill in; only QueryStatus passes one.
                        SelectProfileCommand command3 = new SelectProfileCommand(cmdID, IntPtr.Zero);
                        try
                        {
                            command3.ProcessMessage(pvaIn, pvaOut);
                        }
                        finally
                        {
                            if (command3 != null)
                            {
                                command3.Dispose();
                            }
                        }
                    }
                    else if ((cmdID >= 0x3220) && (cmdID < 0x4220))
                    {
                        RuleCorrectionCommand command4 = new RuleCorrectionCommand(cmdID, IntPtr.Zero);
                        try
                        {
                            command4.ProcessMessage(pvaIn, pvaOut);
                        }
                        finally
                        {
                            if (command4 != null)
                            {
                                command4.Dispose();
                            }
                        }
                    }
                    else if ((cmdID >= 0x4220) && (cmdID < 0x5220))
                    {
                        InstantReviewProfileCommand command5 = new InstantReviewProfileCommand(cmdID, IntPtr.Zero);
                        try
                        {
                            command5.ProcessMessage(pvaIn, pvaOut);
                        }
                        finally
                        {
                            if (command5 != null)
                            {
                                command5.Dispose();
                            }
                        }
                    }
                    else if (cmdID >= 0x5220)
                    {
                        SolutionStatusCommand command6 = new SolutionStatusCommand(cmdID, IntPtr.Zero);
                        try
                        {
                            command6.ProcessMessage(pvaIn, pvaOut);
                        }
                        finally
                        {
                            if (command6 != null)
                            {
                                command6.Dispose();
                            }
                        }
                    }
                    else
                    {
                        // Reached for ids below 0x2520 that are neither registered nor the load
                        // command, for example a registered-style id while the registry is empty.
                        num = -2147221248;
                    }
                }
                else
                {
                    // Commands from any other command group get this separate negative code.
                    num = -2147221244;
                }
            }
            catch (OutOfMemoryException)
            {
                // Out-of-memory errors show a dialog and return 0, so the shell sees the command
                // as handled.
                ShowOomDialog();
            }
            catch (NotImplementedException)
            {
                // A handler that throws NotImplementedException produces an exclamation box with
                // the text "To be added." and not an error.
                IMessageService messageService = (IMessageService) ServiceManager.Services.GetService(typeof(IMessageService));
                if (messageService != null)
                {
                    messageService.ShowExclamation("To be added.", Constants.ApplicationShortName);
                }
            }
            catch (Exception exception)
            {
                // Any other exception goes to the handled-exception service when it is registered,
                // and is swallowed silently when it is not. In both cases num keeps whatever it
                // held, usually 0.
                IHandledExceptionService service3 = (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                if (service3 != null)
                {
                    service3.HandledExceptionHandler(exception);
                }
            }
            return num;
        }

        /// <summary>
        /// Gives the About-box splash bitmap the resource id 0x12d (301 in decimal).
        /// </summary>
        int IVsInstalledProduct.IdBmpSplash(out uint pIdBmp)
        {
            pIdBmp = 0x12d;
            return 0;
        }

        int IVsInstalledProduct.ProductDetails(out string pbstrProductDetails)
        {
            // Reads the product details from the assembly's AssemblyDescriptionAttribute; indexing
            // [0] requires the attribute to be present on the executing assembly.
            object[] customAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
            pbstrProductDetails = ((AssemblyDescriptionAttribute) customAttributes[0]).Description;
            return 0;
        }

        int IVsInstalledProduct.IdIcoLogoForAboutbox(out uint pIdIco)
        {
            // Gives the About-box icon the resource id 0x191 (401 in decimal).
            pIdIco = 0x191;
            return 0;
        }

        int IVsInstalledProduct.ProductID(out string pbstrPID)
        {
            // Uses the full four-part assembly version, with "  (Not Loaded)" appended while the
            // package is not loaded, so the About box shows the load state.
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            pbstrPID = version.ToString();
            if (!this.isInitialized)
            {
                pbstrPID = pbstrPID + "  (Not Loaded)";
            }
            return 0;
        }

        int IVsInstalledProduct.OfficialName(out string pbstrName)
        {
            // Uses AssemblyProductAttribute in the same way ProductDetails uses the description,
            // with the same requirement that the attribute is present.
            object[] customAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
            pbstrName = ((AssemblyProductAttribute) customAttributes[0]).Product;
            return 0;
        }

        /// <summary>
        /// Handles shell property changes. Only the change of VSSPROPID_Zombie to false, which
        /// means the shell has finished starting, triggers work. This method unadvises itself, so
        /// that work runs once.
        /// </summary>
        public int OnShellPropertyChange(int propid, object var)
        {
            if ((int) __VSSPROPID.VSSPROPID_Zombie == propid)
            {
                if (!((bool) var))
                {
                    UnhandledExceptionManager.LogHandler("Initialize DTE v" + Constants.Version);
                    // Automatic loading is skipped for shell versions "8.0" and "9.0". For other
                    // versions the package loads when the stored "Load" property is true, which is
                    // also the default.
                    if ((Constants.Version != "8.0") && (Constants.Version != "9.0"))
                    {
                        IPropertyService service = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
                        if (service.GetProperty("Load", true))
                        {
                            this.Loaded = true;
                        }
                    }
                    // For versions 10.0 through 15.0, the saved toolbar state is applied whenever
                    // the package is loaded, even though StartPackage has just applied it.
                    if ((Constants.Version == "10.0") || (Constants.Version == "11.0") || (Constants.Version == "12.0") || (Constants.Version == "14.0") || (Constants.Version == "15.0"))
                    {
                        if (this.isInitialized)
                        {
                            this.m_firstTime = true;
                            IPropertyService service2 = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
                            bool toolBarVisible = service2.GetProperty("IsToolbarVisible", true);
                            this.SetToolbarVisible(toolBarVisible);
                        }
                    }
                    else if (this.isInitialized)
                    {
                        // For versions outside 10.0–15.0, the saved state is applied only if
                        // StartPackage has not already set m_firstTime; when not loaded, the
                        // toolbar is hidden.
                        if (!this.m_firstTime)
                        {
                            this.m_firstTime = true;
                            IPropertyService service3 = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
                            bool flag2 = service3.GetProperty("IsToolbarVisible", true);
                            this.SetToolbarVisible(flag2);
                        }
                    }
                    else
                    {
                        this.SetToolbarVisible(false);
                    }
                    // Unsubscribes using the cookie from Initialize, so later shell property
                    // changes no longer reach this method.
                    IVsShell service4 = base.GetService(typeof(SVsShell)) as IVsShell;
                    if (service4 != null)
                    {
                        NativeMethods.ThrowIfFailed(service4.UnadviseShellPropertyChanges(this.m_appShutdownCookie), new int[0]);
                    }
                    string directory = Constants.ApplicationDirectory;
                    // When the application folder lies on a mapped or network drive, the user is
                    // warned once per setting. The checkbox result is written back, so choosing
                    // not to see it again is remembered.
                    if (FileUtilityService.IsDirectoryMappedOrNetwork(directory))
                    {
                        IPropertyService service5 = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
                        bool flag3 = service5.GetProperty("ShowMappedFolderWarning", true);
                        if (flag3)
                        {
                            CustomMessageBoxWithCheckBox checkBox = new CustomMessageBoxWithCheckBox("It appears your Documents folder is mapped to a network drive. This may affect CodeIt.Right performance and we recommend changing location of the CodeIt.Right user folder to a local drive.\n\nWould you like to change it now?", Constants.ApplicationShortName, MessageBoxIcon.Question, IconResources.App, 92, MessageBoxButtons.YesNo);
                            try
                            {
                                // The owner wrapper is created only when the add-in service
                                // exists. Otherwise the dialog is shown with a null owner.
                                WinWrapper owner = null;
                                IAmbienceAddInService service6 = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                                if (service6 != null)
                                {
                                    owner = new WinWrapper();
                                    owner.applicationObject = service6.ApplicationObject;
                                }
                                DialogResult result = checkBox.ShowDialog(owner);
                                IPropertyService service7 = service5;
                                string name = "ShowMappedFolderWarning";
                                // Saved whatever button was pressed, so the "show again" checkbox
                                // takes effect even when the user answers No.
                                bool flag4 = checkBox.ShowDialogAgain;
                                service7.SetProperty(name, flag4.ToString());
                                // Yes opens the options command so the user folder location can be
                                // changed; it requires the add-in service to be present.
                                if ((result == DialogResult.Yes) && (service6 != null))
                                {
                                    OptionsCommand command2 = new OptionsCommand();
                                    command2.ProcessMessage(IntPtr.Zero, IntPtr.Zero);
                                }
                            }
                            finally
                            {
                                if (checkBox != null)
                                {
                                    checkBox.Dispose();
                                }
                            }
                        }
                    }
                    // Cleared after unadvising so the cookie is not used again.
                    this.m_appShutdownCookie = 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// Runs when Loaded becomes true. It finishes any service startup that Initialize missed,
        /// then subscribes every IDE listener and starts the update timer. Only a registrar failure
        /// aborts the method; every other step is wrapped in its own try block, so one missing
        /// service does not stop the rest.
        /// </summary>
        private void StartPackage(bool ToolBarVisible)
        {
            if (this.servicesStartFailed)
            {
                try
                {
                    ServiceRegistrar registrar = new ServiceRegistrar(this);
                    registrar.Start();
                    // The failure flag is cleared only after Start succeeds, so a later load
                    // retries again if this attempt throws.
                    this.servicesStartFailed = false;
                }
                catch (Exception exception)
                {
                    // A failure here clears isInitialized and schedules an unload through
                    // HandleInitializationException.
                    this.HandleInitializationException(exception, false);
                    return;
                }
                // Copies the templates that Initialize skipped when its own Start call failed.
                LoadVSTemplates();
            }
            try
            {
                ServiceRegistrar registrar2 = new ServiceRegistrar(this);
                // Initialize follows Start. It runs on every load, unlike Start, which Initialize
                // already ran unless it failed.
                registrar2.Initialize();
            }
            catch (Exception exception2)
            {
                this.HandleInitializationException(exception2, false);
                return;
            }
            // Pending update files are installed only for non-VSIX installs; any error is logged
            // and loading continues.
            if (!Constants.IsVSIX)
            {
                try
                {
                    this.InstallPendingUpdates();
                }
                catch (Exception exception3)
                {
                    UnhandledExceptionManager.LogExceptionHandler(exception3);
                }
            }
            try
            {
                // Theme change notifications are subscribed only for versions 11.0 through 15.0;
                // StopBackgroundJobs unsubscribes for the same versions.
                if ((Constants.Version == "11.0") || (Constants.Version == "12.0") || (Constants.Version == "14.0") || (Constants.Version == "15.0"))
                {
                    ThemeChangeListener.GetInstance().Subscribe();
                }
            }
            catch (Exception exception4)
            {
                UnhandledExceptionManager.LogExceptionHandler(exception4);
            }
            try
            {
                // Project document tracking, running-document monitoring and selection listening
                // are each started on a singleton with the matching shell service.
                // StopBackgroundJobs stops them in turn.
                IVsTrackProjectDocuments2 trackProjectDocuments = (IVsTrackProjectDocuments2) base.GetService(typeof(SVsTrackProjectDocuments));
                ProjectDocumentTracker.GetInstance().StartTracking(trackProjectDocuments);
            }
            catch (Exception exception5)
            {
                UnhandledExceptionManager.GenericExceptionHandler(exception5);
            }
            try
            {
                IVsRunningDocumentTable runningDocumentTable = (IVsRunningDocumentTable) base.GetService(typeof(SVsRunningDocumentTable));
                RunningDocumentMonitor.GetInstance().Subscribe(runningDocumentTable);
            }
            catch (Exception exception6)
            {
                UnhandledExceptionManager.GenericExceptionHandler(exception6);
            }
            try
            {
                IVsMonitorSelection monitorSelection = (IVsMonitorSelection) base.GetService(typeof(IVsMonitorSelection));
                SelectionListener.GetInstance().Subscribe(monitorSelection);
            }
            catch (Exception exception7)
            {
                UnhandledExceptionManager.GenericExceptionHandler(exception7);
            }
            try
            {
                // Passing true to AddService promotes the service to the parent container, so it
                // is offered to the shell as well as to this package.
                this.markerTypeProvider = new MarkerTypeProvider();
                ((IServiceContainer) this).AddService(typeof(MarkerTypeProvider), this.markerTypeProvider, true);
            }
            catch (Exception exception8)
            {
                UnhandledExceptionManager.GenericExceptionHandler(exception8);
            }
            try
            {
                IVsSolution vsSolution = (IVsSolution) base.GetService(typeof(SVsSolution));
                // The subscription is made before the open-solution check, so solution events from
                // now on are received.
                SolutionEventsListener.GetInstance().SubscribeSolutionEvents(vsSolution);
                if (vsSolution != null)
                {
                    // When a solution is already open and not still loading, and its properties
                    // show it as opened with a count above zero, the after-open handler is called
                    // by hand so that solution is processed.
                    if (!SolutionEventsListener.GetInstance().IsLoadingSolution())
                    {
                        if (SolutionPropertyReader.GetSolutionBoolProperty(vsSolution))
                        {
                            if (SolutionPropertyReader.GetSolutionIntProperty(vsSolution) > 0)
                            {
                                UnhandledExceptionManager.LogHandler("VsPackage->Initialize-> solution exists...");
                                // For version "15.0" the manual open notification is skipped, and
                                // only a log line is written.
                                if (Constants.Version != "15.0")
                                {
                                    SolutionEventsListener.GetInstance().OnAfterOpenSolution(null, 1);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception9)
            {
                UnhandledExceptionManager.GenericExceptionHandler(exception9);
            }
            try
            {
                DebuggerModeListener.GetInstance().Subscribe();
            }
            catch (Exception exception10)
            {
                UnhandledExceptionManager.GenericExceptionHandler(exception10);
            }
            try
            {
                // The configuration cache check is repeated here, again turning InstantReview off
                // if a file is missing.
                ConfigurationCache.CanConnect();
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
                // ToString(3) keeps three version components, and the mode tag is "TCM" for admin
                // and "AM" otherwise.
                string[] components = new string[] { "Running v", Assembly.GetExecutingAssembly().GetName().Version.ToString(3), " EE (", Constants.Property.IsAdmin() ? "TCM" : "AM", ") for VS ", Constants.Version };
                UnhandledExceptionManager.LogHandler(string.Concat(components));
            }
            catch (Exception exception11)
            {
                UnhandledExceptionManager.LogExceptionHandler(exception11);
            }
            // The toolbar is shown or hidden as requested, and m_firstTime marks the state as
            // applied for OnShellPropertyChange.
            this.SetToolbarVisible(ToolBarVisible);
            this.m_firstTime = true;
            // The timer first fires after 0xdbba0 ms, which is 900000 ms or 15 minutes, and then
            // every 0x5265c00 ms, which is 86400000 ms or 24 hours.
            int dueTime = 0xdbba0;
            int period = 0x5265c00;
            // Non-admin sessions check every 0x36ee80 ms, which is 3600000 ms or one hour; the
            // frequency setting then decides whether an update actually runs.
            if (!Constants.Property.IsAdmin())
            {
                period = 0x36ee80;
            }
            TimerCallback callback = new TimerCallback(this.automaticUpdateIsolatedThreadMethod);
            // The timer object is kept in a field so StopBackgroundJobs can dispose it; the
            // callback runs on a thread-pool thread.
            this.timer = new System.Threading.Timer(callback, null, dueTime, period);
        }

        /// <summary>
        /// Undoes StartPackage. Each step is isolated in its own try block so the later steps still
        /// run. Finally the services are unloaded and restarted, which puts them back in the state
        /// Initialize left them in, so Loaded can be set true again.
        /// </summary>
        private void StopBackgroundJobs()
        {
            // Clearing this flag lets OnShellPropertyChange re-apply the toolbar state after a
            // later load.
            this.m_firstTime = false;
            // Disposing the timer first stops further update callbacks during teardown.
            if (this.timer != null)
            {
                this.timer.Dispose();
                this.timer = null;
            }
            try
            {
                IVsSolution service = (IVsSolution) base.GetService(typeof(SVsSolution));
                // Solution events are unsubscribed before the listeners that react to them are
                // torn down.
                SolutionEventsListener.GetInstance().UnsubscribeSolutionEvents(service);
            }
            catch (Exception exception)
            {
                UnhandledExceptionManager.GenericExceptionHandler(exception);
            }
            try
            {
                if ((Constants.Version == "11.0") || (Constants.Version == "12.0") || (Constants.Version == "14.0") || (Constants.Version == "15.0"))
                {
                    ThemeChangeListener.GetInstance().Unsubscribe();
                }
            }
            catch (Exception exception2)
            {
                UnhandledExceptionManager.LogExceptionHandler(exception2);
            }
            try
            {
                DebuggerModeListener.GetInstance().Unsubscribe();
            }
            catch (Exception exception3)
            {
                UnhandledExceptionManager.GenericExceptionHandler(exception3);
            }
            try
            {
                ((IServiceContainer) this).RemoveService(typeof(MarkerTypeProvider), true);
                // The field is cleared only after RemoveService succeeds; if removal throws, the
                // provider stays referenced.
                this.markerTypeProvider = null;
            }
            catch (Exception exception4)
            {
                UnhandledExceptionManager.GenericExceptionHandler(exception4);
            }
            try
            {
                IVsTrackProjectDocuments2 service2 = (IVsTrackProjectDocuments2) base.GetService(typeof(SVsTrackProjectDocuments));
                ProjectDocumentTracker.GetInstance().StopTracking(service2);
            }
            catch (Exception exception5)
            {
                UnhandledExceptionManager.GenericExceptionHandler(exception5);
            }
            try
            {
                IVsRunningDocumentTable runningDocumentTable = (IVsRunningDocumentTable) base.GetService(typeof(SVsRunningDocumentTable));
                RunningDocumentMonitor.GetInstance().Unsubscribe(runningDocumentTable);
            }
            catch (Exception exception6)
            {
                UnhandledExceptionManager.GenericExceptionHandler(exception6);
            }
            try
            {
                // Closes the profile service, if one is registered, before the services are
                // unloaded below.
                IProfileService service3 = (IProfileService) ServiceManager.Services.GetService(typeof(IProfileService));
                if (service3 != null)
                {
                    service3.Close();
                }
            }
            catch (Exception exception7)
            {
                UnhandledExceptionManager.GenericExceptionHandler(exception7);
            }
            try
            {
                IVsMonitorSelection service4 = (IVsMonitorSelection) base.GetService(typeof(IVsMonitorSelection));
                if (service4 != null)
                {
                    SelectionListener.GetInstance().Unsubscribe(service4);
                }
            }
            catch (Exception exception8)
            {
                UnhandledExceptionManager.GenericExceptionHandler(exception8);
            }
            // The toolbar is hidden here, after the Loaded setter has already saved its
            // visibility.
            this.SetToolbarVisible(false);
            try
            {
                // Unload and restart happen together, so the registered services stay usable by a
                // following StartPackage even though their state is reset.
                ServiceManager.Services.UnloadAllServices();
                ServiceRegistrar registrar = new ServiceRegistrar(this);
                registrar.Start();
            }
            catch (Exception exception9)
            {
                UnhandledExceptionManager.LogExceptionHandler(exception9);
            }
        }

        /// <summary>
        /// Shortcut for the IDE version of the out-of-memory notice.
        /// </summary>
        public static void ShowOomDialog()
        {
            ShowOomDialog(false);
        }

        /// <summary>
        /// Shows the out-of-memory notice as a dialog owned by the IDE window, or prints its text
        /// when isConsole is true, and logs the event in both cases.
        /// </summary>
        public static void ShowOomDialog(bool isConsole)
        {
            if (!isConsole)
            {
                WinWrapper owner = new WinWrapper();
                IAmbienceAddInService service = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                if (service != null)
                {
                    owner.applicationObject = service.ApplicationObject;
                }
                // The default dialog is used unless the parser service is configured to optimize
                // for speed, in which case the second dialog is shown.
                Form dialog = OomDialog;
                IParserService parserService = (IParserService) ServiceManager.Services.GetService(typeof(IParserService));
                if (parserService != null)
                {
                    if (parserService.Optimization == OptimizeFor.Speed)
                    {
                        dialog = OomDialog2;
                    }
                }
                dialog.ShowDialog(owner);
            }
            else
            {
                // Console mode prints the first dialog's message text whatever the parser setting
                // is.
                Console.WriteLine(OomDialog.GetMessage());
            }
            UnhandledExceptionManager.LogHandler("Out of memory exception occurred!");
        }

        /// <summary>
        /// Delegates to the PageCacheLoader service, which fills the exclusion collections and
        /// include list passed by reference. It requires that service to be registered.
        /// </summary>
        public void LoadExcludes(string fileName, ref TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection excludeViolations, ref TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection excludeRules, ref TalreLio.CodeItRight.Sdk.Core.Collections.FileCollection excludeModules, ref TalreLio.CodeItRight.Sdk.Core.Collections.ProjectCollection excludeProjects, ref string[] includes, bool isQuiet)
        {
            PageCacheLoader loader = (PageCacheLoader) ServiceManager.Services.GetService(typeof(PageCacheLoader));
            loader.LoadExcludes(fileName, ref excludeViolations, ref excludeRules, ref excludeModules, ref excludeProjects, ref includes, isQuiet);
        }

        /// <summary>
        /// Entry point for running without the IDE. It starts the services from a property file,
        /// opens the solution with the given configuration, and selects a profile.
        /// </summary>
        public void Initialize(string solutionFileName, string profileName, string projectConfiguration, string propertyFilePath)
        {
            try
            {
                // The true argument creates the registrar without a package, for console use.
                // Failure prints the console error and arms the unload timer through
                // HandleInitializationException.
                ServiceRegistrar registrar = new ServiceRegistrar(true);
                registrar.Initialize(propertyFilePath);
            }
            catch (Exception exception)
            {
                this.HandleInitializationException(exception, true);
                return;
            }
            IProjectService projectService = (IProjectService) ServiceManager.Services.GetService(typeof(IProjectService));
            projectService.OpenSolutionFromFileName(solutionFileName, projectConfiguration);
            if (projectService.CurrentOpenSolution != null)
            {
                // The solution is registered only when opening it produced a current solution.
                ProjectEntryRegistrar.RegisterSolution(projectService.CurrentOpenSolution);
            }
            IProfileService profileService = (IProfileService) ServiceManager.Services.GetService(typeof(IProfileService));
            if ((profileName != null) && (profileName.Length > 0))
            {
                // A non-empty name is treated as a user profile by adding the "[User] " prefix, so
                // "Strict" becomes "[User] Strict". A null or empty name falls through to the
                // overload taking 0.
                profileName = "[User] " + profileName;
                profileService.SetCurrentProfile(profileName);
                return;
            }
            profileService.SetCurrentProfile(0);
        }

        /// <summary>
        /// Upper 16 bits of a 32-bit value; for 0x00010003 the result is 1.
        /// </summary>
        private static uint HiWord(uint a)
        {
            return ((a >> 0x10) & 0xffff);
        }

        /// <summary>
        /// Lower 16 bits; for 0x00010003 the result is 3.
        /// </summary>
        private static uint LoWord(uint a)
        {
            return (a & 0xffff);
        }

        /// <summary>
        /// True only for command 0x2218 with no input, an output buffer present, and an option word
        /// whose low half is 3 and high half is 1, such as 0x00010003.
        /// </summary>
        private static bool IsQueryParameterList(uint cmdID, IntPtr pvaIn, IntPtr pvaOut, uint nCmdexecopt)
        {
            return (cmdID == 0x2218) && (pvaIn == IntPtr.Zero) && (pvaOut != IntPtr.Zero) && (LoWord(nCmdexecopt) == 3) && (HiWord(nCmdexecopt) == 1);
        }

        /// <summary>
        /// Timer callback on a thread-pool thread. It decides from the frequency setting and the
        /// stored last update time whether to run the rule update command now.
        /// </summary>
        private void automaticUpdateIsolatedThreadMethod(object state)
        {
            TimeSpan span;
            int checkUpdateFrequencyHour = this.GetCheckUpdateFrequencyHour();
            // An unrecognized frequency setting returns -1, which disables automatic updates
            // completely.
            if (checkUpdateFrequencyHour < 0)
            {
                return;
            }
            UnhandledExceptionManager.LogHandler("CheckSubscriptions method start");
            IPropertyService service = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
            bool property = service.GetProperty("TurnOffAutoUpdate", false);
            bool flag2 = service.GetProperty("CheckNewCirVersion", true);
            // The check goes ahead unless automatic updates are turned off and the new version
            // check is also turned off.
            if (!property || flag2)
            {
                IHandledExceptionService service2 = (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                // With no stored last update date the time check is skipped and the update runs.
                string stringRegistryValue = RegistryAccess.GetStringRegistryValue("LastUpdateDate", string.Empty);
                if ((stringRegistryValue != null) && (stringRegistryValue.Length > 0))
                {
                    try
                    {
                        DateTime time;
                        DateTime time2;
                        long num;
                        int num2;
                        try
                        {
                            // Parses with the invariant general "g" pattern first and falls back
                            // to a lenient invariant parse. If both fail, the outer catch logs the
                            // error and skips this run.
                            time = DateTime.ParseExact(stringRegistryValue, "g", CultureInfo.InvariantCulture);
                        }
                        catch (Exception exception)
                        {
                            service2.LogExceptionHandler(exception);
                            time = DateTime.Parse(stringRegistryValue, CultureInfo.InvariantCulture);
                        }
                        time2 = DateTime.UtcNow;
                        // Elapsed time is counted in whole hours, days × 24 plus hours. For
                        // example, 1 day 6 hours and some minutes gives 30 hours.
                        num = time2.Ticks - time.Ticks;
                        span = new TimeSpan(num);
                        num2 = (span.Days * 0x18) + span.Hours;
                        // With "Every Day" (24), 30 hours goes on to update while exactly 24 hours
                        // still skips, because the comparison is less-than-or-equal.
                        if (num2 <= checkUpdateFrequencyHour)
                        {
                            service2.LogHandler("Finish CheckSubscriptions without updating, last update was " + num2.ToString() + " hours ago.");
                            return;
                        }
                    }
                    catch (Exception exception3)
                    {
                        service2.LogExceptionHandler(exception3);
                        service2.LogHandler("Finish CheckSubscriptions without updating, because of error during get last update date, lastUpdateDateString = " + stringRegistryValue);
                        return;
                    }
                }
                try
                {
                    // An option store that is not ready stops this run; the timer tries again at
                    // its next tick.
                    OptionStore.CheckReady();
                }
                catch (FileNotFoundException)
                {
                    service2.LogHandler("Unexpected finish of automatic update, because file is not found.");
                    return;
                }
                catch (Exception exception4)
                {
                    service2.LogHandler("Unexpected finish of automatic update, because of unknown exception.");
                    service2.LogExceptionHandler(exception4);
                    return;
                }
                // No update runs while the debugger listener reports debugging.
                if (DebuggerModeListener.GetInstance().IsDebugging())
                {
                    service2.LogHandler("Unexpected finish of automatic update, because in debug mode.");
                    return;
                }
                CommandRegistryService service3 = (CommandRegistryService) ServiceManager.Services.GetService(typeof(CommandRegistryService));
                uint cmdID = 0x2237;
                // The update command is fetched from the registry by id 0x2237. The as-cast gives
                // null if the registered object is another type.
                UpdateRulesCommand command3 = (object) service3.FindCommand(cmdID) as UpdateRulesCommand;
                try
                {
                    UnhandledExceptionManager.LogHandler("CheckSubscriptions run UpdateRulesCommand...");
                    // The true argument is passed for this automatic run, and the command is
                    // disposed afterwards in finally.
                    command3.Execute(true);
                }
                finally
                {
                    if (command3 != null)
                    {
                        command3.Dispose();
                    }
                }
            }
            UnhandledExceptionManager.LogHandler("CheckSubscriptions method finished");
        }

        /// <summary>
        /// Maps the frequency setting to hours, compared without regard to case. The default is
        /// "Every Week" for admin and "Every Day" otherwise.
        /// </summary>
        private int GetCheckUpdateFrequencyHour()
        {
            string checkUpdateFrequency = string.Empty;
            IPropertyService service = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
            if (!Constants.Property.IsAdmin())
            {
                checkUpdateFrequency = service.GetProperty("CheckUpdateFrequency", "Every Day");
            }
            else
            {
                checkUpdateFrequency = service.GetProperty("CheckUpdateFrequency", "Every Week");
            }
            if (string.Compare(checkUpdateFrequency, "Every Hour", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return 1;
            }
            if (string.Compare(checkUpdateFrequency, "Every Day", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // 0x18 is 24 hours.
                return 0x18;
            }
            if (string.Compare(checkUpdateFrequency, "Every Week", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // 0xa8 is 168 hours, which is 7 × 24.
                return 0xa8;
            }
            if (string.Compare(checkUpdateFrequency, "Every Month", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // 0x2d0 is 720 hours, which is 30 × 24.
                return 0x2d0;
            }
            // Any other text, including an empty value, gives -1 and disables updates.
            return -1;
        }

        /// <summary>
        /// Starts the external update installer when the updates folder contains any DLL files. A
        /// missing folder makes GetFiles throw, which StartPackage catches and logs.
        /// </summary>
        private void InstallPendingUpdates()
        {
            DirectoryInfo updatesDirectory = new DirectoryInfo(FileUtilityService.CodeItRightUpdatesPath);
            if (updatesDirectory != null)
            {
                FileInfo[] files = updatesDirectory.GetFiles("*.dll");
                bool hasUpdates = (files != null) && (files.Length > 0);
                if (hasUpdates)
                {
                    try
                    {
                        // The installer is started through the shell from the install folder, and
                        // this method does not wait for it to finish.
                        ProcessStartInfo startInfo = new ProcessStartInfo();
                        startInfo.UseShellExecute = true;
                        startInfo.WorkingDirectory = FileUtilityService.InstalledAppPath;
                        startInfo.FileName = "TalreLio.CodeItRight.UpdateInstall.exe";
                        // The arguments include the shell version, so for version "12.0" they are
                        // "/copyfiles /12.0".
                        startInfo.Arguments = "/copyfiles /" + Constants.Version;
                        startInfo.WindowStyle = ProcessWindowStyle.Normal;
                        Process.Start(startInfo);
                    }
                    catch (Exception exception)
                    {
                        IHandledExceptionService service = (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                        service.LogExceptionHandler(exception);
                    }
                }
            }
        }

        /// <summary>
        /// Reads, through reflection over the DTE automation object, whether the named command bar
        /// is visible. It falls back to true when the add-in service, any object along the way, or
        /// the call itself is missing or fails.
        /// </summary>
        private bool IsToolbarVisible()
        {
            IAmbienceAddInService service = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            if (service != null)
            {
                try
                {
                    EnvDTE._DTE applicationObject = service.ApplicationObject;
                    if (applicationObject != null)
                    {
                        object property = ReflectionUtility.GetProperty("CommandBars", applicationObject);
                        if (property != null)
                        {
                            // Looks up the command bar by name through the CommandBars indexer; a
                            // missing bar is logged and reported as visible.
                            object obj3 = ReflectionUtility.GetProperty("Item", property, new object[] { "CodeIt.Right" });
                            if (obj3 != null)
                            {
                                object obj4 = ReflectionUtility.GetProperty("Visible", obj3);
                                if (obj4 != null)
                                {
                                    return (bool) obj4;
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
            // The default is true, so a toolbar that cannot be read is treated as shown and is
            // restored as shown on the next load.
            return true;
        }

        /// <summary>
        /// Sets the command bar's Visible property through the same reflection path as
        /// IsToolbarVisible. Exceptions are swallowed, so a failure leaves the toolbar unchanged
        /// without logging.
        /// </summary>
        private void SetToolbarVisible(bool toolBarVisible)
        {
            IAmbienceAddInService service = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            if (service != null)
            {
                try
                {
                    EnvDTE._DTE applicationObject = service.ApplicationObject;
                    if (applicationObject != null)
                    {
                        object commandBars = ReflectionUtility.GetProperty("CommandBars", applicationObject);
                        if (commandBars != null)
                        {
                            object commandBar = ReflectionUtility.GetProperty("Item", commandBars, new object[] { "CodeIt.Right" });
                            if (commandBar != null)
                            {
                                object isVisibleObject = ReflectionUtility.GetProperty("Visible", commandBar);
                                if (isVisibleObject != null)
                                {
                                    // The property is written only when it differs from the
                                    // requested value, which avoids needless changes to the IDE
                                    // command bar.
                                    if ((bool) isVisibleObject != toolBarVisible)
                                    {
                                        ReflectionUtility.SetProperty("Visible", commandBar, new object[] { toolBarVisible });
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
        /// Copies the installed template folder into the application directory once. Because it
        /// runs only when the target folder is missing, an existing copy is never refreshed.
        /// </summary>
        private static void LoadVSTemplates()
        {
            string path = Path.Combine(Constants.ApplicationDirectory, "Templates");
            if (!Directory.Exists(path))
            {
                try
                {
                    string sourceDirectory = Path.Combine(FileUtilityService.InstalledAppPath, "Templates");
                    // A missing source folder is not an error; nothing is copied and nothing is
                    // logged.
                    if (Directory.Exists(sourceDirectory))
                    {
                        CopyDirectory(sourceDirectory, path);
                    }
                }
                catch (Exception exception)
                {
                    UnhandledExceptionManager.LogExceptionHandler(exception);
                }
            }
        }

        /// <summary>
        /// Recursively copies a folder tree, overwriting files with the same name. A null or
        /// missing source does nothing.
        /// </summary>
        public static void CopyDirectory(string sourceDirectory, string destinationDirectory)
        {
            if ((sourceDirectory != null) && Directory.Exists(sourceDirectory))
            {
                if ((destinationDirectory != null) && (destinationDirectory.Length > 0))
                {
                    // A trailing separator is added when missing, so "dest" becomes "dest"
                    // followed by the separator; Path.Combine below accepts either form.
                    if (destinationDirectory[destinationDirectory.Length - 1] != Path.DirectorySeparatorChar)
                    {
                        destinationDirectory = destinationDirectory + Path.DirectorySeparatorChar;
                    }
                }
                // The destination is created on demand, and each subfolder is created by the
                // recursive call that handles it.
                if (!Directory.Exists(destinationDirectory))
                {
                    Directory.CreateDirectory(destinationDirectory);
                }
                foreach (string str2 in Directory.GetFileSystemEntries(sourceDirectory))
                {
                    if (Directory.Exists(str2))
                    {
                        // Subfolders recurse with the same name under the destination.
                        CopyDirectory(str2, Path.Combine(destinationDirectory, Path.GetFileName(str2)));
                    }
                    else
                    {
                        // Files are copied with overwrite set to true, so files already in the
                        // destination are replaced.
                        File.Copy(str2, Path.Combine(destinationDirectory, Path.GetFileName(str2)), true);
                    }
                }
            }
        }

        /// <summary>
        /// Runs once: the timer is disabled and disposed before the unload command runs. Any error
        /// during the unload is ignored.
        /// </summary>
        private void UnloadTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                this.unloadTimer.Enabled = false;
                this.unloadTimer.Dispose();
                this.unloadTimer = null;
                new UnloadCommand().ProcessMessage(IntPtr.Zero, IntPtr.Zero);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Marks the package as not loaded and logs the error. It reports the failure to the user
        /// or the console, then arms a one-second timer that unloads the package.
        /// </summary>
        private void HandleInitializationException(Exception ex, bool isConsole)
        {
            // The field is set directly instead of through Loaded, so StopBackgroundJobs does not
            // run here.
            this.isInitialized = false;
            UnhandledExceptionManager.LogExceptionHandler(ex);
            if (!isConsole)
            {
                IAmbienceAddInService service = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                if (service != null)
                {
                    WinWrapper owner = new WinWrapper();
                    owner.applicationObject = service.ApplicationObject;
                    // The message box is shown only when the IDE main window exists, is visible
                    // and has a window handle. Otherwise the failure is only logged.
                    if (owner.applicationObject != null)
                    {
                        if (owner.applicationObject.MainWindow != null)
                        {
                            if (owner.applicationObject.MainWindow.Visible)
                            {
                                if (owner.applicationObject.MainWindow.HWnd != IntPtr.Zero)
                                {
                                    bool isAccessError = false;
                                    // An access error shows the folder permission message with the
                                    // exception text; any other exception shows the general
                                    // initialization message.
                                    if (ex is UnauthorizedAccessException)
                                    {
                                        isAccessError = true;
                                        MessageBox.Show(owner, string.Format(CultureInfo.InvariantCulture, AccessErrorMessageFormat, new object[] { ex.Message }), Constants.ApplicationShortName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                    }
                                    if (!isAccessError)
                                    {
                                        MessageBox.Show(owner, InitializationErrorMessage, Constants.ApplicationShortName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (ex is UnauthorizedAccessException)
            {
                // Console mode prints the same access or general message instead of showing a
                // dialog.
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, AccessErrorMessageFormat, new object[] { ex.Message }));
            }
            else
            {
                Console.WriteLine(ConsoleInitializationErrorMessage);
            }
            // A Windows Forms timer raises Tick on the UI thread's message loop, so the unload
            // runs after the current call has returned. 0x3e8 is 1000 ms.
            this.unloadTimer = new System.Windows.Forms.Timer();
            this.unloadTimer.Interval = 0x3e8;
            this.unloadTimer.Tick += new EventHandler(this.UnloadTimer_Tick);
            this.unloadTimer.Enabled = true;
        }
    }
}

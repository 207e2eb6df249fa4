using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using DocumentationMaintenance;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Core.Wrappers;
using TalreLio.LorvoLor;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.Gui;
using Constants = TalreLio.Core.Constants;
using OleConstants = Microsoft.VisualStudio.OLE.Interop.Constants;

namespace TalreLio.GhostDoc
{
	// Tool windows.
	[ProvideToolWindow(typeof(CommentPreviewToolWindow), Window = "{34E76E81-EE4A-11D0-AE2E-00A0C90FFFC3}", Style = VsDockStyle.Tabbed)]
	[ProvideToolWindow(typeof(DocumentationMaintenancePane), Window = "{34E76E81-EE4A-11D0-AE2E-00A0C90FFFC3}", Style = VsDockStyle.Tabbed)]
	[ProvideToolWindow(typeof(SpellingReportWindow), Window = "{34E76E81-EE4A-11D0-AE2E-00A0C90FFFC3}", Style = VsDockStyle.Tabbed)]

	[ProvideToolWindowVisibility(typeof(CommentPreviewToolWindow), "f1536ef8-92ec-443c-9ed7-fdadf150da82")]
	[ProvideToolWindowVisibility(typeof(DocumentationMaintenancePane), "f1536ef8-92ec-443c-9ed7-fdadf150da82")]
	[ProvideToolWindowVisibility(typeof(SpellingReportWindow), "f1536ef8-92ec-443c-9ed7-fdadf150da82")]
	[Guid("f646ea44-feb2-4168-802a-80c9b64bb8bb")]
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
	[DebuggerNonUserCode]
	[ComVisible(true)]
	public sealed class VsPackage
		: Microsoft.VisualStudio.Shell.Package, // abstract class: In order to get the Services member (from Package)
		IVsInstalledProduct, // Interface: In order to see our package in the help->about window of VS
		IOleCommandTarget, // Interface: In order to receive commands (like menu's item command messages)
		IVsShellPropertyEvents, // Interface: In order to get informed about shell property changes
		ICustomServiceProvider
	{
		private const string LicProblemMessage = "GhostDoc Pro experienced initialization error and has to shut down.\n\nYou can load it again using Tools -> GhostDoc Pro -> Load menu.\nPlease report this to us at support@docvendor.example";
		private const string LicProblemMessage2 = "GhostDoc Pro experienced initialization error and has to shut down.\nPlease report this to us at support@docvendor.example";
		private const string ConfigErrorTemplate = "GhostDoc Pro experienced exception '{0}' and cannot continue.\nPlease make sure the directory exists and you have read/write permissions then run GhostDoc Pro again.";
		private const uint LoadCommandId = 8198;

		private RuleConfigurationFile _ruleConfigFile;
		private MarkerTypeProvider _commandHandlerFactory;
		private UInt32 _cookieShellMode;
		private bool _loaded;
		private bool _wasInitializeError;
		private bool _isAppShutdown;
		private bool _initializeCalled;
		private System.Windows.Forms.Timer timerExceptionInvoke;
		System.Threading.Timer checkUpdateTimer;

		private static System.Resources.ResourceManager resourceMan;

		private static System.Globalization.CultureInfo resourceCulture;

		/// <summary>
		/// Default constructor of the package.
		/// Inside this method you can place any initialization code that does not require 
		/// any Visual Studio service because at this point the package object is created but 
		/// not sited yet inside Visual Studio environment. The place to do all the other 
		/// initialization is the Initialize method.
		/// </summary>
		public VsPackage()
		{
			try
			{
				this.SelfInitialize();
			}
			catch (Exception ex)
			{
				ExceptionHelper.WriteToDefaultLog("VsPackage ctor", ex);
			}
		}

		/// <summary>
		/// Provides the application's config file.
		/// </summary>
		public RuleConfigurationFile RuleConfigurationFile
		{
			get { return this._ruleConfigFile; }
			set { this._ruleConfigFile = value; }
		}

		/// <summary>
		/// Gets/Sets a value indicating whether the add-in has finished its loading or not.
		/// </summary>
		public bool Loaded
		{
			get
			{
				return this._loaded;
			}
			set
			{
				if (this._loaded != value)
				{
					this._loaded = value;
					if (this._loaded)
					{
						UnhandledExceptionManager.LogHandler("VsPackage Loaded, m_dteApplication != null");

						bool isToolbarVisible = false;

						isToolbarVisible = ((IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService))).GetProperty("IsToolbarVisible", true);

						LoadPackage(isToolbarVisible);

						DocumentationMaintenancePane maintenancePane = this.FindToolWindow(typeof(DocumentationMaintenancePane), 0, false) as DocumentationMaintenancePane;
						if (null != maintenancePane)
							maintenancePane.ClearControl();
					}
					else
					{
						var propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
						propertyService.SetProperty("IsToolbarVisible", IsToolbarVisible.ToString());
						ClearToolWindows();
						UnloadPackage();
					}
				}
			}
		}

		#region Package members

		/// <summary>
		/// Initialization of the package; this method is called right after the package is sited, i.e. when it's loaded.
		/// </summary>
		protected override void Initialize()
		{
			this.CreatePackageServices();

			try
			{
				new ServiceRegistrar(this).RegisterCoreServices();
			}
			catch (Exception exc)
			{
				UnhandledExceptionManager.LogExceptionHandler("VSPackage->Initialize", exc);
				_wasInitializeError = true;
				return;
			}

			LoggingService.Info("Initialize package...");

			ServiceManager.SetPackage(this);

			try
			{
				// Listen to the shell property changes
				IVsShell vsShell = this.GetService(typeof(SVsShell)) as IVsShell;
				if (vsShell != null)
				{
					int retVal = ErrorHandler.ThrowOnFailure(vsShell.AdviseShellPropertyChanges(this, out _cookieShellMode));
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.WriteToDefaultLog("Exception thrown in Initialize(): ", ex);
			}

			TalreLio.GhostDoc.Package.UpdateInstaller.InitializeStatics();

			try
			{
				LookupTables.IsReady();
			}
			catch (FileNotFoundException)
			{
				IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
				if (propertyService.GetProperty("RealtimePreview", BinaryDataUtility.OptionKeys.SettingsLoaded))
				{
					propertyService.SetProperty("RealtimePreview", bool.FalseString);
				}
			}
			catch (Exception)
			{
			}
			LoggingService.Info("The package initialized successfully");
		}

		/// <summary>
		/// Loads the package's localized string of the given resource from the shell.
		/// </summary>
		private string GetResourceString(string resourceName)
		{
			string resourceValue;
			IVsResourceManager resourceManager = (IVsResourceManager)GetService(typeof(SVsResourceManager));
			if (resourceManager == null)
			{
				throw new InvalidOperationException("Could not get SVsResourceManager service. Make sure the package is Sited before calling this method");
			}
			Guid packageGuid = GetType().GUID;
			resourceManager.LoadResourceString(ref packageGuid, -1, resourceName, out resourceValue);
			return resourceValue;
		}

		internal object GetServiceInstance(Type serviceType)
		{
			return this.GetService(serviceType);
		}

		/// <summary>
		/// Releases the resources used by the VsPackage object.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					try
					{
						ServiceRegistrar serviceRegistrar = new ServiceRegistrar(this);
						serviceRegistrar.UnloadServices();
					}
					catch (Exception exc)
					{
						UnhandledExceptionManager.LogExceptionHandler("VSPackage->Dispose", exc);
					}

					ServiceManager.Services.UnloadAllServices();
					if (!Constants.IsVSIX)
					{
						try
						{
							if (_ruleConfigFile != null)
							{
								_ruleConfigFile.AutomaticRefreshEnabled = false;
								_ruleConfigFile.RefreshErrorOccurred -= new RefreshErrorEventHandler(OnRefreshError);
								_ruleConfigFile.FileHasChanged -= new CancelEventHandler(OnReloading);
							}
						}
						catch (Exception exc)
						{
							ExceptionHelper.WriteToDefaultLog("Exception thrown in Dispose", exc);
						}
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		protected override int QueryClose(out bool canClose)
		{
			if (this._loaded)
			{
				var propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
				propertyService.SetProperty("IsToolbarVisible", IsToolbarVisible.ToString());
			}
			return base.QueryClose(out canClose);
		}
		#endregion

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

		/// <summary>
		/// Shows additional details in the Help/About window.
		/// </summary>
		public int ProductDetails(out string pbstrProductDetails)
		{
			pbstrProductDetails = GetResourceString("@102");
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Gets the package's version.
		/// </summary>
		public int ProductID(out string pbstrPID)
		{
			var v = Assembly.GetExecutingAssembly().GetName().Version;
			pbstrPID = v.ToString();

			if (!_loaded)
			{
				pbstrPID += "  (Not Loaded)";
			}

			return VSConstants.S_OK;
		}
		#endregion

		#region IOleCommandTarget

		/// <summary>
		/// Determines whether the specified commands are supported and how.
		/// This is used to query a command status.
		/// </summary>
		/// <param name="cmdGroup">The guid category of the commands.</param>
		/// <param name="commands">The number of commands to query.</param>
		/// <param name="prgCmds">The commands array to query their status.</param>
		/// <param name="pCmdText">Text for the command; used only for custom commands.</param>
		/// <returns></returns>
		int IOleCommandTarget.QueryStatus(ref Guid cmdGroup, uint commands, OLECMD[] prgCmds, IntPtr pCmdText)
		{
			if (prgCmds == null)
			{
				throw new ArgumentNullException("prgCmds", "prgCmds is null");
			}

			OLECMDF supportedAndInvisible = OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE;
			OLECMDF supportedAndEnabled = OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
			OLECMDF commandState = 0;
			uint commandID = prgCmds[0].cmdID;
			int retVal = VSConstants.S_OK;
			try
			{
				if (cmdGroup == ComponentIdentifiers.GuidValue2)
				{
					if (!_loaded && commandID != LoadCommandId)
					{
						prgCmds[0].cmdf = (uint)(supportedAndInvisible);
						return (int)(supportedAndInvisible);
					}

					if (_loaded && commandID == LoadCommandId)
					{
						prgCmds[0].cmdf = (uint)(supportedAndInvisible);
						return (int)(supportedAndInvisible);
					}

					if (!_loaded && commandID == LoadCommandId)
					{
						prgCmds[0].cmdf = (uint)(supportedAndEnabled);
						return (int)(retVal);
					}

					// Get command handler from the command registry
					var ruleService = (RuleService)ServiceManager.Services.GetService(typeof(RuleService));
					if (ruleService != null && ruleService.Contains(commandID))
					{
						AddinAbstractCommand cmdHandler = ruleService.FindItem(commandID);
						cmdHandler.WindowHandle(pCmdText);
						commandState = cmdHandler.CommandFlags();
					}
					else if (commandID >= 10000 + 245)
					{
						commandState = new CorrectSpellingCommand(commandID, pCmdText).CommandFlags();
						if ((commandState & OLECMDF.OLECMDF_SUPPORTED) == 0)
							retVal = unchecked((int)0x80040100);
					}
					else
					{
						retVal = unchecked((int)0x80040100);
					}
				}
				else
				{
					return (int)(OleConstants.OLECMDERR_E_UNKNOWNGROUP);
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("VSPackage->QueryStatus", ex);
				ExceptionHelper.WriteToDefaultLog(string.Format("Exception thrown in QueryStatus ({0})", commandID.ToString()), ex);
				return unchecked((int)0x80040100);
			}

			prgCmds[0].cmdf = (uint)(commandState);
			return retVal;
		}

		/// <summary>
		/// Executes the specified command.
		/// </summary>
		/// <param name="cmdGroup">Category of the commands.</param>
		/// <param name="commandId">The command to execute.</param>
		/// <param name="nCmdexecopt">Options for executing the command.</param>
		/// <param name="pInput"></param>
		/// <param name="pOut"></param>
		/// <returns></returns>
		int IOleCommandTarget.Exec(ref Guid cmdGroup, uint commandId, uint nCmdexecopt, IntPtr pInput, IntPtr pOut)
		{
			int retVal = VSConstants.S_OK;
			try
			{
				if (cmdGroup == ComponentIdentifiers.GuidValue2)
				{
					// Get command handler from the command registry
					var ruleService = (RuleService)ServiceManager.Services.GetService(typeof(RuleService));
					if (ruleService != null && ruleService.Contains(commandId))
					{
						AddinAbstractCommand cmdHandler = ruleService.FindItem(commandId);
						try
						{
							cmdHandler.HandleCommand(pInput, pOut);
						}
						finally
						{
							if (cmdHandler != null)
							{
								cmdHandler.Dispose();
							}
						}
					}
					else if (commandId >= 10000 + 245)
					{
						var vsCmdHandlerWrapper = new CorrectSpellingCommand(commandId, System.IntPtr.Zero);
						try
						{
							vsCmdHandlerWrapper.HandleCommand(pInput, pOut);
						}
						finally
						{
							if (vsCmdHandlerWrapper != null)
							{
								vsCmdHandlerWrapper.Dispose();
							}
						}
					}
					else
					{
						retVal = unchecked((int)0x80040100);
					}
				}
				else
				{
					retVal = (int)OleConstants.OLECMDERR_E_UNKNOWNGROUP;
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.WriteToDefaultLog(string.Format("Exception thrown in Exec ({0})", commandId.ToString()), ex);
			}
			return (retVal);
		}
		#endregion

		#region IVsShellPropertyEvents Members

		public int OnShellPropertyChange(int propid, object var)
		{
			// Reacts when the Shell leaves the zombie state.
			if ((int)__VSSPROPID.VSSPROPID_Zombie == propid)
			{
				if (!(bool)var) // Loading
				{
					LoggingService.Info("Initialize DTE v" + Constants.FullVsVersion);

					if (Constants.Version != "8.0")
					{
						if (Constants.Version != "9.0")
						{
							if (((IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService))).GetProperty("Load", true))
							{
								Loaded = true;
							}
						}
					}

					if (Constants.VersionAsInt >= 10)
					{
						if (_loaded)
						{
							_initializeCalled = true;
							bool isToolbarVisible = ((IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService))).GetProperty("IsToolbarVisible", true);
							ShowHideToolbar(isToolbarVisible);
						}
					}
					else
					{
						if (_loaded)
						{
							if (!_initializeCalled)
							{
								_initializeCalled = true;

								bool isToolbarVisible = ((IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService))).GetProperty("IsToolbarVisible", true);
								ShowHideToolbar(isToolbarVisible);
							}
						}
						else
						{
							ShowHideToolbar(false);
						}
					}

					if (Constants.VersionAsInt >= 10 && _loaded)
					{
						if (!_isAppShutdown)
						{
							UnhandledExceptionManager.LogHandler("Run InitializeAddIn from OnShellPropertyChange");
							InitializeAddIn();
							_isAppShutdown = true;
						}
					}

					IVsShell shell = this.GetService(typeof(SVsShell)) as IVsShell;
					if (shell != null)
					{
						try
						{
							int retVal = ErrorHandler.ThrowOnFailure(shell.UnadviseShellPropertyChanges(_cookieShellMode));
						}
						catch (Exception)
						{
							// NOP
						}
					}

					DTE2 dteDTE2 = this.GetService(typeof(SDTE)) as DTE2;
					if (dteDTE2 != null)
					{
						Constants.Version = dteDTE2.Version;
					}

					if (FileUtilityService.IsDirectoryMappedOrNetwork(Constants.ApplicationDirectory))
					{
						IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
						if (propertyService.GetProperty("ShowMappedFolderWarning", true))
						{
							var customMessageBox = new CustomMessageBoxWithCheckBox("It appears your Documents folder is mapped to a network drive. This may affect GhostDoc performance and we recommend changing location of the GhostDoc user folder to a local drive.\n\nWould you like to change it now?", Constants.ApplicationShortName, MessageBoxIcon.Question, IconResource400, 92, MessageBoxButtons.YesNo);
							try
							{
								WinWrapper mainWindow = null;
								IAmbienceAddInService service = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
								if (service != null)
								{
									mainWindow = new WinWrapper();
									mainWindow.applicationObject = service.ApplicationObject;
								}
								DialogResult result = customMessageBox.ShowDialog(mainWindow);
								propertyService.SetProperty("ShowMappedFolderWarning", customMessageBox.ShowDialogAgain.ToString());

								if (result == DialogResult.Yes && service != null)
								{
									ConfigurationDialogCommand command = new ConfigurationDialogCommand();
									command.ShowOptions(service.ApplicationObject, OptionType.SelectFolder);
								}
							}
							finally
							{
								if (customMessageBox != null)
								{
									customMessageBox.Dispose();
								}
							}
						}
					}

					_cookieShellMode = 0;
				}
			}
			return VSConstants.S_OK;
		}

		private void OnRefreshError(object sender, RefreshErrorEventArgs e)
		{
			WinWrapper mainWindow = null;
			IAmbienceAddInService service = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
			if (service != null)
			{
				mainWindow = new WinWrapper();
				mainWindow.applicationObject = service.ApplicationObject;
			}
			DialogResult result = CustomMessageBox.Show(mainWindow, string.Format("The configuration file could not be reloaded:\r\n{0}\r\n\r\nGhostDoc will continue to use the current configuration.", e.ToString()), Platform.GhostDoc.VersionIndependentName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}

		private void OnReloading(object sender, CancelEventArgs e)
		{
			// NOP
		}

		private void CreatePackageServices()
		{
		}

		/// <summary>
		/// Initializes the add-in and its configuration.
		/// </summary>
		private void InitializeAddIn()
		{
			try
			{
				string configFilePath = ConfigurationUtilityService.GetConfigurationFilePath();
				this._ruleConfigFile = ConfigurationUtilityService.LoadConfigurationFile(configFilePath);

				if (IsJustInstalled())
				{
					UnhandledExceptionManager.LogHandler("IsJustInstalled = TRUE");
					if (!File.Exists(configFilePath))
					{
						LoadConfiguration();
						this._ruleConfigFile.AutomaticRefreshEnabled = false;
						FileUpdateHelper.SyncWithMachineConfig(this._ruleConfigFile.FilePath, configFilePath);
						this._ruleConfigFile.AutomaticRefreshEnabled = true;
					}
					else if (!Constants.FileIsInCurrentFormat(configFilePath))
					{
						ShowConfigurationDialog(false);
						LoadConfiguration();
					}
					else
					{
						UnhandledExceptionManager.LogHandler("InitializeAddIn: LoadConfiguration...");
						LoadConfiguration();
					}

					var propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
					if (propertyService != null)
					{
						string enableSpellChecking = RegistryAccess.GetGlobalStringRegistryValue("EnableSpellChecking", "");

						if (!String.IsNullOrEmpty(enableSpellChecking) && (enableSpellChecking == "1" || enableSpellChecking == "0"))
						{
							propertyService.SetProperty("EnableSpellChecking", (enableSpellChecking == "1") ? bool.TrueString : bool.FalseString);
						}
						else if (Constants.VersionAsInt >= 15)
						{
							if (Constants.IsVSIX)
								propertyService.SetProperty("EnableSpellChecking", bool.FalseString);
						}

						string showDocumentationHintsInEditor = RegistryAccess.GetGlobalStringRegistryValue("EnableDocumentationHints", "");

						if (!String.IsNullOrEmpty(showDocumentationHintsInEditor) && (showDocumentationHintsInEditor == "1" || showDocumentationHintsInEditor == "0"))
						{
							propertyService.SetProperty("ShowDocumentationHintsInEditor", (showDocumentationHintsInEditor == "1") ? bool.TrueString : bool.FalseString);
						}
						else if (Constants.VersionAsInt >= 15)
						{
							if (Constants.IsVSIX)
								propertyService.SetProperty("ShowDocumentationHintsInEditor", bool.FalseString);
						}
					}
				}
				else
				{
					LoadConfiguration();
				}

				_ruleConfigFile.RefreshErrorOccurred += new RefreshErrorEventHandler(OnRefreshError);
				_ruleConfigFile.FileHasChanged += new CancelEventHandler(OnReloading);

				// Start watching for in disk configuration file changes
				_ruleConfigFile.AutomaticRefreshEnabled = true;

				IPropertyService properties = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
				if (properties != null)
				{
					properties.SetProperty("ConfigurationFolderPath", Path.GetDirectoryName(configFilePath));
				}
			}
			catch (Exception exc)
			{
				ExceptionHelper.WriteToDefaultLog("Exception thrown in InitializeAddIn(): ", exc);
			}
		}

		/// <summary>
		/// Checks if the package was newly installed or upgraded to a newer version.
		/// </summary>
		/// <returns>True if newly installed, upgraded, or no configuration file exists; otherwise false.</returns>
		private bool IsJustInstalled()
		{
			bool isJustInstalled = false;
			try
			{
				string setupFilePath = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "GhostDocSetup.xml");
				string setupFilePath2 = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "GhostDocSetup.xml");

				// Delete the old setup file if exists.
				if (File.Exists(setupFilePath))
				{
					try
					{
						File.Delete(setupFilePath);
					}
					catch (Exception)
					{
						// NOP
					}
				}

				string defaultsetupVersion = SetupConfigFile.GetInstallationTimestamp();
				string setupVersion = null;

				SetupConfigFile.GetIntegrationInformation(setupFilePath2, Constants.Version, out setupVersion);

				if (defaultsetupVersion == null)
				{
					SetupConfigFile.SetInstallationTimestamp(setupVersion);
					isJustInstalled = true;
				}
				else if (defaultsetupVersion != null && setupVersion != null)
				{
					if (setupVersion.Length > 0)
					{
						if (defaultsetupVersion != setupVersion)
						{
							SetupConfigFile.SetInstallationTimestamp(setupVersion);
							isJustInstalled = true;
						}
					}
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("IsJustInstalled: ", ex);
			}

			UnhandledExceptionManager.LogHandler(string.Format("IsJustInstalled: {0};{1}", isJustInstalled, !_ruleConfigFile.Exists));
			return (isJustInstalled ? true : !_ruleConfigFile.Exists);
		}

		/// <summary>
		/// Shows the configuration upgrade dialog.
		/// </summary>
		internal void ShowConfigurationDialog(bool showAll)
		{
			System.Windows.Forms.Application.DoEvents();
			IAmbienceAddInService service = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

			WinWrapper mainWindow = null;
			if (service != null)
			{
				mainWindow = new WinWrapper();
				mainWindow.applicationObject = service.ApplicationObject;
			}

			RuleConfigurationFile configFile = null;
			if (this._ruleConfigFile.Exists)
			{
				configFile = ConfigurationUtilityService.LoadConfigurationFile(_ruleConfigFile.FilePath);
			}

			if (configFile == null)
			{
				string defaultConfigPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Cyteno\GhostDoc for VS2005\Configuration.gdc");

				if (File.Exists(defaultConfigPath))
				{
					string configurationFilePath = Path.GetDirectoryName(this._ruleConfigFile.FilePath);

					if (!Directory.Exists(configurationFilePath))
					{
						DirectoryInfo dir = Directory.CreateDirectory(configurationFilePath);
					}

					try
					{
						File.Copy(defaultConfigPath, this._ruleConfigFile.FilePath);
						System.Windows.Forms.Application.DoEvents();
						File.Delete(defaultConfigPath);
					}
					catch (Exception)
					{
						// NOP, nothing to do
					}

					if (this._ruleConfigFile.Exists)
					{
						configFile = ConfigurationUtilityService.LoadConfigurationFile(_ruleConfigFile.FilePath);
					}
				}
			}

			UpgradeConfigurationDialog upgradeDialog = new UpgradeConfigurationDialog(showAll);
			try
			{
				upgradeDialog.SourceConfiguration = configFile;
				upgradeDialog.TargetConfiguration = this._ruleConfigFile;
				upgradeDialog.ApplyDpiScaling();

				DialogResult result = upgradeDialog.ShowDialog(mainWindow);
			}
			finally
			{
				if (upgradeDialog != null)
				{
					upgradeDialog.Dispose();
				}
			}
		}

		private void SelfInitialize()
		{
			LoggingService.Enabled = true;
			LoggingService.Target = LoggingTarget.File;
		}

		/// <summary>
		/// Loads GhostDoc's configuration file.
		/// </summary>
		internal void LoadConfiguration()
		{
			if (this._ruleConfigFile.Exists)
			{
				try
				{
					this._ruleConfigFile.Load();
				}
				catch (Exception err)
				{
					((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowErrorMessage(string.Format("Error loading the configuration file:\r\n{0}\r\n\r\nGhostDoc will use the default configuration.\r\n\r\nThe corrupted file will NOT be overwritten unless you\r\ncommit changes in the configuration dialog.", err.Message));
					// Backup corrupted configuration file
					ConfigurationUtilityService.BackupCorruptedConfigFile(this._ruleConfigFile.FilePath);
				}
			}
			else
			{
				ConfigurationUtilityService.BackupCorruptedConfigFile(this._ruleConfigFile.FilePath);
				this._ruleConfigFile.Save();
			}
		}

		/// <summary>
		/// Initializes the package services.
		/// Should be called when the package is loaded.
		/// </summary>
		/// <param name="isToolbarVisible">Specifies the initial visibility of the toolbar.</param>
		public void LoadPackage(bool isToolbarVisible)
		{
			if (this._wasInitializeError)
			{
				UnhandledExceptionManager.LogHandler("LoadPackage, _wasInitializeError = " + this._wasInitializeError.ToString());
			}
			else
			{
				UnhandledExceptionManager.LogHandler("LoadPackage v" + Assembly.GetExecutingAssembly().GetName().Version.ToString());
			}

			if (this._wasInitializeError)
			{
				try
				{
					new ServiceRegistrar(this).RegisterCoreServices();
					_wasInitializeError = false;
				}
				catch (Exception ex)
				{
					UnloadPackageWithException(ex, false);
					return;
				}
			}
			try
			{
				new ServiceRegistrar(this).Initialize();
			}
			catch (Exception ex)
			{
				UnloadPackageWithException(ex, false);
				return;
			}

			ShowHideToolbar(isToolbarVisible);
			_initializeCalled = true;
			if (Constants.VersionAsInt >= 10)
			{
				if (this.GetService(typeof(SDTE)) is DTE2)
				{
					UnhandledExceptionManager.LogHandler("Run InitializeAddIn from LoadPackage: application != null");
					InitializeAddIn();
					_isAppShutdown = true;
				}
			}
			else
			{
				InitializeAddIn();
			}

			try
			{
				IVsTrackProjectDocuments2 shellTrackProjDocuments2 = (IVsTrackProjectDocuments2)this.GetService(typeof(SVsTrackProjectDocuments));
				TrackProjectDocumentsEventHandler.GetInstance().Connect(shellTrackProjDocuments2);
			}
			catch (Exception exc)
			{
				UnhandledExceptionManager.GenericExceptionHandler(exc);
			}

			try
			{
				IVsRunningDocumentTable shellRunningDocumentTable = (IVsRunningDocumentTable)this.GetService(typeof(SVsRunningDocumentTable));
				RunningDocumentTablesEventHandler.Instance.Initialize(shellRunningDocumentTable);
			}
			catch (Exception exc)
			{
				UnhandledExceptionManager.GenericExceptionHandler(exc);
			}

			try
			{
				if (Constants.VersionAsInt >= 11)
				{
					SystemThemeListener.GetInstance().Register();
				}
			}
			catch (Exception exc)
			{
				UnhandledExceptionManager.LogExceptionHandler(exc);
			}

			try
			{
				DebuggerModeListener.GetInstance().Register();
			}
			catch (Exception exc)
			{
				UnhandledExceptionManager.GenericExceptionHandler(exc);
			}

			try
			{
				IVsSolution solution = (IVsSolution)this.GetService(typeof(SVsSolution));
				SolutionEventListener.GetInstance().AdviseSolutionEvents(solution);
				if (solution != null)
				{
					if (!SolutionEventListener.GetInstance().GetIsLoading())
					{
						if (SolutionProperties.IsSolutionOpen(solution))
						{
							if (SolutionProperties.GetSolutionStatus(solution) > 0)
							{
								UnhandledExceptionManager.LogHandler("VsPackage->Initialize-> solution exists...");
								if (Constants.VersionAsInt >= 15)
								{
									int retVal = SolutionEventListener.GetInstance().OnAfterBackgroundSolutionLoadComplete();
								}
								else
								{
									int retVal = SolutionEventListener.GetInstance().OnAfterOpenSolution(null, 1);
								}
							}
						}
					}
				}
			}
			catch (Exception exc)
			{
				UnhandledExceptionManager.GenericExceptionHandler(exc);
			}

			try
			{
				TextViewEventSink.GetInstance().SubscribeToEvents();
			}
			catch (Exception exc)
			{
				UnhandledExceptionManager.GenericExceptionHandler(exc);
			}

			try
			{
				this._commandHandlerFactory = new MarkerTypeProvider();
				IServiceContainer serviceContainer = this;
				if (serviceContainer.GetService(typeof(MarkerTypeProvider)) == null)
				{
					serviceContainer.AddService(typeof(MarkerTypeProvider), this._commandHandlerFactory, true);
				}
			}
			catch (Exception exc)
			{
				UnhandledExceptionManager.GenericExceptionHandler(exc);
			}

			int dueTime = 900000; // 900000   = 15 minutes  (1000 * 60 * 15)
			int period = 86400000; // 86400000 = 1 day      (1000 * 60 * 60 * 24)
			TimerCallback timerCB = new TimerCallback(CheckSubscriptions);
			checkUpdateTimer = new System.Threading.Timer(timerCB, null, dueTime, period);
		}

		/// <summary>
		/// Unloads the package services.
		/// Should be called when the package is unloaded.
		/// </summary>
		public void UnloadPackage()
		{
			_isAppShutdown = false;
			_initializeCalled = false;

			if (checkUpdateTimer != null)
			{
				checkUpdateTimer.Dispose();
				checkUpdateTimer = null;
			}

			try
			{
				if (Constants.VersionAsInt >= 11)
				{
					SystemThemeListener.GetInstance().Unregister();
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}

			try
			{
				IServiceContainer serviceContainer = this;
				serviceContainer.RemoveService(typeof(MarkerTypeProvider), true);
				this._commandHandlerFactory = null;
			}
			catch (Exception exc)
			{
				UnhandledExceptionManager.GenericExceptionHandler(exc);
			}

			try
			{
				TextViewEventSink.GetInstance().UnsubscribeFromEvents();
			}
			catch (Exception exc)
			{
				UnhandledExceptionManager.GenericExceptionHandler(exc);
			}

			try
			{
				IVsTrackProjectDocuments2 shellTrackProjDocuments2 = (IVsTrackProjectDocuments2)this.GetService(typeof(SVsTrackProjectDocuments));
				TrackProjectDocumentsEventHandler.GetInstance().Disconnect(shellTrackProjDocuments2);
			}
			catch (Exception exc)
			{
				UnhandledExceptionManager.GenericExceptionHandler(exc);
			}

			try
			{
				IVsRunningDocumentTable shellRunningDocumentTable = (IVsRunningDocumentTable)this.GetService(typeof(SVsRunningDocumentTable));
				RunningDocumentTablesEventHandler.Instance.Uninitialize(shellRunningDocumentTable);
			}
			catch (Exception exc)
			{
				UnhandledExceptionManager.GenericExceptionHandler(exc);
			}

			//Visible=False
			ShowHideToolbar(false);

			try
			{
				DebuggerModeListener.GetInstance().Unregister();
			}
			catch (Exception exc)
			{
				UnhandledExceptionManager.GenericExceptionHandler(exc);
			}

			try
			{
				ServiceManager.Services.UnloadAllServices();
				new ServiceRegistrar(this).RegisterCoreServices();
			}
			catch (Exception exc)
			{
				UnhandledExceptionManager.LogExceptionHandler("VSPackage->UnloadPackage", exc);
			}
		}

		/// <summary>
		/// Resets the content of the package's tool windows.
		/// </summary>
		private void ClearToolWindows()
		{
			SpellingReportWindow spellingReportWindow = this.FindToolWindow(typeof(SpellingReportWindow), 0, false) as SpellingReportWindow;
			if (spellingReportWindow != null)
			{
				spellingReportWindow.ClearReport();
			}

			DocumentationMaintenancePane maintenancePane = this.FindToolWindow(typeof(DocumentationMaintenancePane), 0, false) as DocumentationMaintenancePane;
			if (maintenancePane != null)
			{
				maintenancePane.RaiseSolutionClosed();
			}

			CommentPreviewToolWindow commentPreviewWindow = this.FindToolWindow(typeof(CommentPreviewToolWindow), 0, false) as CommentPreviewToolWindow;
			if (commentPreviewWindow != null)
			{
				commentPreviewWindow.ClearPreview();
			}
		}

		public string GetVersion()
		{
			IVsShell shell = (IVsShell)this.GetService(typeof(SVsShell));
			object _fullVsVersion;
			if (shell != null)
			{
				int retValue;

				retValue = shell.GetProperty((int)__VSSPROPID.VSSPROPID_VirtualRegistryRoot, out _fullVsVersion);

				if (_fullVsVersion != null)
				{
					string sFullVSVersion = (string)_fullVsVersion;
					if (sFullVSVersion.Length > 3)
					{
						int lastIndexOfSlash = sFullVSVersion.LastIndexOf("\\");
						if (lastIndexOfSlash >= 0)
						{
							sFullVSVersion = sFullVSVersion.Substring(lastIndexOfSlash + 1);

							if (sFullVSVersion.ToLower(CultureInfo.CurrentCulture).EndsWith("exp"))
							{
								return sFullVSVersion.Substring(0, sFullVSVersion.Length - 3);
							}
							else
							{
								return sFullVSVersion;
							}
						}
					}
				}
			}

			return "9.0";
		}

		/// <summary>
		/// Unloads the add-in shortly after an initialization error has been reported.
		/// </summary>
		private void timerExceptionInvoke_Tick(object sender, EventArgs e)
		{
			try
			{
				timerExceptionInvoke.Enabled = false;
				timerExceptionInvoke.Stop();
				timerExceptionInvoke = null;

				IAmbienceAddInService service = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

				if (service != null)
				{
					new UnloadAddInCommand().HandleCommand(System.IntPtr.Zero, System.IntPtr.Zero);
				}
			}
			catch (Exception)
			{
			}
		}

		private void UnloadPackageWithException(Exception exception, bool canceled)
		{
			this._loaded = false;

			UnhandledExceptionManager.LogExceptionHandler("VSPackage->UnloadPackageWithException", exception);

			if (!canceled)
			{
				IAmbienceAddInService service = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
				if (service != null)
				{
					WinWrapper mainWindow = new WinWrapper();
					mainWindow.applicationObject = service.ApplicationObject;
					if (mainWindow.applicationObject != null)
					{
						if (mainWindow.applicationObject.MainWindow != null)
						{
							if (mainWindow.applicationObject.MainWindow.Visible)
							{
								IntPtr windowHandle = WindowWrapper.GetHWnd(mainWindow.applicationObject.MainWindow);
								if (global::DocumentationMaintenance.NativeMethods.IsWindow(ref windowHandle) != 0)
								{
									bool handled = false;
									if (exception is UnauthorizedAccessException)
									{
										handled = true;
										((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowErrorMessage(
											string.Format(CultureInfo.InvariantCulture, ConfigErrorTemplate, exception.Message));
									}
									if (!handled)
									{
										((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowErrorMessage(LicProblemMessage);
									}
								}
							}
						}
					}
				}
			}
			else
			{
				if (exception is UnauthorizedAccessException)
				{
					LoggingService.Error(string.Format(CultureInfo.InvariantCulture, ConfigErrorTemplate, exception.Message));
				}
				else
				{
					LoggingService.Error(LicProblemMessage2);
				}
			}

			timerExceptionInvoke = new System.Windows.Forms.Timer();
			timerExceptionInvoke.Interval = 1000;
			timerExceptionInvoke.Tick += new EventHandler(timerExceptionInvoke_Tick);
			timerExceptionInvoke.Enabled = true;
		}

		private void CheckSubscriptions(object state)
		{
			IPropertyService propertyService = null;
			int frequency;
			IHandledExceptionService handledExceptionService = null;
			string lastUpdateDateString;
			System.DateTime lastUpdateDate;
			long ticksDiff;
			System.TimeSpan diffTimeSpan = new System.TimeSpan();

			try
			{
				IAmbienceAddInService ambienceService = null;
				propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

				if (!propertyService.GetProperty("CheckNewVersion", true))
				{
					return;
				}

				frequency = GetNumberOfHoursForUpdate();
				if (frequency < 0)
				{
					return;
				}

				UnhandledExceptionManager.LogHandler("CheckSubscriptions method start");

				handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				lastUpdateDateString = propertyService.GetProperty("LastUpdateDate", string.Empty);
				if (lastUpdateDateString != null)
				{
					if (lastUpdateDateString.Length > 0)
					{
						try
						{
							lastUpdateDate = System.DateTime.MinValue;
							try
							{
								lastUpdateDate = System.DateTime.ParseExact(lastUpdateDateString, "g", CultureInfo.InvariantCulture);
							}
							catch (Exception ex)
							{
								UnhandledExceptionManager.LogExceptionHandler("VSPackage->CheckSubscriptions, lastUpdateDateString = " + lastUpdateDateString + ": ", ex);
								lastUpdateDate = DateTime.Parse(lastUpdateDateString, CultureInfo.InvariantCulture);
							}

							System.DateTime nowDate = System.DateTime.UtcNow;

							ticksDiff = nowDate.Ticks - lastUpdateDate.Ticks;
							diffTimeSpan = new System.TimeSpan(ticksDiff);
							int hoursGone = ((diffTimeSpan.Days * 24) + diffTimeSpan.Hours);
							if (hoursGone <= frequency)
							{
								handledExceptionService.LogHandler("Finish CheckSubscriptions without updating, last update was " + hoursGone.ToString() + " hours ago.");
								return;
							}
						}
						catch (Exception ex)
						{
							UnhandledExceptionManager.LogExceptionHandler("VSPackage->CheckSubscriptions", ex);

							handledExceptionService.LogHandler("Finish CheckSubscriptions without updating, because of error during get last update date, lastUpdateDateString = " + lastUpdateDateString);
							return;
						}
					}
				}

				try
				{
					LookupTables.IsReady();
				}
				catch (System.IO.FileNotFoundException)
				{
					handledExceptionService.LogHandler("Unexpected finish of automatic update, because file is not found.");
					return;
				}
				catch (Exception ex)
				{
					handledExceptionService.LogHandler("Unexpected finish of automatic update, because of unknown exception.");
					UnhandledExceptionManager.LogExceptionHandler("VSPackage->CheckSubscriptions", ex);
					return;
				}

				if (DebuggerModeListener.GetInstance().IsDebugging())
				{
					handledExceptionService.LogHandler("Unexpected finish of automatic update, because in debug mode.");
					return;
				}

				ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
				if (ambienceService != null)
				{
					CheckLatestVersionCommand command = new CheckLatestVersionCommand();

					UnhandledExceptionManager.LogHandler("CheckSubscriptions run UpdateRulesCommand...");
					UserInterfaceInvokerService userInterfaceInvokerService = (UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService));
					if (userInterfaceInvokerService != null)
					{
						userInterfaceInvokerService.InvokeOnUserInterface(delegate()
						{
							try
							{
								command.CheckForUpdates(ambienceService.ApplicationObject, true);
							}
							catch (Exception ex)
							{
								UnhandledExceptionManager.LogExceptionHandler("VSPackage->CheckSubscriptions, Execute", ex);
							}
						});
					}
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}

			UnhandledExceptionManager.LogHandler("CheckSubscriptions method finished");
		}

		private int GetNumberOfHoursForUpdate()
		{
			string checkUpdateFrequency = string.Empty;

			checkUpdateFrequency = ((IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService))).GetProperty("CheckUpdateFrequency", "Every Week");

			if (String.Compare(checkUpdateFrequency, "Every Hour", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return 1;
			}
			else if (String.Compare(checkUpdateFrequency, "Every Day", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return 24;
			}
			else if (String.Compare(checkUpdateFrequency, "Every Week", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return 168;
			}
			else if (String.Compare(checkUpdateFrequency, "Every Month", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return 720;
			}

			return -1;
		}

		private bool IsToolbarVisible
		{
			get
			{
				IAmbienceAddInService service = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
				if (service != null)
				{
					try
					{
						EnvDTE._DTE applicationObject = service.ApplicationObject;
						if (applicationObject != null)
						{
							object commandBarsProperty = ReflectionUtility.GetProperty("CommandBars", applicationObject);
							if (commandBarsProperty != null)
							{
								object commandBar = ReflectionUtility.GetProperty("Item", commandBarsProperty, new object[] { "GhostDoc Pro" });
								if (commandBar != null)
								{
									object value = ReflectionUtility.GetProperty("Visible", commandBar);
									if (value != null)
									{
										return (bool)value;
									}
								}
								else
								{
									UnhandledExceptionManager.LogHandler("GDP commandBar is null");
								}
							}
							else
							{
								UnhandledExceptionManager.LogHandler("CommandBars is null");
							}
						}
					}
					catch (Exception ex)
					{
						UnhandledExceptionManager.LogExceptionHandler("VSPackage->IsToolbarVisible", ex);
					}
				}
				return true;
			}
		}

		private void ShowHideToolbar(bool isVisible)
		{
			IAmbienceAddInService service = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
			if (service != null)
			{
				try
				{
					EnvDTE._DTE applicationObject = service.ApplicationObject;
					if (applicationObject != null)
					{
						object commandBarsProperty = ReflectionUtility.GetProperty("CommandBars", applicationObject);
						if (commandBarsProperty != null)
						{
							object commandBar = ReflectionUtility.GetProperty("Item", commandBarsProperty, new object[] { "GhostDoc Pro" });
							if (commandBar != null)
							{
								object value = ReflectionUtility.GetProperty("Visible", commandBar);
								if (value != null)
								{
									if ((bool)value != isVisible)
									{
										ReflectionUtility.SetProperty("Visible", commandBar, new object[] { isVisible });
									}
								}
							}
							else
							{
								UnhandledExceptionManager.LogHandler("GDP commandBar is null");
							}
						}
						else
						{
							UnhandledExceptionManager.LogHandler("CommandBars is null");
						}
					}
				}
				catch (Exception ex)
				{
					UnhandledExceptionManager.LogExceptionHandler("VSPackage->ShowHideToolbar", ex);
				}
			}
		}

		object ICustomServiceProvider.GetService(System.Type serviceType)
		{
			return this.GetService(serviceType);
		}
		#endregion


		#region Class Members
		/// <summary>
		/// Gets the ResourceManager used by this class.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if ((VsPackage.resourceMan == null))
				{
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(typeof(VsPackage).FullName, typeof(VsPackage).Assembly);
					VsPackage.resourceMan = temp;
				}
				return VsPackage.resourceMan;
			}
		}

		/// <summary>
		/// Overrides the current thread's CurrentUICulture property for all
		/// resource lookups using this strongly typed resource class.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture
		{
			get
			{
				return VsPackage.resourceCulture;
			}
			set
			{
				VsPackage.resourceCulture = value;
			}
		}

		/// <summary>
		/// Looks up the localized string with the key 100.
		/// </summary>
		internal static string Resource100
		{
			get
			{
				return ResourceManager.GetString("100", resourceCulture);
			}
		}

		/// <summary>
		/// Looks up the localized string with the key 101.
		/// </summary>
		internal static string Resource101
		{
			get
			{
				return ResourceManager.GetString("101", resourceCulture);
			}
		}

		/// <summary>
		/// Looks up the localized string with the key 102.
		/// </summary>
		internal static string Resource102
		{
			get
			{
				return ResourceManager.GetString("102", resourceCulture);
			}
		}

		/// <summary>
		/// Looks up the localized string with the key 103.
		/// </summary>
		internal static string Resource103
		{
			get
			{
				return ResourceManager.GetString("103", resourceCulture);
			}
		}

		/// <summary>
		/// Looks up the localized string with the key 104.
		/// </summary>
		internal static string Resource104
		{
			get
			{
				return ResourceManager.GetString("104", resourceCulture);
			}
		}

		/// <summary>
		/// Looks up the localized string with the key 105.
		/// </summary>
		internal static string Resource105
		{
			get
			{
				return ResourceManager.GetString("105", resourceCulture);
			}
		}

		/// <summary>
		/// Looks up the localized string with the key 106.
		/// </summary>
		internal static string Resource106
		{
			get
			{
				return ResourceManager.GetString("106", resourceCulture);
			}
		}

		/// <summary>
		/// Looks up the localized string with the key 150.
		/// </summary>
		internal static string Resource150
		{
			get
			{
				return ResourceManager.GetString("150", resourceCulture);
			}
		}

		/// <summary>
		/// Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static System.Drawing.Bitmap BitmapResource300
		{
			get
			{
				object obj = ResourceManager.GetObject("300", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		/// <summary>
		/// Looks up a localized resource of type System.Drawing.Icon.
		/// </summary>
		internal static System.Drawing.Icon IconResource400
		{
			get
			{
				object obj = ResourceManager.GetObject("400", resourceCulture);
				return ((System.Drawing.Icon)(obj));
			}
		}

		/// <summary>
		/// Looks up a localized resource of type System.Drawing.Bitmap.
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
		/// Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static System.Drawing.Bitmap ToolUserDictionary
		{
			get
			{
				object obj = ResourceManager.GetObject("ToolUserDictionary", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		#endregion
	}
}

/*
 * Checks for rule updates by launching a separate update-check executable from the install folder,
 * passing version and licence arguments. Execute first obtains a serial number, showing the
 * licence dialog and stopping if a FileNotFoundException is raised. In a VSIX install run by a
 * non-admin user it then makes sure a usable shared folder is configured, prompting for one if
 * needed. ProcessMessage runs it with showPopup false; with showPopup true a different form is
 * shown, /s replaces /ur, and the time of the check is stored.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Core.ExceptionHandling;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeItRight.RulesEngine.Services;
using OLE = Microsoft.VisualStudio.OLE.Interop;
using Constants = TalreLio.Core.Constants;

namespace Analysis {
	internal sealed class UpdateRulesCommand : GridRuleHandlerBase {
		private const string NoUpdatesMessage = "There are no updates available.";
		public UpdateRulesCommand() {
			windowHandleValue = 8759u;
		}
		public override OLE.OLECMDF CommandStatus() {
			return OLE.OLECMDF.OLECMDF_ENABLED|OLE.OLECMDF.OLECMDF_SUPPORTED;
		}
		public override void ProcessMessage(IntPtr vaIn, IntPtr vaOut) {
			Execute(false);
		}
		internal void Execute(bool showPopup) {
			Application.DoEvents();
			IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
			exceptionService.LogHandler("Start UpdateRulesCommand...");
			string serialNumber = string.Empty;
			try {
				// CheckReady runs before ReadIsEnabled, and a FileNotFoundException from either
				// call is treated as an invalid licence.
				OptionStore.CheckReady();
				// When the option store is enabled, the serial comes from the licensed data;
				// otherwise the per-user registry value is read first, and the global one only if
				// the first is null or whitespace.
				if (OptionStore.ReadIsEnabled()) {
					serialNumber = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.LicensedSerialNumber);
				} else {
					serialNumber = RegistryAccess.GetStringRegistryValue(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.SerialNumberKey), string.Empty);
					if (serialNumber == null || serialNumber.Trim().Length == 0) {
						serialNumber = RegistryAccess.GetGlobalStringRegistryValue(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.SerialNumberKey), string.Empty);
					}
				}
			} catch (FileNotFoundException) {
				using (LicenseDialog licenseDialog = new LicenseDialog()) {
					licenseDialog.ShowDialog(ApplicationWrapper());
				}
				exceptionService.LogHandler("Finish UpdateRulesCommand without updating, because the license is not valid.");
				return;
			} catch (System.InsufficientMemoryException) {
				throw;
			} catch (System.OutOfMemoryException) {
				throw;
			} catch (Exception ex) {
				exceptionService.LogHandler("Finish UpdateRulesCommand without updating, because the error during ShowHelp.");
				exceptionService.HandledExceptionHandler(ex);
				return;
			}
			// Only VSIX installs run by a non-admin user need a shared folder. A folder counts
			// only when it is set and exists, and it is checked per-user first, then globally.
			if (Constants.IsVSIX) {
				if (!Constants.Property.IsAdmin()) {
					string sharedFolder = RegistryAccess.GetStringRegistryValue(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.SharedFolderKey), string.Empty);
					if (string.IsNullOrEmpty(sharedFolder) || !Directory.Exists(sharedFolder)) {
						sharedFolder = RegistryAccess.GetGlobalStringRegistryValue(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.SharedFolderKey), string.Empty);
						if (string.IsNullOrEmpty(sharedFolder) || !Directory.Exists(sharedFolder)) {
							// On the interactive path the user must choose a folder; cancelling
							// ends the command before anything is launched.
							if (!showPopup) {
								using (SharedFolderForm sharedFolderForm = new SharedFolderForm()) {
									if (sharedFolderForm.ShowDialog(ApplicationWrapper()) == DialogResult.OK) {
										RegistryAccess.SetStringRegistryValue(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.SharedFolderKey), sharedFolderForm.SharedFolder);
									} else {
										return;
									}
								}
							} else {
								// With showPopup, the scheduled-task form is shown unless the
								// NeverCheckForUpdatesSharedFolderScheduledTask property is set,
								// and errors here are logged without stopping the update check.
								try {
									Application.DoEvents();
									IPropertyService propertyService = (TalreLio.CodeObjectModel.Reflection.IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
									bool neverCheckForUpdates = propertyService.GetProperty("NeverCheckForUpdatesSharedFolderScheduledTask", false);
									if (!neverCheckForUpdates) {
										using (SharedFolderScheduledTaskForm sharedFolderScheduledTaskForm = new SharedFolderScheduledTaskForm()) {
											if (sharedFolderScheduledTaskForm.ShowDialog(ApplicationWrapper()) == DialogResult.OK) {
												RegistryAccess.SetStringRegistryValue(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.SharedFolderKey), sharedFolderScheduledTaskForm.SharedFolder);
											} else {
												return;
											}
										}
									}
								} catch (Exception ex) {
									UnhandledExceptionManager.LogExceptionHandler("UpdateRulesCommand.Run: ", ex);
								}
							}
						}
					}
				}
			}
			try {
				TalreLio.References.RemoteLoader remoteLoader = new TalreLio.References.RemoteLoader();
				string checkingNewVersion = remoteLoader.GetAssemblyVersion(Path.Combine(FileUtilityService.InstalledAppPath, @"TalreLio.CodeItRight.dll"), UnhandledExceptionManager.LogFileName);
				string checkingNewSdkVersion = remoteLoader.GetAssemblyVersion(Path.Combine(FileUtilityService.InstalledAppPath, @"TalreLio.CodeItRight.Sdk.dll"), UnhandledExceptionManager.LogFileName);
				string testFilesLocation = VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.UpdateLocation);
				string version = Constants.Version;

				ProcessStartInfo processStartInfo = new ProcessStartInfo();
				processStartInfo.UseShellExecute = true;
				processStartInfo.WorkingDirectory = FileUtilityService.InstalledAppPath;
				processStartInfo.FileName = @"TalreLio.CodeItRight.UpdateCheck.exe";
				// The arguments are a mode switch followed by pipe-separated fields: the main
				// assembly version, the SDK assembly version, the update location, the trimmed
				// serial, and a value derived from the location and serial. The product version is
				// appended after a space and a slash. The log line below omits the location and
				// serial.
				processStartInfo.Arguments = string.Concat(showPopup ? "/s " : "/ur ", checkingNewVersion, "|", checkingNewSdkVersion, "|", testFilesLocation, "|", serialNumber.Trim(), "|", NativeMethods.GetNativeLastMessage(string.Concat(testFilesLocation, "|", serialNumber.Trim())));
				processStartInfo.Arguments = string.Concat(processStartInfo.Arguments, " /", version);
				processStartInfo.WindowStyle = ProcessWindowStyle.Normal;


				UnhandledExceptionManager.LogHandler(string.Concat("Run UpdateRules command with params: ", checkingNewVersion, "|", checkingNewSdkVersion, " /", version));
				Process process = new Process();
				process.StartInfo = processStartInfo;

				// For non-admin users the profile service is cleared when the updater exits;
				// EnableRaisingEvents must be set before Start, or Exited never fires.
				bool isAdmin = Constants.Property.IsAdmin();
				if (!isAdmin) {
					process.EnableRaisingEvents = true;
					process.Exited += delegate {
						IProfileService profileService = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
						if (profileService != null) {
							profileService.Clear();
						}
					};
				}
				process.Start();
			} catch (Win32Exception) {
				exceptionService.LogHandler("Finish UpdateRulesCommand without updating, because is was cancelled.");
			} catch (Exception ex) {
				exceptionService.LogExceptionHandler(ex);
				exceptionService.LogHandler("Finish UpdateRulesCommand without updating, because the error during get information from WS.");
				return;
			}
			// Only the showPopup path records when the check ran, as the current local time in the
			// short general format.
			if (showPopup) {
				RegistryAccess.SetStringRegistryValue("LastUpdateDate", DateTime.Now.ToString("g"));
			}
			exceptionService.LogHandler("Finish running UpdateRulesCommand successfully.");
		}
	}
}

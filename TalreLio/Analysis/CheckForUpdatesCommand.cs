/*
 * Starts an external update-check program from the install folder and passes it the installed
 * assembly versions, a checksum, the shared folder and the Visual Studio version on its command
 * line. CheckForUpdates first reads the shared folder from the registry. If that step throws
 * FileNotFoundException, it shows the licence dialog and stops. In interactive VSIX mode, a
 * non-admin user is asked for a folder when no registered folder exists on disk. Once the program
 * exits, the profile and rule services are cleared. ProcessMessage runs the interactive variant
 * from the menu.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.References;
using Constants = TalreLio.Core.Constants;
using RemoteLoader = TalreLio.References.RemoteLoader;

namespace Analysis
{
	internal sealed class CheckForUpdatesCommand : GridRuleHandlerBase
	{
		private const string lang_NoUpdates = "There are no updates available.";
        
		public CheckForUpdatesCommand()
		{
			// Each command class sets its own fixed value here.
			windowHandleValue = 8741;
		}

		/// <summary>
		/// Always enabled and supported, because checking for updates does not depend on the grid
		/// selection.
		/// </summary>
		public override OLECMDF CommandStatus()
		{
			{ return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED; }
		}

		public override void ProcessMessage(IntPtr pvaIn, IntPtr pvaOut)
		{
			this.CheckForUpdates(false);
		}

        /// <summary>
        /// silent selects the /s switch instead of /uc and skips the shared-folder prompt. The
        /// argument always carries the folder read in the first try block, not a folder stored
        /// later by the prompt.
        /// </summary>
        internal void CheckForUpdates(bool silent)
        {
            // Processes pending window messages before the work below blocks the UI thread until
            // the child process exits.
            Application.DoEvents();
            var handledExceptionService = ServiceManager.Services.GetService<IHandledExceptionService>();
            handledExceptionService.LogHandler("Start CheckLatestVersionCommand...");
            string sharedFolder = string.Empty;
            try
            {
                // Any exception in this block ends the command. FileNotFoundException shows the
                // licence dialog, memory exceptions propagate, and every other exception is logged
                // and handled.
                ConfigurationCache.CanConnect();

                // An expired trial always uses the built-in shared folder, licence data this build
                // does not hold (empty); otherwise the user registry value wins and the global one
                // is read only when the user value is null or whitespace.
                if (ConfigurationCache.IsTrialExpired())
                    sharedFolder = string.Empty;
                else
                {
                    sharedFolder = RegistryAccess.GetStringRegistryValue(Constants.Property.SharedFolder, string.Empty);
                    if (sharedFolder == null || sharedFolder.Trim().Length == 0)
                        sharedFolder =
                            RegistryAccess.GetGlobalStringRegistryValue(
                                Constants.Property.SharedFolder, string.Empty);
                }
            }
            catch (System.IO.FileNotFoundException)
            {
                // The dialog result is not used: the command returns after the dialog closes,
                // whatever the user chose.
                using (LicenseDialog form = new LicenseDialog())
                {
                    DialogResult result =
                        form.ShowDialog(ApplicationWrapper());
                }
                handledExceptionService.LogHandler("Finish CheckLatestVersionCommand without updating, because the license is not valid." );
                return;
            }
            catch (System.InsufficientMemoryException)
            {
                // Memory exceptions are rethrown here so the general handler below cannot swallow
                // them.
                throw;
            }
            catch (System.OutOfMemoryException)
            {
                throw;
            }
            catch (Exception ex)
            {
                handledExceptionService.LogHandler("Finish CheckLatestVersionCommand without updating, because the error during ShowHelp.");
                handledExceptionService.HandledExceptionHandler(ex);
                return;
            }

            // The prompt runs only for interactive, VSIX-installed, non-admin use. Unlike the
            // first lookup, a registry value counts here only if its directory exists on disk.
            if (!silent)
            {
                if (Constants.IsVSIX)
                {
                    if (!Constants.Property.IsAdmin())
                    {
                        string vsixSharedFolder =
                            RegistryAccess.GetStringRegistryValue(Constants.Property.SharedFolder,
                                                                  string.Empty);
                        if (string.IsNullOrEmpty(vsixSharedFolder) || !System.IO.Directory.Exists(vsixSharedFolder))
                        {
                            vsixSharedFolder =
                                RegistryAccess.GetGlobalStringRegistryValue(
                                    Constants.Property.SharedFolder, string.Empty);
                            // If neither the user nor the global value names an existing folder,
                            // the user is asked. OK stores the choice in the user registry value.
                            // Any other result ends the command without running the update check.
                            if (string.IsNullOrEmpty(vsixSharedFolder) || !System.IO.Directory.Exists(vsixSharedFolder))
                                using (var form = new SharedFolderForm())
                                {
                                    if (
                                        form.ShowDialog(
                                            ApplicationWrapper()) ==
                                        System.Windows.Forms.DialogResult.OK)
                                        RegistryAccess.SetStringRegistryValue(Constants.Property.SharedFolder,
                                                                              form.SharedFolder);
                                    else
                                        return;
                                }
                        }
                    }
                }
            }

            try
            {
                RemoteLoader rl = new RemoteLoader();
                // RemoteLoader reads the versions from the installed assembly files. An empty main
                // version is only logged and is still passed on.
                var cirVersion = rl.GetAssemblyVersion(System.IO.Path.Combine(FileUtilityService.InstalledAppPath, "TalreLio.CodeItRight.dll"), UnhandledExceptionManager.LogFileName);
                if ((cirVersion == null) || (cirVersion.Length == 0))
                     handledExceptionService.LogHandler("CheckLatestVersionCommand: cirVersion is empty!");
                var cirSdkVersion = rl.GetAssemblyVersion(System.IO.Path.Combine(FileUtilityService.InstalledAppPath, "TalreLio.CodeItRight.Sdk.dll"), UnhandledExceptionManager.LogFileName);
                
                // The licence checksum is licence data, which this build does not hold: it stays
                // empty, like the other licence values.
                string checksum = string.Empty;
                string vsVersion = Constants.Version;

                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.UseShellExecute = true;
                startInfo.WorkingDirectory = FileUtilityService.InstalledAppPath;
                startInfo.FileName = "TalreLio.CodeItRight.UpdateCheck.exe";
                // With silent false, versions 1.0 and 2.0, an empty checksum and folder "
                // \\srv\share ", this gives "/uc 1.0|2.0||\\srv\share|" followed by the native
                // value. The " /" switch and the Visual Studio version are then appended.
                startInfo.Arguments = (silent ? "/s " : "/uc ") + cirVersion + "|" + cirSdkVersion + "|" + checksum + "|"
                                      + sharedFolder.Trim() + "|" + NativeMethods.GetNativeLastMessage(checksum + "|" + sharedFolder.Trim());
                startInfo.Arguments += " /" + vsVersion;
                startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;

                System.Diagnostics.Process process0 = new System.Diagnostics.Process();
                process0.StartInfo = startInfo;
                bool started = process0.Start();
                // Blocks until the update program exits, so the services below are cleared only
                // after it has finished.
                process0.WaitForExit();
                
                // Both services are optional; each is cleared only when it is registered.
                var profileService = ServiceManager.Services.GetService<IProfileService>();
                if (profileService != null)
                    profileService.Clear();

                var ruleService = ServiceManager.Services.GetService<IRuleService>();
                if (ruleService != null)
                    ruleService.Clear();
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // Process.Start raises Win32Exception when the program cannot be launched. This
                // case is logged as a cancellation and does not return, so the final log line
                // below is still written.
                handledExceptionService.LogHandler("Finish CheckLatestVersionCommand without updating, because is was cancelled.");
            }
            catch (Exception ex)
            {
                // Any other failure is logged and returns before the success message.
                handledExceptionService.LogExceptionHandler(ex);
                handledExceptionService.LogHandler("Finish CheckLatestVersionCommand without updating, because the error during get information from WS.");
                return;
            }
            handledExceptionService.LogHandler("Finish CheckLatestVersionCommand successfully.");
		}
	}
}

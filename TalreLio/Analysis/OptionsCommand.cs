/*
 * Options command that is greyed out while a correction run or an analysis is in progress, and
 * otherwise opens the modal options dialog on the profiles page. Before showing the dialog it
 * probes the host licensing for the admin flag and serial validity, and fetches the profile names.
 * When the dialog is accepted, the solution view's button states are reloaded and document review
 * is restarted.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Core.ExceptionHandling;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Gui.Dialogs;
using TalreLio.CodeItRight.RulesEngine.Services;
using OLE = Microsoft.VisualStudio.OLE.Interop;

namespace Analysis {
	internal sealed class OptionsCommand : GridRuleHandlerBase {
		public OptionsCommand() {
			windowHandleValue = 8757u;
		}
		public override OLE.OLECMDF CommandStatus() {
			CommandRegistryService commandRegistryService = (CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService));
			// Looks up the correct-all command by this id in the command registry; if it is not
			// registered or is of another type, the as-cast yields null and the correction check
			// is skipped.
			uint commandId = 8738u;
			CorrectAllCommand correctAllCommand = commandRegistryService.FindCommand(commandId) as CorrectAllCommand;
			if (correctAllCommand != null) {
				if (correctAllCommand.IsCorrecting()) {
					// Returning SUPPORTED without ENABLED keeps the command visible but disabled.
					return OLE.OLECMDF.OLECMDF_SUPPORTED;
				}
			}
			AnalyzeService analyzeService = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
			if (analyzeService != null) {
				if (analyzeService.IsAnalyzing) {
					return OLE.OLECMDF.OLECMDF_SUPPORTED;
				}
			}
			return OLE.OLECMDF.OLECMDF_ENABLED|OLE.OLECMDF.OLECMDF_SUPPORTED;
		}
		public override void ProcessMessage(IntPtr vaIn, IntPtr vaOut) {
			try {
				Icon icon = IconResources.App;
				// If HasAccess throws, isAdmin is never assigned and stays false, and any
				// exception type marks the serial number as invalid.
				bool isAdmin = false;
				bool serialNumberValid = true;
				try {
					HostBridge.HasAccess();
					// The admin flag is the inverse of the trace state reported by the host
					// bridge.
					isAdmin = !HostBridge.IsTraceOn();
				} catch (FileNotFoundException) {
					serialNumberValid = false;
				} catch (Exception) {
					serialNumberValid = false;
				}
				IProfileService profileService = (TalreLio.CodeItRight.RulesEngine.Services.IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
				if (profileService == null) {
					UnhandledExceptionManager.LogHandler("OptionsCommand->Run: profileService == null");
				}
				string[] profileNames = profileService.GetProfileNames();
				if (profileNames == null) {
					UnhandledExceptionManager.LogHandler("OptionsCommand->Run: profileNames == null");
				}
				using (OptionsDialog optionsDialog = new OptionsDialog(icon, OptionType.Profiles, isAdmin, serialNumberValid, profileNames)) {
					WinWrapper winWrapper = new WinWrapper();
					IAmbienceAddInService ambienceAddInService = (TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
					if (ambienceAddInService == null) {
						UnhandledExceptionManager.LogHandler("OptionsCommand->Run: ambienceAddInService == null");
					}
					// The host application object is wrapped so that it can serve as the owner of
					// the modal dialog.
					winWrapper.applicationObject = ambienceAddInService.ApplicationObject;
					if (optionsDialog.ShowDialog(winWrapper) == DialogResult.OK) {
						// Only an OK result reaches here; Cancel leaves the button states and the
						// review untouched.
						ViolationViewGridService violationViewGridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
						if (violationViewGridService != null) {
							if (violationViewGridService.SolutionView() != null) {
								violationViewGridService.SolutionView().LoadButtonStates();
							}
						}
						RunningDocumentMonitor.GetInstance().StartReview(true);
					}
				}
			} catch (System.InsufficientMemoryException) {
				throw;
			} catch (System.OutOfMemoryException) {
				throw;
			} catch (Exception ex) {
				// Out-of-memory exceptions are rethrown above; every other failure goes to
				// HandledExceptionHandler, unlike the logging-only handler used by the support and
				// help commands.
				IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				exceptionService.HandledExceptionHandler(ex);
			}
		}
	}
}

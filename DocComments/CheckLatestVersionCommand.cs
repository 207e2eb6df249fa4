/*
 * Checks for a newer version through ProductUpdate, either on demand from the menu or as an
 * automatic check requested by the caller. It builds a pipe-separated product string from the
 * assembly version, the registry user name and the encoded license key. A named system mutex lets
 * only one update run at a time. Afterwards it saves the user's "check for new versions" choice
 * and, for automatic checks, the time of the check.
 */
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;
using TalreLio.Update;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.VisualStudio.OLE.Interop;
using EnvDTE80;
using EnvDTE;
using Constants = TalreLio.Core.Constants;

namespace DocComments {

	internal class CheckLatestVersionCommand : CommandHandler {
		public CheckLatestVersionCommand() {
			CommandId = 8211u;
		}

		public override OLECMDF CommandFlags() {
			return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
		}

		/// <summary>
		/// Invoked from the menu, so the check is treated as manual and LastUpdateDate is left
		/// unchanged.
		/// </summary>
		public override void Execute(nint variantIn, nint variantOut) {
			CheckLatestVersion(GetDte(), false);
		}

		public void CheckLatestVersion(_DTE dte, bool automaticCheck) {
			Application.DoEvents();

			IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
			IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

			exceptionService.LogHandler("Start CheckLatestVersionCommand...");

			string licenseKey = RegistryValueNames.GetValue(RegistryValueNames.ValueNameKeys.LicenseKey);

			try {
				string version = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
				string userName = RegistryValueNames.GetValue(RegistryValueNames.ValueNameKeys.UserName);
				// The layout is version|user|encoded key|hash, where the hash is computed over
				// "user|encoded key".
				string productInfo = string.Concat(version, "|", userName, "|", InstanceHolder0093.Encode(licenseKey), "|", PopupPlacement.ComputeHash(string.Concat(userName, "|", InstanceHolder0093.Encode(licenseKey))));
				Icon icon = VsPackage.AboutBoxIcon;
				Mutex mutex = null;

				try {
					// The mutex is never acquired; only whether the name already existed matters,
					// so a concurrent caller sees createdNew false and stops.
					mutex = new Mutex(false, "210965DC-D421-4b5d-9AE7-092FEA1BB024_" + Constants.ApplicationShortName, out bool createdNew);

					if (!createdNew) {
						NotificationService notificationService = (NotificationService)ServiceManager.Services.GetService(typeof(NotificationService));

						notificationService.ShowErrorMessage(string.Concat("Another instance of application that update ", Constants.ApplicationShortName, " version is running."));
						return;
					}

					// The stored setting is positive ("check"), while Run takes and may change the
					// negative flag by ref, so it is inverted back before saving.
					bool doNotCheck = !propertyService.GetProperty("CheckNewVersion", true);

					ProductUpdate.Run(productInfo, GetOwnerWindow(), icon, automaticCheck, ref doNotCheck);

					propertyService.SetProperty("CheckNewVersion", (!doNotCheck).ToString());
				} finally {
					if (mutex != null) {
						mutex.Close();
					}
				}
			} catch (Win32Exception) {
				// Execution continues after this handler, so a cancelled automatic check still
				// records LastUpdateDate.
				exceptionService.LogHandler("Finish CheckLatestVersionCommand without updating, because is was cancelled.");
			} catch (Exception exception) {
				// Other failures return early, leaving LastUpdateDate unchanged.
				exceptionService.LogExceptionHandler(exception);
				exceptionService.LogHandler("Finish CheckLatestVersionCommand without updating, because the error during get information from WS.");

				return;
			}

			if (automaticCheck) {
				propertyService.SetProperty("LastUpdateDate", DateTime.Now.ToString("g"));
			}

			exceptionService.LogHandler("Finish CheckLatestVersionCommand successfully.");
		}
	}
}

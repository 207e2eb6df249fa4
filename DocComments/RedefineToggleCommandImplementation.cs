/*
 * Opens the configuration dialog and uses a named system mutex to allow only one open dialog
 * across processes. Execute tries to create the mutex. If it already exists, Execute shows a
 * warning and returns. Otherwise it shows the dialog, reloads the configuration, and releases the
 * mutex in a finally block.
 */
using EnvDTE;

using TalreLio.GhostDoc;
using TalreLio.LorvoLor;
using TalreLio.GhostDoc.Gui;
using System;


namespace DocComments {
	internal class
		ConfigurationCommand
		:
			CommandHandler {
		/// <summary>
		/// Both fields are instance state reused on each call. The mutex is held only during one
		/// Execute and is reset to null afterwards.
		/// </summary>
		private System.Threading.Mutex configurationMutex;
		private bool mutexCreated;
		#region Constructors
		public ConfigurationCommand () => commandId = 0x2008;

		#endregion
		[System.Runtime.CompilerServices.SpecialName]
		public override Microsoft.VisualStudio.OLE.Interop.OLECMDF CommandFlags() =>
			Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED |
			Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_ENABLED;

		public override void Execute (System.IntPtr inArgs, System.IntPtr outArgs) {
			// The name is the type's full name, so every process running this class shares one
			// mutex. Ownership is granted only when mutexCreated comes back true.
			configurationMutex = new System.Threading.Mutex(true, this.GetType().FullName, out mutexCreated);
			if (!mutexCreated) {
				configurationMutex.Close();
				configurationMutex = null;
				NotificationService notificationService = (NotificationService)TalreLio.Core.Services.ServiceManager
					.Services.GetService (typeof (NotificationService));
				notificationService.ShowWarningMessage (
						string.Concat("The configuration dialog is already open for", Environment.NewLine, "a different instance of Visual Studio"));
				return;
			}
			try {
				TalreLio.CodeObjectModel.Reflection.IPackageService packageService =
					(TalreLio.CodeObjectModel.Reflection.IPackageService)TalreLio.Core.Services.ServiceManager.Services
						.GetService (typeof (TalreLio.CodeObjectModel.Reflection.IPackageService));
				// LoadConfiguration runs after ShowConfigurationDialog returns. If the package
				// service or its provider is null, neither call runs and the finally block still
				// cleans up.
				if (packageService != null)
					if (packageService.ServiceProvider != null) {
						((TalreLio.GhostDoc.VsPackage)packageService.ServiceProvider).ShowConfigurationDialog (true);
						((TalreLio.GhostDoc.VsPackage)packageService.ServiceProvider).LoadConfiguration ();
					}
			} finally {
				// Only the creator calls ReleaseMutex, because a thread that never gained
				// ownership cannot release it.
				if (mutexCreated) {
					configurationMutex.ReleaseMutex();
					mutexCreated = false;
				}
				configurationMutex.Close();
				configurationMutex = null;
			}
		}
	}
}

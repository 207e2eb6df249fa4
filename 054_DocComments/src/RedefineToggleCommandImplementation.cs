using EnvDTE;

using TalreLio.GhostDoc;
using TalreLio.LorvoLor;
using TalreLio.GhostDoc.Gui;


namespace DocComments {
	/// <summary>
	/// Opens the settings dialog, guarded by a named mutex so that only one Visual Studio instance
	/// shows it at a time.
	/// </summary>
	internal class
		ConfigurationCommand
		:
			CommandHandler {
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
			// Requested as initially owned; mutexCreated comes back false when a mutex with this
			// name already exists.
			configurationMutex = SelfHolder26.Call (
					true,
					InstanceHolder1422.CallVirtual (
							SelfInstanceHolder79.Call (
									this)),
					ref mutexCreated);
			// The handle to the existing mutex is closed without waiting on it, and a warning is
			// shown instead.
			if (!mutexCreated) {
				InstanceHolder118.CallVirtual (configurationMutex);
				configurationMutex = null;
				NotificationService notificationService = (NotificationService)TalreLio.Core.Services.ServiceManager
					.Services.GetService (typeof (NotificationService));
				notificationService.ShowWarningMessage (
						SingletonHolder1022
							.Call (
									"The configuration dialog is already open for",
									IrisHolder
										.Call (),
									"a different instance of Visual Studio"));
				return;
			}
			try {
				TalreLio.CodeObjectModel.Reflection.IPackageService packageService =
					(TalreLio.CodeObjectModel.Reflection.IPackageService)TalreLio.Core.Services.ServiceManager.Services
						.GetService (typeof (TalreLio.CodeObjectModel.Reflection.IPackageService));
				if (packageService != null)
					if (packageService.ServiceProvider != null) {
						((TalreLio.GhostDoc.VsPackage)packageService.ServiceProvider).ShowConfigurationDialog (true);
						((TalreLio.GhostDoc.VsPackage)packageService.ServiceProvider).LoadConfiguration ();
					}
			} finally {
				// The mutex is released only when this call created it, and its handle is closed
				// in either case.
				if (mutexCreated) {
					Holder087.CallVirtual (configurationMutex);
					mutexCreated = false;
				}
				InstanceHolder118.CallVirtual (configurationMutex);
				configurationMutex = null;
			}
		}
	}
}

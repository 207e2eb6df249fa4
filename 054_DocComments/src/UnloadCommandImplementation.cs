using EnvDTE;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;


namespace DocComments {
	/// <summary>
	/// Switches the tool off, mirroring LoadCommand with "Load" set to false and the matching
	/// add-in disconnected.
	/// </summary>
	internal class
		UnloadCommand
		:
			CommandHandler {
		#region Constructors
		public UnloadCommand () => commandId = 0x2005;

		#endregion
		[System.Runtime.CompilerServices.SpecialName]
		public override Microsoft.VisualStudio.OLE.Interop.OLECMDF CommandFlags() =>
			Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED |
			Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_ENABLED;

		public override void Execute (System.IntPtr inArgs, System.IntPtr outArgs) {
			try {
				if (GetDte() != null) {
					TalreLio.CodeObjectModel.Reflection.IPropertyService propertyService;
					TalreLio.CodeObjectModel.Reflection.IPackageService packageService;
					// Same version gate as LoadCommand. This path returns before the add-in path
					// and, unlike loading, does not touch the solution.
					if (!ConfigHolder013.Call (TalreLio.Core.Constants.Version, "8.0")) {
						if (!ConfigHolder013
							.Call (TalreLio.Core.Constants.Version, "9.0")) {
							propertyService = (TalreLio.CodeObjectModel.Reflection.IPropertyService)TalreLio.Core.Services
								.ServiceManager
								.Services
								.GetService (ConfigHolder029
									.Call (
											typeof (TalreLio.CodeObjectModel.Reflection.IPropertyService).TypeHandle));
							// Written as the "Load" property and applied by ReloadService before
							// the package is marked as not loaded.
							bool load = false;
							propertyService
								.SetProperty (
										"Load",
										InstanceHolder094
											.Call (
													ref load));
							propertyService.ReloadService ();
							packageService = (TalreLio.CodeObjectModel.Reflection.IPackageService)TalreLio.Core.Services
								.ServiceManager
								.Services
								.GetService (ConfigHolder029
									.Call (
											typeof (TalreLio.CodeObjectModel.Reflection.IPackageService).TypeHandle));
							((TalreLio.GhostDoc.VsPackage)packageService.ServiceProvider).Loaded = false;
							return;
						}
					}
					EnvDTE.AddIns addIns =
						SingletonHolder041.CallVirtual (GetDte());
					if (addIns != null) {
						object[] attributes = ConfigHolder056
							.CallVirtual (
									Thistle.Call (),
									ConfigHolder029
										.Call (
												typeof (System.Reflection.AssemblyProductAttribute).TypeHandle),
									false);
						string name =
							SelfHolder07.CallVirtual (
									(System.Reflection.AssemblyProductAttribute)attributes[0]);
						// Disconnects only the first add-in that passes the name check and is
						// currently connected, then stops.
						System.Collections.IEnumerator enumerator = SingletonHolder087.CallVirtual (addIns);
						try {
							while (SelfHolder72
								.CallVirtual (
										enumerator)) {
							EnvDTE.AddIn addIn =
								(EnvDTE.AddIn)Holder099
									.CallVirtual (
											enumerator);
							if (InstanceHolder0092
								.Call (
										InstanceHolder37.CallVirtual (
												addIn),
										name))
							if (InstanceHolder0144.CallVirtual (addIn)) {
								FjordHolder
									.Call (
											"UnloadCommandImplementation: disconnect from GhostDoc add-in.",
											new object[0]);
								SelfInstanceHolder25.CallVirtual (addIn, false);
								break;
							}
							}
						} finally {
							// Disposing in finally frees the enumerator even when an add-in call
							// throws.
							System.IDisposable disposable = enumerator as System.IDisposable;
							if (disposable != null)
								InstanceHolder0634.CallVirtual (disposable);
						}
						SelfInstanceHolder128.CallVirtual (addIns);
					} else {
						FjordHolder
							.Call (
									"UnloadCommandImplementation: application.AddIns is Null",
									new object[0]);
					}
				} else {
					FjordHolder
						.Call ("UnloadCommandImplementation: application is Null",
								new object[0]);
				}
			} catch (System.Exception ex) {
				DefaultHolder041
					.Call (
							"UnloadCommandImplementation -> Execute exception",
							ex);
			}
		}
	}
}

/*
 * Switches the package's loading off. For versions other than 8.0 and 9.0 it writes Load as False
 * through the property service, reloads that service, marks the package not loaded and returns.
 * For 8.0 and 9.0 it disconnects the first connected add-in whose name contains the product name,
 * then calls Update. Problems are logged, not thrown.
 */
using EnvDTE;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;
using System;
using System.Reflection;
using TalreLio.Core.ExceptionHandling;


namespace DocComments {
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
					// The nested tests send 8.0 and 9.0 to the add-in route. Every other version
					// returns once the package is marked unloaded.
					if (TalreLio.Core.Constants.Version != "8.0") {
						if (TalreLio.Core.Constants.Version != "9.0") {
							propertyService = (TalreLio.CodeObjectModel.Reflection.IPropertyService)TalreLio.Core.Services
								.ServiceManager
								.Services
								.GetService (typeof (TalreLio.CodeObjectModel.Reflection.IPropertyService));
							// The flag is written as the string False. Unlike loading, this route
							// reloads no solution data afterwards.
							bool load = false;
							propertyService
								.SetProperty (
										"Load",
										load.ToString());
							propertyService.ReloadService ();
							packageService = (TalreLio.CodeObjectModel.Reflection.IPackageService)TalreLio.Core.Services
								.ServiceManager
								.Services
								.GetService (typeof (TalreLio.CodeObjectModel.Reflection.IPackageService));
							((TalreLio.GhostDoc.VsPackage)packageService.ServiceProvider).Loaded = false;
							return;
						}
					}
					EnvDTE.AddIns addIns =
						GetDte().AddIns;
					if (addIns != null) {
						// Reads the product name from AssemblyProductAttribute. If the attribute
						// is absent, element 0 throws and the outer catch logs it.
						object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof (System.Reflection.AssemblyProductAttribute), false);
						string name =
							((System.Reflection.AssemblyProductAttribute)attributes[0]).Product;
						System.Collections.IEnumerator enumerator = addIns.GetEnumerator();
						try {
							// Stops at the first add-in whose name contains the product name and
							// that is connected, logging before disconnecting it. Matches that are
							// not connected are skipped.
							while (enumerator.MoveNext()) {
							EnvDTE.AddIn addIn =
								(EnvDTE.AddIn)enumerator.Current;
							if (addIn.Name.Contains(name))
							if (addIn.Connected) {
								LogEntryWriter
									.Write (
											"UnloadCommandImplementation: disconnect from GhostDoc add-in.",
											new object[0]);
								addIn.Connected = false;
								break;
							}
							}
						} finally {
							// Disposes the enumerator if it implements IDisposable, even when the
							// loop throws.
							System.IDisposable disposable = enumerator as System.IDisposable;
							if (disposable != null)
								disposable.Dispose();
						}
						// Update is called whether or not any add-in was disconnected.
						addIns.Update();
					} else {
						LogEntryWriter
							.Write (
									"UnloadCommandImplementation: application.AddIns is Null",
									new object[0]);
					}
				} else {
					LogEntryWriter
						.Write ("UnloadCommandImplementation: application is Null",
								new object[0]);
				}
			} catch (System.Exception ex) {
				UnhandledExceptionManager.LogExceptionHandler("UnloadCommandImplementation -> Execute exception", ex);
			}
		}
	}
}

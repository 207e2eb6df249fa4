/*
 * Switches the package's loading on when the load command runs, by one of two routes chosen by the
 * host version string. For any version other than 8.0 or 9.0 it stores Load as True through the
 * property service, reloads that service, marks the package loaded and returns; for versions
 * containing 15.0 it may first reload document data for an open solution. For 8.0 and 9.0 it
 * connects the matching DTE add-in instead. Every failure ends in a log entry rather than an
 * exception.
 */
using System;

using EnvDTE;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;
using System.Reflection;

using Constants=TalreLio.Core.Constants;


namespace DocComments {
	internal class
		LoadCommand
		:
			CommandHandler {
		#region Constructors
		public LoadCommand () => commandId = 0x2006;

		#endregion
		[System.Runtime.CompilerServices.SpecialName]
		public override Microsoft.VisualStudio.OLE.Interop.OLECMDF CommandFlags() =>
			Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED |
			Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_ENABLED;

		public override void Execute (System.IntPtr inArgs, System.IntPtr outArgs) {
			try {
				// With no DTE object nothing is changed; only a log line is written.
				if (GetDte() != null) {
					TalreLio.CodeObjectModel.Reflection.IPropertyService propertyService;
					TalreLio.CodeObjectModel.Reflection.IPackageService packageService;
					// The two nested tests send versions 8.0 and 9.0 to the add-in route below,
					// and every other version takes the package route and returns early.
					if (TalreLio.Core.Constants.Version != "8.0") {
						if (TalreLio.Core.Constants.Version != "9.0") {
							propertyService = (TalreLio.CodeObjectModel.Reflection.IPropertyService)TalreLio.Core.Services
								.ServiceManager
								.Services
								.GetService (typeof (TalreLio.CodeObjectModel.Reflection.IPropertyService));
							// The flag is written as the string True, and ReloadService is called
							// right after the write.
							bool load = true;
							propertyService
								.SetProperty (
										"Load",
										load.ToString());
							propertyService.ReloadService ();
							packageService = (TalreLio.CodeObjectModel.Reflection.IPackageService)TalreLio.Core.Services
								.ServiceManager
								.Services
								.GetService (typeof (TalreLio.CodeObjectModel.Reflection.IPackageService));
							((TalreLio.GhostDoc.VsPackage)packageService.ServiceProvider).Loaded = true;
							// The test uses Contains rather than equality, so any version string
							// holding 15.0 takes this step. Its failures are caught here and
							// passed to the generic handler, so the package has already been
							// marked loaded.
							if (TalreLio.Core.Constants
								.Version.Contains("15.0")) {
								try {
									Microsoft.VisualStudio.Shell.Interop.IVsSolution
										vsSolution =
											(Microsoft.VisualStudio.Shell.Interop.IVsSolution)packageService
												.GetService (
														typeof (Microsoft.VisualStudio.Shell.Interop.SVsSolution));
									// The solution is handed to the accessor before the checks
									// below, even when it is null.
									DteAccessor
										.GetInstance()
										.SetVsSolution (vsSolution);
									// Document data is reloaded only when a solution service
									// exists, the IDE is not debugging, a solution is open and the
									// integer property is above zero. The returned result is not
									// read.
									if (vsSolution != null)
										if (!DteAccessor
											.GetInstance().IsInDebugMode())
											if (SolutionQueries.IsSolutionOpen (vsSolution))
												if (SolutionQueries
													.GetSolutionIntProperty (
															vsSolution) >
												0) {
													int result = DteAccessor
														.GetInstance()
														.ReloadDocumentData();
												}
								} catch (System.Exception ex) {
									TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.GenericExceptionHandler (ex);
								}
							}
							return;
						}
					}
					EnvDTE.AddIns addIns =
						GetDte().AddIns;
					if (addIns != null) {
						// Reads this assembly's product name. If the assembly has no
						// AssemblyProductAttribute, indexing element 0 throws and the outer catch
						// logs it.
						object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof (System.Reflection.AssemblyProductAttribute), false);
						string name =
							((System.Reflection.AssemblyProductAttribute)attributes[0]).Product;
						LogEntryWriter.Write (string.Concat("LoadCommandImplementation: GhostDoc addIn name: \"", name, "\""),
								new object[] {});
						System.Collections.IEnumerator enumerator = addIns.GetEnumerator();
						try {
							// Connects only the first add-in whose name contains the product name
							// and that is not yet connected, then stops. Matches that are already
							// connected are passed over.
							while (enumerator.MoveNext()) {
							EnvDTE.AddIn addIn =
								(EnvDTE.AddIn)enumerator.Current;
							if (addIn.Name.Contains(name))
							if (!addIn.Connected) {
								addIn.Connected = true;
								break;
							}
							}
						} finally {
							// Disposes the enumerator if it implements IDisposable, even when the
							// loop throws, as a foreach would.
							System.IDisposable disposable = enumerator as System.IDisposable;
							if (disposable != null)
								disposable.Dispose();
						}
						// Update runs after the loop whether or not any add-in was connected.
						addIns.Update();
					} else {
						LogEntryWriter
							.Write (
									"LoadCommandImplementation: application.AddIns is Null",
									new object[0]);
					}
				} else {
					LogEntryWriter
						.Write ("LoadCommandImplementation: application is Null",
								new object[0]);
				}
			} catch (System.Exception ex) {
				UnhandledExceptionManager.LogExceptionHandler("LoadCommandImplementation -> Execute exception", ex);
			}
		}
	}
}

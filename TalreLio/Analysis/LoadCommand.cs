/*
 * Turns the product on in the host IDE by walking a chain of null checks on the add-in service and
 * its DTE object, logging whichever link is missing. For host versions other than 8.0 and 9.0, it
 * stores Load as True, reloads the property service and marks the package loaded. From version 15
 * it also subscribes to solution events and may open the current solution. For 8.0 and 9.0 it
 * instead connects the add-in whose name equals the assembly's product attribute. UnloadCommand
 * mirrors this with the opposite values.
 */
using EnvDTE;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeItRight;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using System;
using System.Collections;
using System.Reflection;

namespace Analysis
{
	internal sealed class LoadCommand : GridRuleHandlerBase
	{
		public LoadCommand()
		{
			windowHandleValue = 8784;
		}

		public override OLECMDF CommandStatus()
		{
			return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
		}

		public override void ProcessMessage(IntPtr pvaIn, IntPtr pvaOut)
		{
			IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
			if (ambienceAddInService != null)
			{
				_DTE dTE = ambienceAddInService.ApplicationObject;
				if (dTE != null)
				{
					if (TalreLio.Core.Constants.Version != "8.0")
					{
						if (TalreLio.Core.Constants.Version != "9.0")
						{
							// SetProperty comes before UnloadService and ReloadService, so the
							// reload runs with Load already set to True.
							IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
							bool flag = true;
							propertyService.SetProperty("Load", flag.ToString());
							((IService)propertyService).UnloadService();
							propertyService.ReloadService();
							IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
							((VsPackage)packageService.ServiceProvider).Loaded = true;
							if (TalreLio.Core.Constants.VersionAsInt >= 15)
							{
								// The package is already marked loaded at this point. A failure in
								// the solution-event setup goes to the generic handler and does
								// not undo that.
								try
								{
									IVsSolution vsSolution = (IVsSolution)packageService.GetService(typeof(SVsSolution));
									// Subscribing happens before the null check, so a null
									// solution is still handed to the listener.
									SolutionEventsListener.GetInstance().SubscribeSolutionEvents(vsSolution);
									if (vsSolution != null)
									{
										// The solution is opened here only when the listener is
										// not already loading one and both solution properties
										// agree: the bool must be true and the int above zero.
										if (!SolutionEventsListener.GetInstance().IsLoadingSolution())
										{
											if (SolutionPropertyReader.GetSolutionBoolProperty(vsSolution))
											{
												if (SolutionPropertyReader.GetSolutionIntProperty(vsSolution) > 0)
												{
													SolutionEventsListener.GetInstance().OpenSolutionInternal();
												}
											}
										}
									}
								}
								catch (Exception ex)
								{
									UnhandledExceptionManager.GenericExceptionHandler(ex);
								}
							}
							// Returns without touching DTE add-ins; the add-in path below runs
							// only for 8.0 and 9.0.
							return;
						}
					}
					AddIns addins = dTE.AddIns;
					if (addins != null)
					{
						// The first AssemblyProductAttribute on this assembly supplies the add-in
						// name that is compared with each entry below.
						object[] array = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false);
						string text = ((System.Reflection.AssemblyProductAttribute)array[0]).Product;
						UnhandledExceptionManager.LogHandler(string.Concat("LoadCommand: CodeIt.Right addIn name: \"", text, "\""));
						IEnumerator enumerator = addins.GetEnumerator();
						try
						{
							while (enumerator.MoveNext())
							{
								AddIn addIn = (AddIn)enumerator.Current;
								UnhandledExceptionManager.LogHandler(string.Concat("LoadCommand: enumerate addIns: \"", addIn.Name, "\""));
								// The loop stops only for a matching add-in that is disconnected.
								// A matching add-in that is already connected falls through to the
								// status log, and the scan goes on.
								if (addIn.Name == text)
								{
									if (!addIn.Connected)
									{
										UnhandledExceptionManager.LogHandler("LoadCommand: connect to CodeIt.Right add-in.");
										addIn.Connected = true;
										break;
									}
								}
								string addInName = addIn.Name;
								bool connected = addIn.Connected;
								UnhandledExceptionManager.LogHandler(string.Concat("LoadCommand: addIn: \"", addInName, "\", connected: ", connected.ToString()));
							}
						}
						finally
						{
							// IEnumerator does not itself implement IDisposable, so the enumerator
							// is disposed only when its runtime type does, as a foreach would.
							IDisposable disposable = enumerator as IDisposable;
							if (disposable != null)
							{
								disposable.Dispose();
							}
						}
						// Update runs after the scan whether or not any add-in was connected.
						addins.Update();
						return;
					}
					UnhandledExceptionManager.LogHandler("LoadCommand: dte.AddIns is Null");
					return;
				}
				UnhandledExceptionManager.LogHandler("LoadCommand: dte is Null");
				return;
			}
			UnhandledExceptionManager.LogHandler("LoadCommand: ambienceAddInService is Null");
		}
	}
}

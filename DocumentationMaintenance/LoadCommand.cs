using System;
using System.Reflection;
using EnvDTE;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
	/// <summary>
	/// Provides an implementation for the "LoadCommand".
	/// </summary>
	internal class LoadCommand : AddinAbstractCommand
	{
		/// <summary>
		/// Provides an implementation for the "LoadCommand".
		/// </summary>
		public LoadCommand()
		{
			// set the command id
			commandId = 8198u;
		}

		/// <summary>
		/// Gets the commands status.
		/// </summary>
		/// <returns>The commands status.</returns>
		public override OLECMDF CommandFlags()
		{
			{
				// The command is always enabled, whatever state the IDE or solution is in.
				return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
			}
		}

		/// <summary>
		/// Executes the implementation of the command.
		/// </summary>
		/// <param name="vaIn">The passed arguments.</param>
		/// <param name="vaOut">The returned arguments.</param>
		public override void HandleCommand(IntPtr vaIn, IntPtr vaOut)
		{
			try
			{
				var application = ApplicationObject;

				// if application is Null return
				if (application == null)
				{
					UnhandledExceptionManager.LogHandler("LoadCommandImplementation: application is Null");
					return;
				}

				#region Refresh Addins Setting

				// Only versions "8.0" and "9.0" connect the add-in. Every other version takes the
				// package path: it sets the "Load" property, reloads the property service and
				// marks the package as loaded.
				if (TalreLio.Core.Constants.Version != "8.0" && TalreLio.Core.Constants.Version != "9.0")
				{
					IPropertyService propertyService =
						(IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
					propertyService.SetProperty("Load", Convert.ToString((object)true));
					propertyService.ReloadService();

					IPackageService packageService =
						(IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
					((VsPackage)packageService.Package).Loaded = true;

					// Solution events are subscribed only from VersionAsInt 15 on. A failure in
					// this block goes to the generic handler and does not undo the loaded flag set
					// above.
					if (TalreLio.Core.Constants.VersionAsInt >= 15)
					{
						try
						{
							IVsSolution solution = (IVsSolution)packageService.GetService(typeof(SVsSolution));
							// The listener is advised first. A solution that is already open and
							// not still loading is then opened directly here.
							SolutionEventListener.GetInstance().AdviseSolutionEvents(solution);

							// open an already loaded solution
							if (solution != null
								&& !SolutionEventListener.GetInstance().GetIsLoading()
								&& SolutionProperties.IsSolutionOpen(solution)
								&& SolutionProperties.GetSolutionStatus(solution) > 0)
							{
								SolutionEventListener.GetInstance().OpenSolutionInternal();
							}
						}
						catch (Exception exception)
						{
							UnhandledExceptionManager.GenericExceptionHandler(exception);
						}
					}
				}
				else
				{
					// Get Addins
					AddIns addIns = application.AddIns;

					if (addIns != null)
					{
						// Get name of GhostDoc AddIn
						string ghostDocAddInName = ((AssemblyProductAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(
							typeof(AssemblyProductAttribute), false)[0]).Product;

						// The name is the executing assembly's product attribute. If that
						// attribute is absent, indexing throws and the outer catch logs it. Only
						// the first matching add-in that is not yet connected is connected; one
						// that is already connected is left as it is.
						UnhandledExceptionManager.LogHandler("LoadCommandImplementation: GhostDoc addIn name: \"" + ghostDocAddInName + "\"");

						// Loop all Addins
						foreach (AddIn addIn in addIns)
						{
							// If found GhostDoc AddIn and is not Connected
							if (addIn.Name == ghostDocAddInName && !addIn.Connected)
							{
								// Connect GhostDoc AddIn
								addIn.Connected = true;

								// Exit of Loop
								break;
							}
						}

						// release the add-ins COM object
						System.Runtime.InteropServices.Marshal.ReleaseComObject(addIns);
					}
					else
					{
						UnhandledExceptionManager.LogHandler("LoadCommandImplementation: application.AddIns is Null");
					}
				}
				#endregion
			}
			catch (Exception exception)
			{
				// Every exception is logged here, so none reaches the shell.
				UnhandledExceptionManager.LogExceptionHandler("LoadCommandImplementation -> Execute exception", exception);
			}
		}
	}
}

/*
 * Turns the product off in the host IDE, the reverse of LoadCommand. After the same null checks on
 * the add-in service and DTE, host versions other than 8.0 and 9.0 store Load as False, reload the
 * property service and clear the package's Loaded flag. On 8.0 and 9.0 it disconnects the add-in
 * named by the assembly's product attribute instead. Each missing link in the chain is logged
 * before returning.
 */
using EnvDTE;
using Microsoft.VisualStudio.OLE.Interop;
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
	internal sealed class UnloadCommand : GridRuleHandlerBase
	{
		public UnloadCommand()
		{
			windowHandleValue = 8785;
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
							// Unlike loading, no solution events are touched here; only the stored
							// setting and the package flag change.
							IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
							bool flag = false;
							propertyService.SetProperty("Load", flag.ToString());
							((IService)propertyService).UnloadService();
							propertyService.ReloadService();
							IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
							((VsPackage)packageService.ServiceProvider).Loaded = false;
							return;
						}
					}
					AddIns addins = dTE.AddIns;
					if (addins != null)
					{
						object[] array = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false);
						string text = ((System.Reflection.AssemblyProductAttribute)array[0]).Product;
						IEnumerator enumerator = addins.GetEnumerator();
						try
						{
							while (enumerator.MoveNext())
							{
								AddIn addIn = (AddIn)enumerator.Current;
								UnhandledExceptionManager.LogHandler(string.Concat("UnloadCommand: enumerate addIns: ", addIn.Name));
								// The loop ends at the first matching add-in that is connected. A
								// matching add-in that is already disconnected is skipped, and the
								// scan continues.
								if (addIn.Name == text)
								{
									if (addIn.Connected)
									{
										UnhandledExceptionManager.LogHandler("UnloadCommand: disconnect from CodeIt.Right add-in.");
										addIn.Connected = false;
										break;
									}
								}
							}
						}
						finally
						{
							IDisposable disposable = enumerator as IDisposable;
							if (disposable != null)
							{
								disposable.Dispose();
							}
						}
						// Update runs even when nothing was disconnected.
						addins.Update();
						return;
					}
					UnhandledExceptionManager.LogHandler("UnloadCommand: dte.AddIns is Null");
					return;
				}
				UnhandledExceptionManager.LogHandler("UnloadCommand: dte is Null");
				return;
			}
			UnhandledExceptionManager.LogHandler("UnloadCommand: ambienceAddInService is Null");
		}
	}
}

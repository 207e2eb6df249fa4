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

		/// <summary>
		/// Mirrors UnloadCommand: sets "Load" to true on 9.0 and later, otherwise connects the
		/// matching add-in through the AddIns collection.
		/// </summary>
		public override void ProcessMessage(IntPtr pvaIn, IntPtr pvaOut)
		{
			IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(NibHolder.GetTypeFromHandle2(typeof(IAmbienceAddInService).TypeHandle));
			if (ambienceAddInService != null)
			{
				_DTE dTE = ambienceAddInService.ApplicationObject;
				if (dTE != null)
				{
					if (InstanceHolder0664.Invoke(TalreLio.Core.Constants.Version, "8.0"))
					{
						if (InstanceHolder0664.Invoke(TalreLio.Core.Constants.Version, "9.0"))
						{
							IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(NibHolder.GetTypeFromHandle2(typeof(IPropertyService).TypeHandle));
							bool flag = true;
							propertyService.SetProperty("Load", SingletonHolder0803.Invoke(ref flag));
							((IService)propertyService).UnloadService();
							propertyService.ReloadService();
							IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(NibHolder.GetTypeFromHandle2(typeof(IPackageService).TypeHandle));
							((VsPackage)packageService.ServiceProvider).Loaded = true;
							// From 15.0 on, solution events are subscribed here, and a solution
							// that is already open when the command runs is opened at once.
							if (TalreLio.Core.Constants.VersionAsInt >= 15)
							{
								try
								{
									IVsSolution vsSolution = (IVsSolution)packageService.GetService(NibHolder.GetTypeFromHandle2(typeof(SVsSolution).TypeHandle));
									SolutionEventsListener.GetInstance().SubscribeSolutionEvents(vsSolution);
									if (vsSolution != null)
									{
										// Skipped while a solution is still loading, leaving that
										// case to the subscribed events.
										if (!SolutionEventsListener.GetInstance().IsLoadingSolution())
										{
											if (SolutionPropertyReader.GetSolutionBoolProperty(vsSolution))
											{
												// Opens only when the bool property is true and the
												// int property is above zero; with zero nothing is
												// opened.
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
							return;
						}
					}
					AddIns addins = SelfHolder111.Invoke(dTE);
					if (addins != null)
					{
						object[] array = SingletonHolder105.Invoke(AssemblyAccessor.Invoke(), NibHolder.GetTypeFromHandle2(typeof(System.Reflection.AssemblyProductAttribute).TypeHandle), false);
						string text = SingletonHolder1232.Invoke((System.Reflection.AssemblyProductAttribute)array[0]);
						UnhandledExceptionManager.LogHandler(InstanceHolder080.Invoke("LoadCommand: CodeIt.Right addIn name: \"", text, "\""));
						IEnumerator enumerator = AddInsEnumerator.Invoke(addins);
						try
						{
							while (EnumeratorMoveNext.Invoke(enumerator))
							{
								AddIn addIn = (AddIn)EnumeratorCurrentGetter.Invoke(enumerator);
								UnhandledExceptionManager.LogHandler(InstanceHolder080.Invoke("LoadCommand: enumerate addIns: \"", AddInNameGetter.Invoke(addIn), "\""));
								if (StaticHolder064.Invoke(AddInNameGetter.Invoke(addIn), text))
								{
									// Only a disconnected matching add-in is connected, and the
									// loop stops there; a match that is already connected falls
									// through and is logged with its state.
									if (!AddInConnectionChecker.Invoke(addIn))
									{
										UnhandledExceptionManager.LogHandler("LoadCommand: connect to CodeIt.Right add-in.");
										AddInConnectionSetter.Invoke(addIn, true);
										break;
									}
								}
								string addInName = AddInNameGetter.Invoke(addIn);
								bool connected = AddInConnectionChecker.Invoke(addIn);
								UnhandledExceptionManager.LogHandler(MessageBuilder.BuildMessage("LoadCommand: addIn: \"", addInName, "\", connected: ", SingletonHolder0803.Invoke(ref connected)));
							}
						}
						finally
						{
							IDisposable disposable = enumerator as IDisposable;
							if (disposable != null)
							{
								SingletonHolder087.Invoke(disposable);
							}
						}
						SingletonHolder0883.Invoke(addins);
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

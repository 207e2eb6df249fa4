/*
 * Creates a Team Foundation "Bug" work item from the first rule violation selected in a
 * solution-scoped violation grid. Every Team Foundation object is reached through late-bound
 * reflection on name strings. CommandStatus sets the command's state from the grid's scope and
 * selection count. ProcessMessage walks from the host application object through the document
 * service, server extension, project context, server and work item store to a project and its Bug
 * type, fills the item's title and description, and shows it. GetTeamFoundationServer and
 * GetWorkItemStore find the client types in stages, and any missing link surfaces as a
 * NotSupportedException whose message is shown in an error dialog.
 */
namespace Analysis
{
	using System;
	using System.Globalization;
	using System.Text.RegularExpressions;
	using System.Reflection;
	using System.Resources;
	using System.Windows.Forms;
	using System.IO;
	using Microsoft.VisualStudio.OLE.Interop;
	using TalreLio.Core.Services;
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.CodeItRight.Sdk.Core.Collections;
	using TalreLio.CodeItRight.Sdk.Core.Rules;
	using TalreLio.Core.Utils;
	using TalreLio;
	internal sealed class AddWorkItemCommand:
		GridRuleHandlerBase
	{
		public AddWorkItemCommand()
		{
			// Sets the inherited windowHandleValue field; how the value is used belongs to
			// GridRuleHandlerBase.
			windowHandleValue = 8777u;
		}
		/// <summary>
		/// With no grid service, or a grid not in solution scope, no flags are returned and the
		/// command is neither supported nor enabled. With exactly one selected rule the command is
		/// enabled. With two or more, or none, it is supported but disabled. For example, a count
		/// of 2 returns OLECMDF_SUPPORTED and a count of 1 returns OLECMDF_ENABLED |
		/// OLECMDF_SUPPORTED.
		/// </summary>
		public override OLECMDF CommandStatus()
		{
			ViolationViewGridService gridService = 
				(ViolationViewGridService)
				ServiceManager.Services.GetService(typeof(ViolationViewGridService));
			if (gridService != null)
			{
				if (!gridService.IsSolutionScope())
				{
					return default(OLECMDF);
				}
				if (gridService.SelectedRules() != null)
				{
					if (gridService.SelectedRules().Count > 1)
					{
						return OLECMDF.OLECMDF_SUPPORTED;
					}
				}
				if (gridService.SelectedRules() != null)
				{
					if (gridService.SelectedRules().Count > 0)
					{
						return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
					}
				}
				return OLECMDF.OLECMDF_SUPPORTED;
			}
			return default(OLECMDF);
		}
		public override void ProcessMessage(System.IntPtr inArgs,System.IntPtr outArgs)
		{
			// These rows are joined with Environment.NewLine into one composite format string.
			// Placeholders {0} to {5} take the project, full file name, item type, item name, line
			// number and cleaned description, in that order.
			string[] descriptionLines = new string[6]
				{
					"Project: {0}",
					"File: {1}",
					"Item Type: {2}",
					"Item Name: {3}",
					"Line Number: {4}",
					"Description: {5}"
				};
			IHandledExceptionService exceptionService = 
				(IHandledExceptionService)
				ServiceManager.Services.GetService(typeof(IHandledExceptionService));
			exceptionService.LogHandler("AddWorkItemCommand: Start");
			// Only NotSupportedException is caught below. Any other exception, including one
			// raised through reflection outside the inner catch, leaves this method.
			try
			{
				IAmbienceAddInService ambienceAddInService = 
					(IAmbienceAddInService)
					ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
				if (ambienceAddInService == null)
				{
					exceptionService.LogHandler("AddWorkItemCommand: ambienceAddInService is Null");
				}
				// A missing add-in service or application object is only logged, and the method
				// then returns without showing any message.
				if (ambienceAddInService != null)
				{
					object applicationObject =
                        ambienceAddInService.ApplicationObject;
					if (applicationObject == null)
					{
						exceptionService.LogHandler("AddWorkItemCommand: applicationObject is Null");
					}
					if (applicationObject != null)
					{
						object documentService = null;
						// A failure inside the host's GetObject arrives wrapped in
						// TargetInvocationException and is turned into the same "not installed"
						// message as a null result.
						try
						{
							documentService = InvokeMethod("GetObject",
								applicationObject,
								new object[]
							{
							"Microsoft.VisualStudio.TeamFoundation.WorkItemTracking.DocumentService"
							});
							if (documentService == null)
							{
								exceptionService.LogHandler("AddWorkItemCommand: DocumentService is Null.");
								throw new NotSupportedException("Team Foundation Client is not installed.");
							}
						}
						catch (TargetInvocationException)
						{
							throw new NotSupportedException("Team Foundation Client is not installed.");
						}
						exceptionService.LogHandler("AddWorkItemCommand: documentServiceObj is NOT Null");
						object serverExt = InvokeMethod("GetObject",
							applicationObject,
							new object[]
						{
						"Microsoft.VisualStudio.TeamFoundation.TeamFoundationServerExt"
						});
						if (serverExt == null)
						{
							exceptionService.LogHandler("AddWorkItemCommand: TeamFoundationServerExt is Null.");
							throw new NotSupportedException("Team Foundation Client is not installed.");
						}
						exceptionService.LogHandler("AddWorkItemCommand: TeamFoundationServerExt is NOT Null");
						// The project context supplies both the server URI and the project name
						// used below.
						object projectContext = 
							GetPropertyValue("ActiveProjectContext",
							serverExt);
						if (projectContext == null)
						{
							exceptionService.LogHandler("AddWorkItemCommand: ActiveProjectContext is Null.");
							throw new NotSupportedException("Team Foundation Client is not installed.");
						}
						string domainUri = 
							GetPropertyValue("DomainUri",
							projectContext) as string;
						// A null DomainUri is treated as "not connected", which gives a different
						// message than a missing client.
						if (domainUri == null)
						{
							exceptionService.LogHandler("AddWorkItemCommand: DomainUri is Null.");
							throw new NotSupportedException("You need to connect to Team Foundation Server using Team Explorer.");
						}
						object server = GetTeamFoundationServer(domainUri);
						if (server == null)
						{
							exceptionService.LogHandler("AddWorkItemCommand: TeamFoundationServerFactory.GetServer is Null.");
							throw new NotSupportedException("You need to connect to Team Foundation Server using Team Explorer.");
						}
						object activeProject = null;
						// A null store yields null projects, because GetPropertyValue returns null
						// for a null target. The active-project check below then reports it.
						object workItemStore = GetWorkItemStore(server);
						object projects = 
							GetPropertyValue("Projects", workItemStore);
						string projectName = 
							GetPropertyValue("ProjectName",
							projectContext) as string;
						// With no project name in the context, the first project (index 0) is used
						// when Count > 0. For example, a null name and Count 3 pick Item[0], while
						// Count 0 leaves activeProject null. Otherwise the project is looked up by
						// name through the Item indexer.
						if (projectName == null)
						{
							if (projects != null)
							{
								int projectCount = 
									(int)GetPropertyValue("Count",
									projects);
								if (projectCount > 0)
								{
									activeProject = 
										GetPropertyValue("Item",
										projects,
										new object[] { 0 });
								}
							}
						}
						else
						{
							activeProject = 
								GetPropertyValue("Item",
								projects,
								new object[] { projectName });
						}
						if (activeProject == null)
						{
							exceptionService.LogHandler("AddWorkItemCommand: Active Project is Null.");
							throw new NotSupportedException("You need to access Team Projects in Team Foundation Server using Team Explorer.");
						}
						object workItemTypes = 
							GetPropertyValue("WorkItemTypes",
							activeProject);
						if (workItemTypes == null)
						{
							exceptionService.LogHandler("AddWorkItemCommand: WorkItemTypes is Null.");
							throw new NotSupportedException("You need to access Team Projects in Team Foundation Server using Team Explorer.");
						}
						// The Bug type's own Name and Project are read back and passed to
						// CreateWorkItem. If the lookup gives null, these reads return null rather
						// than throwing.
						object bugType = 
							GetPropertyValue("Item",
							workItemTypes,
							new object[] { "Bug" });
						string workItemTypeName = 
							GetPropertyValue("Name",
							bugType) as string;
						object bugProject = 
							GetPropertyValue("Project",
							bugType);
						string teamProjectName = 
							GetPropertyValue("Name",
							bugProject) as string;
						// This instance is passed as the document's owner, and the same reference
						// is handed to Release in the finally block.
						object workItemDocument = 
							InvokeMethod("CreateWorkItem",
							documentService,
							new object[] { server, teamProjectName, workItemTypeName, this });
						// The finally block releases the document even when loading, setting
						// properties or ShowWorkItem throws.
						try
						{
							bool isLoaded = 
								(bool)GetPropertyValue("IsLoaded",
								workItemDocument);
							// The document is loaded only when it is not loaded yet, before its
							// Item is read.
							if (!isLoaded)
							{
								InvokeMethod("Load",
									workItemDocument);
							}
							object workItem = 
								GetPropertyValue("Item",
								workItemDocument);
							if (workItem != null)
							{
								ViolationViewGridService gridService =
									(ViolationViewGridService)
									ServiceManager.Services.GetService(typeof(ViolationViewGridService));
								if (gridService != null)
								{
									if (gridService.SelectedRules() != null)
									{
										if (gridService.SelectedRules().Count > 0)
										{
											// Only the first selected rule fills the item.
											// CommandStatus enables the command only when exactly
											// one rule is selected.
											IRule rule =
												gridService.SelectedRules()[0];
											SetPropertyValue("Title",
												workItem,
												new object[] { string.Concat("CodeIt.Right: ", rule.Title) });
											string description = string.Empty;
											if (rule.ViolationDescription != null)
											{
												// Removes anything shaped like a tag, opening or
												// closing, then turns line breaks into spaces and
												// trims. For example, "<b>Avoid</b> X" + NewLine +
												// "Y" becomes "Avoid X Y".
												description = 
													Regex.Replace(rule.ViolationDescription, "<(/?[^\\>]+)>",
													string.Empty);
												description = description.Replace(Environment.NewLine, " ").Trim();
											}
											// Null rule fields become empty strings so the format
											// never receives null. Braces inside rule values are
											// harmless because they are arguments, not part of the
											// format string.
											SetPropertyValue("Description",
												workItem,
												new object[]
											{
												string.Format(CultureInfo.CurrentCulture,
													string.Join(Environment.NewLine, descriptionLines),
													rule.Project ?? string.Empty,
													rule.GetFullFileName() ?? string.Empty,
													rule.ItemType ?? string.Empty,
													rule.ItemName ?? string.Empty,
													rule.LineNumber ?? string.Empty,
													description)});
										}
									}
								}
							}
							// Runs even when no item or rule was available, in which case the
							// document is shown with its title and description left unset.
							InvokeMethod("ShowWorkItem", documentService, new object[] { workItemDocument });
						}
						finally
						{
							if (workItemDocument != null)
							{
								InvokeMethod("Release",
									workItemDocument,
									new object[] { this });
							}
						}
					}
				}
			}
			catch (NotSupportedException notSupportedException)
			{
				// The host application object is wrapped as the dialog's owner window, and the
				// exception's message is shown with the application's short name as caption.
				WinWrapper ownerWindow = new WinWrapper();
				IAmbienceAddInService ambienceService = 
					(IAmbienceAddInService)
					ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
				ownerWindow.applicationObject = ambienceService.ApplicationObject;
				IMessageService messageService =
					(IMessageService)
					ServiceManager.Services.GetService(typeof(IMessageService));
				messageService.ShowError(ownerWindow, notSupportedException.Message, 
					TalreLio.Core.Constants.ApplicationShortName);
			}
		}
		private object GetPropertyValue(string name,object target)
		{
			return GetPropertyValue(name, target, null);
		}
		/// <summary>
		/// Reads a property by name. When args is non-null its values are indexer arguments, as in
		/// Item[0] or Item["Bug"]. A null target returns null instead of throwing, so a chain of
		/// lookups carries null forward to the next explicit check.
		/// </summary>
		private object GetPropertyValue(string name,object target,params object[] args)
		{
			if (target != null)
			{
				System.Type targetType = target.GetType();
				if (targetType != null)
				{
					return targetType.InvokeMember(
						name,
						BindingFlags.GetProperty,
						null,
						target,
						args);
				}
			}
			return null;
		}
		/// <summary>
		/// args holds the value to assign. A null target makes the call do nothing.
		/// </summary>
		private void SetPropertyValue(string name,object target,params object[] args)
		{
			if (target != null)
			{
				System.Type targetType = target.GetType();
				if (targetType != null)
				{
					targetType.InvokeMember(
						name,
						BindingFlags.SetProperty,
						null,
						target,
						args);
				}
			}
		}
		private object InvokeMethod(string name,object target)
		{
			return InvokeMethod(name, target, null);
		}
		/// <summary>
		/// A null target returns null. An exception thrown by the invoked member reaches the caller
		/// wrapped in TargetInvocationException.
		/// </summary>
		private object InvokeMethod(string name,object target,params object[] args)
		{
			if (target != null)
			{
				System.Type targetType = target.GetType();
				if (targetType != null)
				{
					return targetType.InvokeMember(
						name,
						BindingFlags.InvokeMethod,
						null,
						target,
						args);
				}
			}
			return null;
		}
		/// <summary>
		/// Binds only public static members and passes no target instance. A null type returns
		/// null.
		/// </summary>
		private object InvokeStaticMethod(string name,
			System.Type type,params object[] args)
		{
			if (type != null)
			{
				return type.InvokeMember(
					name,
					BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod,
					null,
					null,
					args);
			}
			return null;
		}
		/// <summary>
		/// Finds the server factory type in up to four stages, stopping at the first success. First
		/// Type.GetType on the unqualified name, then the assemblies already loaded in the
		/// AppDomain, then the client DLL in the IDE's private assemblies folder, then
		/// Assembly.Load by simple name. It then calls the static GetServer with the URI, or
		/// returns null when no stage found the type.
		/// </summary>
		private object GetTeamFoundationServer(string serverUri)
		{
			System.Type factoryType =
				System.Type.GetType("Microsoft.TeamFoundation.Client.TeamFoundationServerFactory",
				false);
			if (factoryType == null)
			{
				if (AppDomain.CurrentDomain != null)
				{
					System.Reflection.Assembly[] loadedAssemblies = 
						AppDomain.CurrentDomain.GetAssemblies();
					if (loadedAssemblies != null)
					{
						for (int assemblyCount = loadedAssemblies.Length,
							index = 0;index < assemblyCount;
							index++)
						{
							System.Reflection.Assembly loadedAssembly = 
								loadedAssemblies[index];
							if (loadedAssembly != null)
							{
								if (loadedAssembly.GetName().Name != null)
								{
									// The length test only skips names that cannot match. The
									// case-insensitive invariant compare decides. The loop does
									// not break, so the last matching assembly wins.
									if ("Microsoft.TeamFoundation.Client".Length == loadedAssembly.GetName().Name.Length)
									{
										if (string.Compare("Microsoft.TeamFoundation.Client", loadedAssembly.GetName().Name, true, CultureInfo.InvariantCulture) == 0)
										{
											factoryType =
												loadedAssembly.GetType(
												"Microsoft.TeamFoundation.Client.TeamFoundationServerFactory",
												false);
										}
									}
								}
							}
						}
					}
				}
				if (factoryType == null)
				{
					string privateAssembliesPath =
						TalreLio.Core.Services.FileUtilityService.IdePrivateAssembliesPath;
					if (privateAssembliesPath != null)
					{
						string assemblyPath = Path.Combine(privateAssembliesPath, "Microsoft.TeamFoundation.Client.dll");
						if (File.Exists(assemblyPath))
						{
							// The assembly identity is read from the file and then loaded by that
							// name. A load failure is logged and the last stage is still tried.
							System.Reflection.AssemblyName assemblyName = System.Reflection.AssemblyName.GetAssemblyName(assemblyPath);
							if (assemblyName != null)
							{
								System.Reflection.Assembly clientAssembly = null;
								try
								{
									clientAssembly = System.Reflection.Assembly.Load(assemblyName);
								}
								catch (System.IO.FileLoadException fileLoadException)
								{
									TalreLio.CodeObjectModel.Reflection.IHandledExceptionService loadExceptionService =
										(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
										ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
									loadExceptionService.LogHandler(fileLoadException.Message);
								}
								catch (System.Exception exception)
								{
									TalreLio.CodeObjectModel.Reflection.IHandledExceptionService generalExceptionService =
										(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
										ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
									generalExceptionService.LogExceptionHandler(exception);
								}
								if (clientAssembly != null)
								{
									factoryType =
										clientAssembly.GetType(
										"Microsoft.TeamFoundation.Client.TeamFoundationServerFactory",
										false);
								}
							}
						}
					}
				}
				if (factoryType == null)
				{
					System.Reflection.Assembly namedAssembly = null;
					// A name that cannot be resolved raises FileNotFoundException. Like the other
					// load failures it is logged, which leaves factoryType null.
					try
					{
						namedAssembly = System.Reflection.Assembly.Load("Microsoft.TeamFoundation.Client");
					}
					catch (System.IO.FileLoadException fileLoadException)
					{
						TalreLio.CodeObjectModel.Reflection.IHandledExceptionService loadExceptionService =
							(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
							ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
						loadExceptionService.LogHandler(fileLoadException.Message);
					}
					catch (System.IO.FileNotFoundException fileNotFoundException)
					{
						TalreLio.CodeObjectModel.Reflection.IHandledExceptionService notFoundExceptionService =
							(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
							ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
						notFoundExceptionService.LogHandler(fileNotFoundException.Message);
					}
					catch (System.Exception exception)
					{
						TalreLio.CodeObjectModel.Reflection.IHandledExceptionService generalExceptionService = 
							(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
							ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
						generalExceptionService.LogExceptionHandler(exception);
					}
					if (namedAssembly != null)
					{
						factoryType = 
							namedAssembly.GetType(
							"Microsoft.TeamFoundation.Client.TeamFoundationServerFactory",
							false);
					}
				}
			}
			if (factoryType != null)
			{
				// The factory's result is returned as-is, and the caller treats null as "not
				// connected".
				return InvokeStaticMethod("GetServer",
					factoryType,
					new object[] { serverUri });
			}
			return null;
		}
		/// <summary>
		/// Uses the same staged search as GetTeamFoundationServer, this time for the WorkItemStore
		/// type. It then asks the server object for a service of that type through its GetService
		/// method.
		/// </summary>
		private object GetWorkItemStore(object server)
		{
			System.Type storeType =
				System.Type.GetType("Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItemStore",
				false);
			if (storeType == null)
			{
				if (AppDomain.CurrentDomain != null)
				{
					System.Reflection.Assembly[] loadedAssemblies = 
						AppDomain.CurrentDomain.GetAssemblies();
					if (loadedAssemblies != null)
					{
						for (int assemblyCount = loadedAssemblies.Length,
							index = 0;index < assemblyCount;
							index++)
						{
							System.Reflection.Assembly loadedAssembly = 
								loadedAssemblies[index];
							if (loadedAssembly != null)
							{
								if (loadedAssembly.GetName().Name != null)
								{
									if ("Microsoft.TeamFoundation.WorkItemTracking.Client".Length == loadedAssembly.GetName().Name.Length)
									{
										if (string.Compare("Microsoft.TeamFoundation.WorkItemTracking.Client", loadedAssembly.GetName().Name, true, CultureInfo.InvariantCulture) == 0)
										{
											storeType =
												loadedAssembly.GetType(
												"Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItemStore",
												false);
										}
									}
								}
							}
						}
					}
				}
				if (storeType == null)
				{
					string privateAssembliesPath =
						TalreLio.Core.Services.FileUtilityService.IdePrivateAssembliesPath;
					if (privateAssembliesPath != null)
					{
						string assemblyPath = Path.Combine(privateAssembliesPath, "Microsoft.TeamFoundation.WorkItemTracking.Client.dll");
						if (File.Exists(assemblyPath))
						{
							System.Reflection.AssemblyName assemblyName = System.Reflection.AssemblyName.GetAssemblyName(assemblyPath);
							if (assemblyName != null)
							{
								System.Reflection.Assembly clientAssembly = null;
								try
								{
									clientAssembly = System.Reflection.Assembly.Load(assemblyName);
								}
								catch (System.IO.FileLoadException fileLoadException)
								{
									TalreLio.CodeObjectModel.Reflection.IHandledExceptionService loadExceptionService =
										(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
										ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
									loadExceptionService.LogHandler(fileLoadException.Message);
								}
								catch (System.Exception exception)
								{
									TalreLio.CodeObjectModel.Reflection.IHandledExceptionService generalExceptionService =
										(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
										ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
									generalExceptionService.LogExceptionHandler(exception);
								}
								if (clientAssembly != null)
								{
									storeType =
										clientAssembly.GetType(
										"Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItemStore",
										false);
								}
							}
						}
					}
				}
				if (storeType == null)
				{
					System.Reflection.Assembly namedAssembly = null;
					try
					{
						// There is no separate FileNotFoundException branch here. An unresolved
						// name falls to the general catch and is logged as a full exception.
						namedAssembly = System.Reflection.Assembly.Load("Microsoft.TeamFoundation.WorkItemTracking.Client");
					}
					catch (System.IO.FileLoadException fileLoadException)
					{
						TalreLio.CodeObjectModel.Reflection.IHandledExceptionService loadExceptionService =
							(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
							ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
						loadExceptionService.LogHandler(fileLoadException.Message);
					}
					catch (System.Exception exception)
					{
						TalreLio.CodeObjectModel.Reflection.IHandledExceptionService generalExceptionService = 
							(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
							ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
						generalExceptionService.LogExceptionHandler(exception);
					}
					if (namedAssembly != null)
					{
						storeType = 
							namedAssembly.GetType(
							"Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItemStore",
							false);
					}
				}
			}
			// Returns null when the type was not found. It also returns null when server is null,
			// because InvokeMethod does nothing on a null target.
			if (storeType != null)
			{
				return InvokeMethod("GetService",
					server,
					new object[] { storeType });
			}
			return null;
		}
	}
}

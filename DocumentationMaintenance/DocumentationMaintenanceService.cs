/*
 * Finds documentation maintenance items in project files: scopes that lack an XML comment, and,
 * depending on the flags, scopes that match the generator's default-text or signature-sync checks.
 * The CollectFrom* entry points choose which files to scan: the whole solution, the documents open
 * in the IDE, or one project. Each file then goes through CollectFromFile, which picks a language,
 * may drop some flags for large files, and gathers scopes from the parser's compilation unit, from
 * script functions and variables, or from the IDE code model as a fallback. Each scope is filtered
 * by the accessibility settings and handed to AddMaintenanceItem. The running and cancelled fields
 * are shared by all these calls, so a Cancel stops the inner scope loops and then the outer file
 * loops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Text.Editor;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Core.Wrappers;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.DocumentationMaintenance;
using TalreLio.Refactoring.Utils;
using Languages = TalreLio.CodeObjectModel.Reflection.Languages;
using IParserService = TalreLio.CodeObjectModel.Reflection.IParserService;
using IPropertyService = TalreLio.CodeObjectModel.Reflection.IPropertyService;


namespace DocumentationMaintenance
{
	/// <summary>
	/// Instances look themselves up in ServiceManager. Only the instance that ServiceManager
	/// returns clears its own cancel request when a file starts, and CanRunMaintenance reads the
	/// running state from that instance.
	/// </summary>
	internal class DocumentationMaintenanceService : AbstractService
	{
		internal const bool TraceEnabled = false;
		/// <summary>
		/// True while CollectFromFile is working on a file and reset in its finally block;
		/// CanRunMaintenance refuses to start while the registered service reports it.
		/// </summary>
		bool running;
		/// <summary>
		/// Stored and returned only by the two IsSuspended overloads.
		/// </summary>
		bool suspended;
		/// <summary>
		/// Raised by Cancel and polled between files, scopes and script variables; any loop that
		/// sees it returns or breaks early with what it has so far.
		/// </summary>
		bool cancelled;

		public DocumentationMaintenanceService()
		{
		}

		/// <summary>
		/// Static, so every instance and every ProjectFileContext share one buffer, with an initial
		/// capacity of 2 * 1024 * 1024 = 2,097,152 characters. CollectFromFile empties it after a
		/// file's items are collected, so the next file starts with an empty buffer.
		/// </summary>
		private static StringBuilder commentBuffer = new StringBuilder(2 * 1024 * 1024);

		/// <summary>
		/// Reads the flag; the overload that takes a bool writes it, giving a getter and setter
		/// pair as methods instead of a property.
		/// </summary>
		internal bool IsSuspended()
		{
			return suspended;
		}

		internal void IsSuspended(bool value)
		{
			suspended = value;
		}

		/// <summary>
		/// Read by CanRunMaintenance on the registered instance to stop a second run from starting.
		/// </summary>
		public bool IsRunning()
		{
			return running;
		}

		public void IsRunning(bool value)
		{
			running = value;
		}

		/// <summary>
		/// Only raises the flag and does not wait. The work stops at the next cancelled check,
		/// which is between scopes within a file or after a file returns in the CollectFrom* loops.
		/// </summary>
		internal void Cancel()
		{
			cancelled = true;
		}

		#region Help methods
		/// <summary>
		/// Runs CollectFromFile on every project file of the solution and joins the results. A null
		/// solution, or a null file list, gives null rather than an empty list.
		/// </summary>
		internal IList<DocumentationMaintenanceItem> CollectFromSolution(ISolution solution, RegionCollection regions, HolderFlags flags, IDoubleProgressMonitor monitor)
		{
			IList<DocumentationMaintenanceItem> result = null;

			if (solution != null)
			{
				List<DocumentationMaintenanceItem> items = new List<DocumentationMaintenanceItem>();
				ProjectFileListDictionary projectFiles = solution.GetAllProjectFiles();
				if (projectFiles != null)
				{
					for (int index = 0; index < projectFiles.Count; index++)
					{
						// The regions argument is not passed down, so each file is scanned in
						// full.
						IList<DocumentationMaintenanceItem> fileItems = CollectFromFile(projectFiles[index], null, flags, monitor);
						// Checked after the file returns because a cancel raised during the file
						// ends its scope loop early; breaking here keeps the partial items
						// gathered from earlier files.
						if (cancelled)
						{
							break;
						}
						if (fileItems != null)
						{
							items.AddRange(fileItems);
						}
					}
					result = items;
				}
			}

			return result;
		}

		/// <summary>
		/// Does the same as CollectFromSolution, but only for project files whose full path matches
		/// a document that is open in the IDE.
		/// </summary>
		internal IList<DocumentationMaintenanceItem> CollectFromOpenDocuments(ISolution solution, RegionCollection regions, HolderFlags flags, IDoubleProgressMonitor monitor)
		{
			IList<DocumentationMaintenanceItem> result = null;

			if (solution != null)
			{
				List<string> openDocuments = new List<string>();
				// Any failure while reading the IDE's document list is swallowed and leaves the
				// list empty. In that case no project file matches and the result is an empty
				// list, not null.
				try
				{
					var ambience = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
					if (ambience != null)
					{
						var application = ambience.ApplicationObject;
						if (application != null)
						{
							foreach (Document document in DTEWrapper.GetDocuments(application))
							{
								if (document.FullName != null)
								{
									if (!string.IsNullOrEmpty(document.FullName))
									{
										openDocuments.Add(document.FullName);
									}
								}
							}
						}
					}
				}
				catch (Exception)
				{
				}
				ProjectFileListDictionary projectFiles = solution.GetAllProjectFiles();
				if (projectFiles != null)
				{
					List<DocumentationMaintenanceItem> items = new List<DocumentationMaintenanceItem>();
					for (int index = 0; index < projectFiles.Count; index++)
					{
						IProjectFile projectFile = projectFiles[index];
						// Paths are compared ordinally and ignoring case, so a path that differs
						// from the open document's name only in letter case still matches.
						if (openDocuments.Contains(projectFile.FullName, StringComparer.OrdinalIgnoreCase))
						{
							IList<DocumentationMaintenanceItem> fileItems = CollectFromFile(projectFile, null, flags, monitor);
							if (cancelled)
							{
								break;
							}
							if (fileItems != null)
							{
								items.AddRange(fileItems);
							}
						}
					}
					result = items;
				}
			}

			return result;
		}

		/// <summary>
		/// Collects every file of one project. Unlike the solution variant, the file list is used
		/// without a null check.
		/// </summary>
		internal IList<DocumentationMaintenanceItem> CollectFromProject(IProject project, RegionCollection regions, HolderFlags flags, IDoubleProgressMonitor monitor)
		{
			IList<DocumentationMaintenanceItem> result = null;

			if (project != null)
			{
				List<DocumentationMaintenanceItem> items = new List<DocumentationMaintenanceItem>();
				ProjectFileListDictionary projectFiles = project.ProjectFiles;
				for (int index = 0; index < projectFiles.Count; index++)
				{
					IList<DocumentationMaintenanceItem> fileItems = CollectFromFile(projectFiles[index], null, flags, monitor);
					if (cancelled)
					{
						break;
					}
					if (fileItems != null)
					{
						items.AddRange(fileItems);
					}
				}
				result = items;
			}

			return result;
		}

		/// <summary>
		/// Collects the items for one file, sorted by line, or returns null when the file is
		/// skipped, has no IDE document, is in an unsupported language, or fails. This is the only
		/// method that sets and clears running.
		/// </summary>
		internal IList<DocumentationMaintenanceItem> CollectFromFile(IProjectFile projectFile, RegionCollection regions, HolderFlags flags, IDoubleProgressMonitor monitor)
		{
			var service = (DocumentationMaintenanceService)ServiceManager.Services.GetService(typeof(DocumentationMaintenanceService));
			// On the registered instance a pending cancel is cleared here, so a cancel affects
			// only the run that was active and the next file starts fresh. On any other instance
			// the flag stays set and every later call returns null straight away.
			if (cancelled)
			{
				if (service == this)
				{
					cancelled = false;
				}
			}
			if (cancelled)
			{
				return null;
			}
			// Set before the try, so the finally below always clears it, even when one of the
			// early returns is taken.
			running = true;
			try
			{
				ITextView textView = null;
				var invoker = (UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService));
				// Both calls go through the UI invoker because they touch editor state. The first
				// only makes sure the file's text document is obtained. The second captures the
				// text view in a local, which is later used to match scopes.
				invoker.InvokeOnUserInterface(new UserInvocationHandler(() => SaveDocumentIDEHelperDecorator.GetOpenedTextDocument(projectFile)));
				invoker.InvokeOnUserInterface(new UserInvocationHandler(() => textView = TextViewUtilities.GetTextView(projectFile)));
				_DTE application = null;
				var ambience = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
				if (ambience != null)
				{
					application = ambience.ApplicationObject;
				}
				// Without the IDE application object no document or code model can be reached, so
				// the file is skipped.
				if (application == null)
				{
					return null;
				}

				Document document = CodeDomHelper.GetDocumentByFile(projectFile);
				if (document == null)
				{
					return null;
				}
				// Maps the IDE's language name to a CodeLanguage. For example, a document
				// reporting "C/C++" becomes CPlusPlus. A name not handled by any branch and not in
				// ScriptLanguageNames makes the method return null.
				CodeLanguage codeLanguage;
				string language = document.Language;
				if (language == "CSharp")
				{
					codeLanguage = CodeLanguage.CSharp;
				}
				else if (language == "C/C++")
				{
					codeLanguage = CodeLanguage.CPlusPlus;
				}
				else if (language == "Basic")
				{
					codeLanguage = CodeLanguage.Basic;
				}
				else if (language == "TypeScript")
				{
					codeLanguage = CodeLanguage.Basic;
				}
				else if (Array.IndexOf(ActiveCodeDocument.ScriptLanguageNames, document.Language) >= 0)
				{
					codeLanguage = CodeLanguage.Javascript;
				}
				else
				{
					return null;
				}

				if (codeLanguage == CodeLanguage.Javascript)
				{
					// Script files that FileUtilityService judges minified are skipped and produce
					// no items.
					if (FileUtilityService.IsJSMinified(projectFile.FullName))
					{
						return null;
					}
				}

				try
				{
					// A second check, because the UI calls above can take time during which Cancel
					// may be called.
					if (cancelled)
					{
						return null;
					}

					// The context wraps the file together with the shared static buffer; every
					// generator created for this file's scopes receives it.
					ProjectFileContext context = new ProjectFileContext(projectFile, commentBuffer);

					// The trimming applies only when the caller asks for the full flag set and the
					// "ShowOnlyMissingCommentsHintsForLargeFiles" property is on, which it is by
					// default.
					if (flags == HolderFlags.AllFlags)
					{
						var propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
						if (propertyService.GetProperty("ShowOnlyMissingCommentsHintsForLargeFiles", true))
						{
							if ((flags & HolderFlags.FourthFlag) == HolderFlags.FourthFlag ||
								(flags & HolderFlags.ThirdFlag) == HolderFlags.ThirdFlag)
							{
								// The limit is 30 * 1024 = 30,720 bytes on disk. For example, a
								// 40,000-byte file loses the FourthFlag, FifthFlag and ThirdFlag
								// bits, while a 20,000-byte file keeps all of them.
								if (new FileInfo(projectFile.FullName).Length > 30 * 1024)
								{
									if ((flags & HolderFlags.FourthFlag) == HolderFlags.FourthFlag)
									{
										// XOR is used only after checking that the bit is set, so
										// here it always clears the bit and never sets it.
										// FifthFlag is dropped only together with FourthFlag.
										flags ^= HolderFlags.FourthFlag;
										if ((flags & HolderFlags.FifthFlag) == HolderFlags.FifthFlag)
										{
											flags ^= HolderFlags.FifthFlag;
										}
									}
									if ((flags & HolderFlags.ThirdFlag) == HolderFlags.ThirdFlag)
									{
										flags ^= HolderFlags.ThirdFlag;
									}
								}
							}
						}
					}

					List<DocumentationMaintenanceItem> items = new List<DocumentationMaintenanceItem>();

					ICompilationUnit compilationUnit = null;
					if (projectFile != null)
					{
						var parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
						// If the parser gives no compilation unit but the file has a Script model,
						// CollectItems still runs and uses only its script branch.
						compilationUnit = parserService.GetCompilationUnitFromProjectFile(projectFile, (Languages)7);
						if (compilationUnit != null || projectFile.Script != null)
						{
							CollectItems(projectFile, textView, compilationUnit, codeLanguage, items, regions, flags, context, monitor);
						}
					}

					// The IDE code model is the fallback, used only when the parser produced no
					// compilation unit and no items were found. A document without a project item
					// or file code model gives null here.
					if (items.Count == 0 && compilationUnit == null)
					{
						if (document.ProjectItem == null)
						{
							return null;
						}
						if (document.ProjectItem.FileCodeModel == null)
						{
							return null;
						}

						CodeElements codeElements = document.ProjectItem.FileCodeModel.CodeElements;
						CollectItems(projectFile, codeElements, codeLanguage, items, regions, flags, context, monitor);
					}

					// Emptied only on this success path; the buffer is static and must not carry
					// text into the next file.
					commentBuffer.Length = 0;

					// Scopes are visited in reverse order and can come from several sources, so
					// the final list is ordered here by item line. LINQ orderby is stable, so
					// items on the same line keep the order in which they were added.
					return
					(from item in items
					 orderby item.Line
					 select item).ToList();
				}
				catch (Exception ex)
				{
					// Exceptions in the collection phase are logged and the method returns null
					// after the finally block runs.
					UnhandledExceptionManager.LogExceptionHandler("DocumentationMaintenanceService.Run: ", ex);
				}
			}
			finally
			{
				running = false;
			}

			return null;
		}

		/// <summary>
		/// Returns false when no property service is registered; otherwise returns the
		/// "ShowDocumentationHintsInEditor" setting, which defaults to false.
		/// </summary>
		internal static bool IsEditorHintEnabled()
		{
			IPropertyService property = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
			if (property != null)
			{
				return property.GetProperty("ShowDocumentationHintsInEditor", false);
			}
			return false;
		}

		/// <summary>
		/// A run is allowed only when the project service, the rule service and this service are
		/// all registered and the registered instance is not running.
		/// </summary>
		internal static bool CanRunMaintenance()
		{
			if (ServiceManager.Services.GetService(typeof(IProjectService)) == null)
			{
				return false;
			}
			if (ServiceManager.Services.GetService(typeof(RuleService)) == null)
			{
				return false;
			}

			var service = (DocumentationMaintenanceService)ServiceManager.Services.GetService(typeof(DocumentationMaintenanceService));
			if (service == null || service.IsRunning())
			{
				return false;
			}

			return true;
		}
		#endregion

		/// <summary>
		/// If LookupTables.IsReady throws FileNotFoundException, the editor hints setting is
		/// switched off so hints are not shown. Any other exception is only logged and the setting
		/// stays as it is.
		/// </summary>
		public override void InitializeService()
		{
			try
			{
				LookupTables.IsReady();
			}
			catch (FileNotFoundException)
			{
				IPropertyService property = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
				if (property.GetProperty("ShowDocumentationHintsInEditor", false) == true)
				{
					// The value is written as the string bool.FalseString, and GetProperty with a
					// bool default reads it back as false.
					property.SetProperty("ShowDocumentationHintsInEditor", bool.FalseString);
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("DocumentationMaintenanceService->InitializeService", ex);
			}
		}

		/// <summary>
		/// Clears the shared worker-pool cache and removes every adornment, logging any failure so
		/// that unloading continues.
		/// </summary>
		public override void UnloadService()
		{
			try
			{
				DocumentationMaintenanceWorkersPool.Instance().ClearCache();
				AdornmentManager.Instance().ClearAll();
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("DocumentationMaintenanceService->UnloadService", ex);
			}
		}


		/// <summary>
		/// Gathers scopes from the parsed compilation unit, either for the whole file or for the
		/// given regions, and from the file's script model. Each scope is then sent to
		/// AddMaintenanceItem. The compilation-unit part needs the unit to belong to a project.
		/// </summary>
		void CollectItems(IProjectFile projectFile, ITextView textView, ICompilationUnit compilationUnit, CodeLanguage codeLanguage, IList<DocumentationMaintenanceItem> items, RegionCollection regions, HolderFlags flags, ProjectFileContext context, IDoubleProgressMonitor monitor)
		{
			IPropertyService property = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
			// The defaults matter: only public scopes are checked for missing comments unless
			// settings say otherwise, while the sync check covers public and inherited scopes.
			bool missingPublic = property.GetProperty("FindMissingDocumentationPublic", true);
			bool missingInternal = property.GetProperty("FindMissingDocumentationInternal", false);
			bool missingProtected = property.GetProperty("FindMissingDocumentationProtected", false);
			bool missingPrivate = property.GetProperty("FindMissingDocumentationPrivate", false);
			bool missingInherited = property.GetProperty("FindMissingDocumentationInherited", false);

			bool syncPublic = property.GetProperty("SyncWithMemberSignaturePublic", true);
			bool syncInternal = property.GetProperty("SyncWithMemberSignatureInternal", false);
			bool syncProtected = property.GetProperty("SyncWithMemberSignatureProtected", false);
			bool syncPrivate = property.GetProperty("SyncWithMemberSignaturePrivate", false);
			bool syncInherited = property.GetProperty("SyncWithMemberSignatureInherited", true);

			if (compilationUnit != null)
			{
				if (compilationUnit.Project != null)
				{
					// A SortedDictionary ordered by RegionComparer works as a set. Two scopes that
					// compare as equal by region count as one key, and the later one is not added.
					SortedDictionary<IScope, IScope> scopes = new SortedDictionary<IScope, IScope>(new RegionComparer<IScope>());

					// With no regions, the whole file is scanned: every type declared in this file
					// with its members, plus every namespace declaration except the global
					// namespace.
					if (regions == null)
					{
						ClassBaseCollection types = compilationUnit.TypesTable;
						if (types != null)
						{
							for (int index = types.Count - 1; index >= 0; index--)
							{
								IClassBase type = types[index];

								// Type parameters are entries in the types table but never become
								// scopes.
								if (!(type is ITypeParameter))
								{
									ITypeDeclaration declaration = type.TypeDeclarations[compilationUnit.ProjectFile.FullName];
									if (!scopes.ContainsKey(declaration))
									{
										scopes[declaration] = declaration;
									}

									AddTypeMembers(projectFile, type, scopes, codeLanguage);
								}
							}
						}

						IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
						NamespaceDeclarationCollection namespaces = compilationUnit.NamespaceDeclarations;
						if (namespaces != null)
						{
							for (int index = namespaces.Count - 1; index >= 0; index--)
							{
								INamespaceDeclaration namespaceDeclaration = namespaces[index];

								// The global namespace is compared by name, ordinally and ignoring
								// case, and left out because it has no declaration to document.
								if (string.Compare(namespaceDeclaration.FullyQualifiedName, parserService.GlobalNamespace, StringComparison.OrdinalIgnoreCase) != 0)
								{
									if (!scopes.ContainsKey(namespaceDeclaration))
									{
										scopes[namespaceDeclaration] = namespaceDeclaration;
									}
								}
							}
						}
					}
					else
					{
						// With regions, only the scopes that GetScopesInRegion finds in each
						// region are used. Found types, members, enum members and namespaces are
						// added once each.
						IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
						for (int index = 0; index < regions.Count; index++)
						{
							IRegion region = regions[index];
							// Passing true also returns the owners of XML comments found in the
							// region, so selecting only a comment still finds the member it
							// documents.
							object[] found = GetScopesInRegion(compilationUnit.ProjectFile, region.StartLine, region.StartColumn, region.EndLine, region.EndColumn, true);
							if (found != null)
							{
								foreach (object item in found)
								{
									if (item is IClassBase)
									{
										if (item is ITypeParameter)
										{
											continue;
										}
										ITypeDeclaration declaration = (item as IClassBase).TypeDeclarations[compilationUnit.ProjectFile.FullName];
										if (!scopes.ContainsKey(declaration))
										{
											// The caller's region object is changed: its end moves
											// to the end of the found declaration's identifier.
											// The same is done for namespaces, enum members and
											// members below, so the regions the caller passed in
											// are extended.
											region.EndLine = declaration.DeclarationIdentifier.Region.EndLine;
											region.EndColumn = declaration.DeclarationIdentifier.Region.EndColumn;
											scopes[declaration] = declaration;
										}
									}
									else if (item is INamespaceDeclaration)
									{
										INamespaceDeclaration namespaceDeclaration = item as INamespaceDeclaration;
										if (string.Compare(namespaceDeclaration.FullyQualifiedName, parserService.GlobalNamespace, StringComparison.OrdinalIgnoreCase) != 0)
										{
											if (scopes.ContainsKey(namespaceDeclaration))
											{
												continue;
											}
											region.EndLine = namespaceDeclaration.DeclarationIdentifiers.LastItem.Region.EndLine;
											region.EndColumn = namespaceDeclaration.DeclarationIdentifiers.LastItem.Region.EndColumn;
											scopes[namespaceDeclaration] = namespaceDeclaration;
											continue;
										}
									}
									else if (item is IEnumMember)
									{
										IEnumMember enumMember = item as IEnumMember;
										if (!scopes.ContainsKey(enumMember))
										{
											// The end comes from the declaration region if there
											// is one; otherwise from the last identifier, but only
											// if the identifier list is not empty; otherwise the
											// region's end is left unchanged.
											if (enumMember.DeclarationRegion != null)
											{
												region.EndLine = enumMember.DeclarationRegion.EndLine;
												region.EndColumn = enumMember.DeclarationRegion.EndColumn;
											}
											else if (enumMember.Identifiers != null)
											{
												if (enumMember.Identifiers.Count > 0)
												{
													region.EndLine = enumMember.Identifiers.LastItem.Region.EndLine;
													region.EndColumn = enumMember.Identifiers.LastItem.Region.EndColumn;
												}
											}
											scopes[enumMember] = enumMember;
										}
									}
									else if (item is IMember)
									{
										IMember member = item as IMember;
										// Members marked Generated are skipped in both branches;
										// AddTypeMembers uses the same rule.
										if ((member.Modifiers & MemberModifiers.Generated) ==
											MemberModifiers.Generated)
										{
											continue;
										}
										// Script constructors are never listed as scopes, matching
										// AddTypeMembers.
										if (codeLanguage == CodeLanguage.Javascript && member is IMethod)
										{
											if ((member as IMethod).IsConstructor)
											{
												continue;
											}
										}
										if (!scopes.ContainsKey(member))
										{
											if (member.DeclarationRegion != null)
											{
												region.EndLine = member.DeclarationRegion.EndLine;
												region.EndColumn = member.DeclarationRegion.EndColumn;
											}
											else
											{
												region.EndLine = member.Region.EndLine;
												region.EndColumn = member.Region.EndColumn;
											}
											scopes[member] = member;
										}
									}
									else if (item is ITypeDeclaration)
									{
										ITypeDeclaration typeDeclaration = item as ITypeDeclaration;
										if (!scopes.ContainsKey(typeDeclaration))
										{
											region.EndLine = typeDeclaration.DeclarationIdentifier.Region.EndLine;
											region.EndColumn = typeDeclaration.DeclarationIdentifier.Region.EndColumn;
											scopes[typeDeclaration] = typeDeclaration;
										}
									}
								}
							}
						}
					}

					// The list holds the scopes in comparer order, so the reverse loop below
					// visits them from the last region to the first.
					List<IScope> scopeList = new List<IScope>();
					foreach (IScope scope in scopes.Values)
					{
						scopeList.Add(scope);
					}

					if (cancelled)
					{
						return;
					}
					Hashtable commentedScopes = new Hashtable();
					// Collecting the commented scopes once is done only with FirstFlag and when
					// the whole file is scanned or more than 10 scopes were found. For example, 11
					// scopes in a region use the table, while 3 scopes each create a generator in
					// AddMaintenanceItem instead.
					if ((regions == null || regions.Count == 0 || scopeList.Count > 10) &&
						(flags & HolderFlags.FirstFlag) == HolderFlags.FirstFlag)
					{
						CollectCommentedScopes(compilationUnit, commentedScopes);
					}

					int count = scopeList.Count;
					int progress = 0;
					if (monitor != null)
					{
						// The monitor receives one step per scope and is closed in the finally
						// block, even when a cancel returns from inside the loop.
						progress = monitor.BeginProgress(count);
					}
					try
					{
						int worked = 0;
						for (int index = count - 1; index >= 0; index--)
						{
							if (cancelled)
							{
								return;
							}
							IScope scope = scopeList[index];
							if (monitor != null)
							{
								monitor.Worked(progress, ++worked);
							}

							bool matchMissing = false;
							bool matchSync = false;

							// matchMissing becomes true when the scope's accessibility is not
							// among the enabled "FindMissingDocumentation" settings. It is passed
							// as skipMissing. For example, a private member with only the public
							// setting on is skipped for the missing check.
							if ((flags & HolderFlags.FirstFlag) == HolderFlags.FirstFlag ||
								(flags & HolderFlags.SecondFlag) == HolderFlags.SecondFlag)
							{
								if (!MatchesAccessibility(scope, codeLanguage, missingPublic, missingInternal, missingProtected, missingPrivate, missingInherited))
								{
									matchMissing = true;
								}
							}

							// matchSync works the same way against the "SyncWithMemberSignature"
							// settings and is passed as skipSync.
							if ((flags & HolderFlags.ThirdFlag) == HolderFlags.ThirdFlag)
							{
								if (!MatchesAccessibility(scope, codeLanguage, syncPublic, syncInternal, syncProtected, syncPrivate, syncInherited))
								{
									matchSync = true;
								}
							}

							AddMaintenanceItem(projectFile, textView, compilationUnit, context, scope, codeLanguage, items, flags, missingInherited, matchMissing, matchSync, false, commentedScopes);
						}
					}
					finally
					{
						if (monitor != null)
						{
							monitor.Done(progress);
						}
					}
				}
			}

			// The script branch runs whether or not a compilation unit was present, so a file with
			// both can get items from both.
			if (projectFile != null)
			{
				if (projectFile.Script != null)
				{
					RegionComparer<IScope> comparer = new RegionComparer<IScope>();
					SortedDictionary<IScope, IScope> scopes = new SortedDictionary<IScope, IScope>(comparer);
					// Functions are added recursively with their inner functions. Variables are
					// added below; a variable that compares as equal to an existing key replaces
					// its value.
					AddScriptFunctions(scopes, projectFile.Script.Functions);

					ScriptVariableCollection variables = projectFile.Script.Variables;
					if (variables != null)
					{
						for (int count = variables.Count, index = 0; index < count; index++)
						{
							if (cancelled)
							{
								return;
							}
							IScriptVariable variable = variables[index];
							scopes[variable] = variable;
						}
					}

					List<IScope> scopeList = new List<IScope>();
					foreach (IScope scope in scopes.Values)
					{
						scopeList.Add(scope);
					}
					// Script scopes are never filtered by accessibility. The missing and sync
					// checks are not skipped, and there is no commented-scopes table, so each
					// scope creates a generator.
					scopeList.Sort(comparer);

					int progress = 0;
					if (monitor != null)
					{
						progress = monitor.BeginProgress(scopeList.Count);
					}
					try
					{
						int worked = 0;
						for (int index = scopeList.Count - 1; index >= 0; index--)
						{
							if (cancelled)
							{
								return;
							}
							if (monitor != null)
							{
								monitor.Worked(progress, ++worked);
							}
							AddMaintenanceItem(projectFile, textView, null, context, scopeList[index], codeLanguage, items, flags, missingInherited, false, false, false, null);
						}
					}
					finally
					{
						if (monitor != null)
						{
							monitor.Done(progress);
						}
					}
				}
			}
		}

		/// <summary>
		/// Records the parent of every XML comment in the unit as a key with a null value.
		/// AddMaintenanceItem treats a scope as missing its comment when it is not a key here.
		/// </summary>
		void CollectCommentedScopes(ICompilationUnit compilationUnit, Hashtable commentedScopes)
		{
			if (compilationUnit != null)
			{
				if (compilationUnit.XmlComments != null)
				{
					for (int index = 0; index < compilationUnit.XmlComments.Count; index++)
					{
						IComment comment = compilationUnit.XmlComments[index];
						if (comment != null)
						{
							if (comment.Parent != null)
							{
								if (!commentedScopes.ContainsKey(comment.Parent))
								{
									commentedScopes[comment.Parent] = null;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Fallback that walks the IDE code model when no compilation unit exists. It applies the
		/// same accessibility settings and skip rules as the parser branch, but with no text view,
		/// no compilation unit and no commented-scopes table.
		/// </summary>
		void CollectItems(IProjectFile projectFile, CodeElements codeElements, CodeLanguage codeLanguage, IList<DocumentationMaintenanceItem> items, RegionCollection regions, HolderFlags flags, ProjectFileContext context, IDoubleProgressMonitor monitor)
		{
			if (codeElements != null)
			{
				IPropertyService property = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
				bool missingPublic = property.GetProperty("FindMissingDocumentationPublic", true);
				bool missingInternal = property.GetProperty("FindMissingDocumentationInternal", false);
				bool missingProtected = property.GetProperty("FindMissingDocumentationProtected", false);
				bool missingPrivate = property.GetProperty("FindMissingDocumentationPrivate", false);
				bool missingInherited = property.GetProperty("FindMissingDocumentationInherited", false);

				bool syncPublic = property.GetProperty("SyncWithMemberSignaturePublic", true);
				bool syncInternal = property.GetProperty("SyncWithMemberSignatureInternal", false);
				bool syncProtected = property.GetProperty("SyncWithMemberSignatureProtected", false);
				bool syncPrivate = property.GetProperty("SyncWithMemberSignaturePrivate", false);
				bool syncInherited = property.GetProperty("SyncWithMemberSignatureInherited", true);

				// The elements are walked from last to first, checking for a cancel before each
				// one.
				List<CodeElement> elements = CodeDomHelper.GetCodeElementList(projectFile, codeElements);
				if (elements != null)
				{
					for (int index = elements.Count - 1; index >= 0; index--)
					{
						if (cancelled)
						{
							return;
						}
						CodeElement element = elements[index];
						// Namespaces, interfaces, enums, classes and structs recurse into their
						// members first. The container element itself is then checked like any
						// other element.
						CodeNamespace codeNamespace = element as CodeNamespace;
						if (codeNamespace != null)
						{
							CollectItems(projectFile, codeNamespace.Members, codeLanguage, items, regions, flags, context, monitor);
						}

						CodeInterface2 codeInterface = element as CodeInterface2;
						if (codeInterface != null)
						{
							CollectItems(projectFile, codeInterface.Members, codeLanguage, items, regions, flags, context, monitor);
						}

						CodeEnum codeEnum = element as CodeEnum;
						if (codeEnum != null)
						{
							CollectItems(projectFile, codeEnum.Members, codeLanguage, items, regions, flags, context, monitor);
						}

						CodeClass2 codeClass = element as CodeClass2;
						if (codeClass != null)
						{
							CollectItems(projectFile, codeClass.Members, codeLanguage, items, regions, flags, context, monitor);
						}

						CodeStruct2 codeStruct = element as CodeStruct2;
						if (codeStruct != null)
						{
							CollectItems(projectFile, codeStruct.Members, codeLanguage, items, regions, flags, context, monitor);
						}

						bool matchMissing = false;
						bool matchSync = false;

						if ((flags & HolderFlags.FirstFlag) == HolderFlags.FirstFlag ||
							(flags & HolderFlags.SecondFlag) == HolderFlags.SecondFlag)
						{
							if (!MatchesAccessibility(element, codeLanguage, missingPublic, missingInternal, missingProtected, missingPrivate, missingInherited))
							{
								matchMissing = true;
							}
						}

						if ((flags & HolderFlags.ThirdFlag) == HolderFlags.ThirdFlag)
						{
							if (!MatchesAccessibility(element, codeLanguage, syncPublic, syncInternal, syncProtected, syncPrivate, syncInherited))
							{
								matchSync = true;
							}
						}
						// The regions argument only passes through the recursion and does not
						// limit which elements are checked.
						AddMaintenanceItem(projectFile, null, null, context, element, codeLanguage, items, flags, missingInherited, matchMissing, matchSync, false, null);
					}
				}
			}
		}

		/// <summary>
		/// Adds to scopes the type's declaration in this file, its members that live in this file,
		/// and, recursively, the same for nested types declared in this file. Types not declared in
		/// this file add nothing.
		/// </summary>
		protected internal void AddTypeMembers(IProjectFile projectFile, IClassBase classBase, SortedDictionary<IScope, IScope> scopes, CodeLanguage codeLanguage)
		{
			ITypeDeclaration declaration = null;
			if (classBase.TypeDeclarations != null)
			{
				if (classBase.TypeDeclarations.Count > 0)
				{
					if (classBase.TypeDeclarations.Contains(projectFile.FullName))
					{
						declaration = classBase.TypeDeclarations[projectFile.FullName];
					}
				}
			}

			if (declaration != null)
			{
				IClassInterface classInterface = classBase as IClassInterface;
				if (classInterface != null)
				{
					// Members declared in other files of the same type are filtered out; this
					// matters for types split across several files.
					MemberCollection members = GetMembersInFile(projectFile, classInterface.InnerMembers);
					if (members != null)
					{
						if (members.Count > 0)
						{
							for (int index = 0; index < members.Count; index++)
							{
								IMember member = members[index];
								if ((member.Modifiers & MemberModifiers.Generated) !=
									MemberModifiers.Generated)
								{
									// A member is kept unless the language is Javascript and the
									// member is a constructor method.
									if (codeLanguage != CodeLanguage.Javascript ||
										!(member is IMethod) ||
										!(member as IMethod).IsConstructor)
									{
										if (!scopes.ContainsKey(member))
										{
											scopes[member] = member;
										}
									}
								}
							}
						}
					}

					ClassBaseCollection innerTypes = classInterface.InnerTypeMembers;
					if (innerTypes != null)
					{
						innerTypes = GetClassesInFile(projectFile, innerTypes);
						for (int count = innerTypes.Count, index = 0; index < count; index++)
						{
							IClassBase innerType = innerTypes[index];
							if (innerType.TypeDeclarations != null)
							{
								if (innerType.TypeDeclarations.Count > 0)
								{
									if (innerType.TypeDeclarations.Contains(projectFile.FullName))
									{
										AddTypeMembers(projectFile, innerType, scopes, codeLanguage);
									}
								}
							}
						}
					}
				}
				else
				{
					// Enums contribute their members without the Generated or constructor filters.
					IEnum enumType = classBase as IEnum;
					if (enumType != null)
					{
						if (enumType.Members != null)
						{
							if (enumType.Members.Count > 0)
							{
								for (int index = 0; index < enumType.Members.Count; index++)
								{
									IMember enumMember = enumType.Members[index];
									if (!scopes.ContainsKey(enumMember))
									{
										scopes[enumType.Members[index]] = enumMember;
									}
								}
							}
						}
					}
				}

				// For Javascript the type declaration itself is not added; only its members are.
				if (codeLanguage != CodeLanguage.Javascript)
				{
					if (!scopes.ContainsKey(declaration))
					{
						scopes[declaration] = declaration;
					}
				}
			}
		}

		/// <summary>
		/// Returns the members whose project file path equals this file's path, compared ignoring
		/// case with the current culture. The loop runs backward, so the result lists members in
		/// reverse order.
		/// </summary>
		MemberCollection GetMembersInFile(IProjectFile projectFile, MemberCollection members)
		{
			MemberCollection result = new MemberCollection();
			for (int index = members.Count - 1; index >= 0; index--)
			{
				IMember member = members[index];
				if (member.ProjectFile != null)
				{
					if (string.Compare(member.ProjectFile.FullName, projectFile.FullName, StringComparison.CurrentCultureIgnoreCase) ==
						0)
					{
						result.Add(member);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Keeps the types that have a declaration in this file, also in reverse order. The
		/// nested-type loop in AddTypeMembers still checks each declaration again before recursing.
		/// </summary>
		ClassBaseCollection GetClassesInFile(IProjectFile projectFile, ClassBaseCollection classes)
		{
			ClassBaseCollection result = new ClassBaseCollection();
			for (int index = classes.Count - 1; index >= 0; index--)
			{
				IClassBase classBase = classes[index];
				if (classBase.TypeDeclarations != null)
				{
					if (classBase.TypeDeclarations.Count > 0)
					{
						if (classBase.TypeDeclarations.Contains(projectFile.FullName))
						{
							result.Add(classBase);
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Adds each function and then its inner functions recursively, so nested functions at any
		/// depth become scopes of their own.
		/// </summary>
		void AddScriptFunctions(SortedDictionary<IScope, IScope> scopes, ScriptFunctionCollection functions)
		{
			if (functions != null)
			{
				for (int count = functions.Count, index = 0; index < count; index++)
				{
					IScriptFunction function = functions[index];
					if (!scopes.ContainsKey(function))
					{
						scopes[function] = function;
					}

					if (function.InnerFunctions != null)
					{
						if (function.InnerFunctions.Count > 0)
						{
							AddScriptFunctions(scopes, function.InnerFunctions);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns true when the scope's access matches one of the enabled checks. If
		/// checkInherited is on, any scope with readable access matches. For example, a private
		/// member with checkPublic and checkInherited on still matches through checkInherited.
		/// </summary>
		bool MatchesAccessibility(object scope, CodeLanguage codeLanguage, bool checkPublic, bool checkInternal, bool checkProtected, bool checkPrivate, bool checkInherited)
		{
			// Namespaces never match, so the callers set their skip flag and namespaces never get
			// missing or sync items; only the default check can still reach them.
			if (scope is INamespaceDeclaration)
			{
				return false;
			}

			IDecoration decoration = scope as IDecoration;
			if (decoration == null)
			{
				// A type declaration without its own decoration uses the decoration of the class
				// it belongs to.
				ITypeDeclaration type = scope as ITypeDeclaration;
				if (type != null)
				{
					decoration = type.Parent as IClassBase;
				}
			}

			if (decoration != null)
			{
				if (checkPublic)
				{
					if (decoration.IsPublic)
					{
						return true;
					}
				}
				if (checkInternal)
				{
					// ProtectedInternal matches both the internal check and the protected check.
					if (decoration.IsInternal || decoration.IsProtectedInternal)
					{
						return true;
					}
				}
				if (checkProtected)
				{
					if (decoration.IsProtected || decoration.IsProtectedInternal)
					{
						return true;
					}
				}
				if (checkPrivate)
				{
					if (decoration.IsPrivate)
					{
						return true;
					}
				}
				if (checkInherited)
				{
					return true;
				}
			}
			else if (scope is IScriptFunction || scope is IScriptVariable)
			{
				// Script functions and variables match only when the public check is on.
				if (checkPublic)
				{
					return true;
				}
			}
			else
			{
				try
				{
					// Code model elements are read through reflection on their Access property and
					// converted from vsCMAccess. An element without that property, or one that
					// throws, does not match.
					object access = ReflectionUtility.GetProperty("Access", scope);
					if (access != null)
					{
						MemberModifiers modifiers = CodeDomHelper.ToMemberModifiers((vsCMAccess)access);
						if (checkPublic)
						{
							if ((modifiers & MemberModifiers.Public) == MemberModifiers.Public)
							{
								return true;
							}
						}
						if (checkInternal)
						{
							if ((modifiers & MemberModifiers.Internal) == MemberModifiers.Internal)
							{
								return true;
							}
						}
						if (checkProtected)
						{
							if ((modifiers & MemberModifiers.Protected) == MemberModifiers.Protected)
							{
								return true;
							}
						}
						if (checkPrivate)
						{
							if ((modifiers & MemberModifiers.Private) == MemberModifiers.Private)
							{
								return true;
							}
						}
						if (checkInherited)
						{
							return true;
						}
					}
				}
				catch (Exception)
				{
				}
			}
			return false;
		}

		/// <summary>
		/// Builds at most one item for the scope and adds it to items when a check matches. The
		/// missing check adds FirstFlag. The default check adds FourthFlag, plus FifthFlag when the
		/// item is also edit-marked. The sync check adds ThirdFlag. Once an item has FirstFlag, the
		/// default and sync checks are skipped. A null generator ends the call.
		/// </summary>
		void AddMaintenanceItem(IProjectFile projectFile, ITextView textView, ICompilationUnit compilationUnit, ProjectFileContext context, object scope, CodeLanguage codeLanguage, IList<DocumentationMaintenanceItem> items, HolderFlags flags, bool inherited, bool skipMissing, bool skipSync, bool skipDefault, Hashtable commentedScopes)
		{
			CommentGeneratorBase generator = null;
			DocumentationMaintenanceItem item = null;

			if ((flags & HolderFlags.FirstFlag) == HolderFlags.FirstFlag ||
				(flags & HolderFlags.SecondFlag) == HolderFlags.SecondFlag)
			{
				if (!skipMissing)
				{
					// The missing check runs only when there is no compilation unit, or when the
					// unit has no comment region for this scope.
					if (compilationUnit == null || !CommentGeneratorBase.HasCommentRegion(compilationUnit, scope))
					{
						bool isMissing = false;
						// With the table, any scope absent from it counts as missing. Without it,
						// a generator is built and the scope counts as missing only when the
						// generator's generated comment is empty.
						if (commentedScopes != null)
						{
							if (!commentedScopes.ContainsKey(scope))
							{
								isMissing = true;
							}
						}
						else
						{
							generator = CodeElementFactory.CreateCodeElement(context, scope, null, codeLanguage, false, true);
							isMissing = generator != null && string.IsNullOrEmpty(generator.GeneratedComment);
						}
						if (isMissing)
						{
							if (item == null)
							{
								generator = CodeElementFactory.CreateCodeElement(context, scope, null, codeLanguage, false, true);
								if (generator == null)
								{
									return;
								}
								item = new DocumentationMaintenanceItem(projectFile, generator);
							}
							if (item.MatchScope(textView, scope, codeLanguage))
							{
								// When inherited scopes are checked and the generator has
								// non-empty default text, SecondFlag is added together with
								// FirstFlag.
								if (inherited && !string.IsNullOrEmpty(generator.DefaultText()))
								{
									item.AddMatchFlags(HolderFlags.FirstFlag | HolderFlags.SecondFlag);
								}
								else
								{
									item.AddMatchFlags(HolderFlags.FirstFlag);
								}
								items.Add(item);
							}
						}
					}
				}
			}

			// The default check is skipped when skipDefault is set. Every caller here passes
			// false.
			if (!skipDefault && (flags & HolderFlags.FourthFlag) == HolderFlags.FourthFlag)
			{
				if (item == null)
				{
					// Generators built for the default and sync checks pass false as the last
					// argument, where the missing check passed true.
					generator = CodeElementFactory.CreateCodeElement(context, scope, null, codeLanguage, false, false);
					if (generator == null)
					{
						return;
					}
					item = new DocumentationMaintenanceItem(projectFile, generator);
				}
				if ((item.GetMatchFlags() & HolderFlags.FirstFlag) != HolderFlags.FirstFlag)
				{
					if (item.MatchDefault(scope))
					{
						if (item.MatchMarkEdited())
						{
							item.AddMatchFlags(HolderFlags.FourthFlag | HolderFlags.FifthFlag);
						}
						else
						{
							item.AddMatchFlags(HolderFlags.FourthFlag);
						}

						items.Add(item);
					}
				}
			}

			// The sync check shares the item built by the default check, so a scope that matches
			// both gets FourthFlag and ThirdFlag on the same item.
			if (!skipSync && (flags & HolderFlags.ThirdFlag) == HolderFlags.ThirdFlag)
			{
				if (item == null)
				{
					generator = CodeElementFactory.CreateCodeElement(context, scope, null, codeLanguage, false, false);
					if (generator == null)
					{
						return;
					}
					item = new DocumentationMaintenanceItem(projectFile, generator);
				}
				if ((item.GetMatchFlags() & HolderFlags.FirstFlag) != HolderFlags.FirstFlag)
				{
					if (item.MatchSync(scope))
					{
						item.AddMatchFlags(HolderFlags.ThirdFlag);

						items.Add(item);
					}
				}
			}
		}

		Hashtable CreateProjectProperties(IProjectFile projectFile)
		{
			Hashtable properties = new Hashtable();
			if (projectFile != null)
			{
				properties["DestinationFilePath"] = projectFile.FullName;
				if (projectFile.Project != null)
				{
					properties["AssemblyName"] = projectFile.Project.Name;
					string value = projectFile.Project.GetProperty("AssemblyVersion") as string;
					if (value == null)
					{
						value = projectFile.Project.GetProperty("AssemblyVersion") as string;
					}
					properties["AssemblyVersion"] = value ??
													string.Empty;
					value = projectFile.Project.GetProperty("Copyright") as string;
					properties["AssemblyCopyright"] = value ??
													  string.Empty;
					value = projectFile.Project.GetProperty("Company") as string;
					properties["AssemblyCompany"] = value ??
													string.Empty;
				}
			}

			return properties;
		}

		#region Searcher

		/// <summary>
		/// Collects, without duplicates, the types and members whose regions fall in the given span
		/// and, when asked, the owners of nearby XML comments. Any failure is logged and whatever
		/// was found before it is still returned; with nothing found the result is an empty array.
		/// </summary>
		public object[] GetScopesInRegion(IProjectFile projectFile, int startLine, int startColumn, int endLine, int endColumn, bool includeComments)
		{
			Dictionary<object, string> dictionary = new Dictionary<object, string>();
			if (projectFile != null)
			{
				try
				{
					var parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
					ICompilationUnit compilationUnit = parserService.GetCompilationUnitFromProjectFile(projectFile);
					if (compilationUnit != null)
					{
						// The region is built with -1 in the two extra positions, next to the
						// start and end line and column.
						IRegion region = parserService.CreateRegion(startLine, startColumn, -1, endLine, endColumn, -1);
						ClassBaseCollection types = compilationUnit.TypesTable.SearchByRegion(projectFile, region);
						if (types != null)
						{
							for (int count = types.Count, index = 0; index < count; index++)
							{
								if (!dictionary.ContainsKey(types[index]))
								{
									dictionary[types[index]] = null;
								}
							}
						}
						MemberCollection members = compilationUnit.TypeMembersTable.SearchByRegion(projectFile.FullName, region);
						if (members != null)
						{
							for (int count = members.Count, index = 0; index < count; index++)
							{
								if (!dictionary.ContainsKey(members[index]))
								{
									dictionary[members[index]] = null;
								}
							}
						}
						if (includeComments)
						{
							if (compilationUnit.XmlComments != null)
							{
								// Comments are searched by the whole region first, then at the
								// start point, then at the end point. A caret inside a comment
								// therefore still finds its owner when the region search returns
								// nothing.
								CommentCollection comments = compilationUnit.XmlComments.SearchByRegion(region);
								if (comments == null || comments.Count == 0)
								{
									comments = compilationUnit.XmlComments.SearchByLineColumn(region.StartLine, region.StartColumn);
									if (comments == null || comments.Count == 0)
									{
										comments = compilationUnit.XmlComments.SearchByLineColumn(region.EndLine, region.EndColumn);
									}
								}
								if (comments != null)
								{
									for (int index = 0; index < comments.Count; index++)
									{
										IComment comment = comments[index];
										if (comment.Parent != null)
										{
											if (!dictionary.ContainsKey(comment.Parent))
											{
												dictionary[comment.Parent] = null;
											}
										}
									}
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
				}
			}
			// The keys are copied into a plain array; the null values were only placeholders so
			// the dictionary could work as a set.
			object[] result = new object[dictionary.Keys.Count];
			int position = 0;
			foreach (object current in dictionary.Keys)
			{
				result[position++] = current;
			}
			return result;
		}

		#endregion

		/// <summary>
		/// Orders scopes by source region for the sorted sets used above. Type declarations are
		/// compared by the region of their identifier, so a type sorts by its name rather than by
		/// its whole body.
		/// </summary>
		private class RegionComparer<T> : IComparer<T> where T : IScope
		{
			public RegionComparer()
			{
			}

			#region IComparer<T> Members
			/// <summary>
			/// Null scopes and null regions are logged and sort first. If both arguments are null,
			/// the first null check decides and returns -1.
			/// </summary>
			public int Compare(T member1, T member2)
			{
				if (member1 == null)
				{
					UnhandledExceptionManager.LogHandler("MemberComparer<T>->member1 is NULL");
					return -1;
				}
				if (member2 == null)
				{
					UnhandledExceptionManager.LogHandler("MemberComparer<T>->member2 is NULL");
					return 1;
				}

				// If a type declaration has no identifier, its full region is used.
				IRegion region1 = member1.Region;
				if (member1 is ITypeDeclaration)
				{
					if ((member1 as ITypeDeclaration).DeclarationIdentifier != null)
					{
						region1 = (member1 as ITypeDeclaration).DeclarationIdentifier.Region;
					}
				}

				IRegion region2 = member2.Region;
				if (member2 is ITypeDeclaration)
				{
					if ((member2 as ITypeDeclaration).DeclarationIdentifier != null)
					{
						region2 = (member2 as ITypeDeclaration).DeclarationIdentifier.Region;
					}
				}

				if (region1 == null)
				{
					UnhandledExceptionManager.LogHandler("MemberComparer<T>->region1 is NULL, " +
															member1.ToString());
					return -1;
				}

				if (region2 == null)
				{
					UnhandledExceptionManager.LogHandler("MemberComparer<T>->region2 is NULL, " +
															member2.ToString());
					return 1;
				}

				// When this returns 0, the SortedDictionary treats the two scopes as one key, so
				// only the first one added remains.
				return region1.CompareTo(region2);
			}

			#endregion
		}
	}
}

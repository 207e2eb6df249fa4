/*
 * Builds an in-memory model of one Visual Studio project from the IDE's automation objects
 * (EnvDTE, VSLangProj, VsWebSite) and its native IVsHierarchy. The model covers file list,
 * configurations, imports, references, output type and a few settings. LoadProject is the entry
 * point: it reads identity and paths from the hierarchy, then runs each loading stage in turn, and
 * AfterProjectLoadComplete re-runs item or reference loading for projects that came up empty or
 * deferred. Later edits arrive through the Add/Remove/Rename methods and the imports and reference
 * event handlers, which all update the shared _projectFiles, _imports and reference collections.
 * ASP.NET 5 projects get extra reflection-based paths that read the newer project system's
 * snapshots and project.json.
 */
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.LanguageBinding;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Core.Wrappers;
using TalreLio.Core.Win32;
using Window = EnvDTE.Window;
using System.Collections.Generic;
using VSLangProj;
using VSLangProj80;
using System.Xml;

namespace TalreLio.Core.Project
{
	/// <summary>
	/// Abstract project model whose branches key off the concrete subtype: DatabaseAddInProject,
	/// Web20AddInProject and WebvNextASPNET5AddInProject each take different configuration,
	/// reference and item paths through LoadProject.
	/// </summary>
	[Serializable]
	public abstract class AbstractProjectAddIn : AbstractBaseProject
	{
		protected AbstractProjectAddIn()
		{
		}

		#region public methods

		/// <summary>
		/// Fills the model from a DTE project in a fixed order: identity and paths, configurations,
		/// imports, references, web references, web.config, items, output type, and C++ references.
		/// Stages are separately guarded, so a failing stage is reported and the remaining stages
		/// still run.
		/// </summary>
		public void LoadProject(object projectObject)
		{
			EnvDTE.Project project = projectObject as EnvDTE.Project;

			string uniqueName = string.Empty;
			// Reading UniqueName can throw; the project's FullName is then used instead, and the
			// chosen value keys every later GetProjectHierarchy lookup, including the one in
			// AfterProjectLoadComplete.
			try {
				uniqueName = project.UniqueName;
			} catch (System.Exception ex) {
				UnhandledExceptionManager.LogExceptionHandler("UniqueName: ", ex);
				uniqueName = project.FullName;
			}
			_projectUniqueName = uniqueName;

			// When no hierarchy is found, the whole block below is skipped; output type, assembly
			// name and C++ references further down are still read through DTE.
			IVsHierarchy projectHierarcy = NativeMethods.GetProjectHierarchy(uniqueName);
			if (projectHierarcy != null) {
				// A deferred project is not fully loaded yet, so only the unique name is kept
				// (also as _fileName) and the method returns before any stage runs;
				// AfterProjectLoadComplete is where its items are picked up later.
				if (LSLUtility.IsInDeferredState(projectHierarcy)) {
					IsInDeferredState = true;
					_fileName = _projectUniqueName;
					return;
				}

				_projectName = project.Name;
				// _baseDirectory is the root the web.config readers, project.json reader and the
				// ASP.NET 5 disk scan all resolve their paths against.
				_baseDirectory = NativeMethods.GetProperty(projectHierarcy,
					NativeMethods.VSITEMID_ROOT, __VSHPROPID.VSHPROPID_ProjectDir);

				IVsProject rootProject = projectHierarcy as IVsProject;
				if (rootProject != null) {
					// GetMkDocument on the root item returns the project file's path; a failing
					// HRESULT is passed to ThrowOnFailure.
					int hr = rootProject.GetMkDocument(NativeMethods.VSITEMID_ROOT, out _fileName);
					NativeMethods.ThrowOnFailure("LoadProject->GetMkDocument", hr);
				}

				_projectGuid = NativeMethods.GetGuidProperty(projectHierarcy,
					NativeMethods.VSITEMID_ROOT, __VSHPROPID.VSHPROPID_ProjectIDGuid);

				// Only Visual Basic reads the default namespace from the hierarchy; for other
				// languages _rootNamespace keeps whatever value it already had.
				if (Language == ProjectLanguage.VisualBasic) {
					_rootNamespace = NativeMethods.GetProperty(projectHierarcy,
						NativeMethods.VSITEMID_ROOT, __VSHPROPID.VSHPROPID_DefaultNamespace);
				}
				
				// A null or whitespace-only namespace falls back to the parser service's global
				// namespace, so later code sees a non-blank value whenever that service supplies
				// one.
				if (_rootNamespace == null || _rootNamespace.Trim().Length == 0) {
					IParserService parsingService =
						(IParserService)ServiceManager.Services.GetService(typeof (IParserService));
					_rootNamespace = parsingService.GlobalNamespace;
				}
				
				// Database projects read configurations through reflection on project.Object; all
				// others go through the DTE ConfigurationManager.
				try {
					// Load configurations
					if (!(this is DatabaseAddInProject)) {
						LoadConfigurations(project, projectHierarcy);
					} else {
						LoadDatabaseConfigurations(project);
					}
				} catch (System.Exception ex) {
					((IHandledExceptionService)ServiceManager.Services.GetService(
						typeof(IHandledExceptionService))).HandledExceptionHandler(ex);
				}
				
				// Imports are skipped for C++ and ASP.NET 5 projects, so _imports stays as it was
				// for them.
				try {
					if (Language != ProjectLanguage.CPlusPlus &&
						!(this is WebvNextASPNET5AddInProject)) {
						LoadImports(project);
					}
				} catch (System.Exception ex) {
					((IHandledExceptionService)ServiceManager.Services.GetService(
						typeof(IHandledExceptionService))).HandledExceptionHandler(ex);
				}
			
				// LoadReferences must run before the web, database and C++ reference loaders: it
				// creates _referencedAssemblies and seeds mscorlib, and LoadVCReferences later
				// tests that the array holds exactly that one entry.
				try {
					// First load references
					LoadReferences(project);
					// ASP.NET 5 projects add references from the new project system on top of the
					// DTE references.
					if (this is WebvNextASPNET5AddInProject) {
						LoadReferencesDotNet(projectHierarcy);
					}
				} catch (System.Exception ex) {
					((IHandledExceptionService)ServiceManager.Services.GetService(
						typeof(IHandledExceptionService))).LogExceptionHandler(ex);
				}

				// Web site and database loaders each replace _referencedAssemblies with a new
				// array, because LoadReferences finds no VSProject2 for those project kinds and
				// leaves it unset.
				try {
					// Then load web 2.0 references
					if (this is Web20AddInProject) {
						LoadWeb20References(project);
					}
					// Database references
					if ((this is DatabaseAddInProject)) {
						LoadDatabaseReferences(project);
					}
				} catch (System.Exception ex) {
					((IHandledExceptionService)ServiceManager.Services.GetService(
						typeof(IHandledExceptionService))).LogExceptionHandler(ex);
				}
				
				// Both web.config readers return without effect when the base directory or
				// web.config is missing; a load error lands in this catch and is only logged.
				try {
					LoadWebConfigImports(project);
					LoadWebConfigTagPrefixes();
				} catch (System.Exception ex) {
					((IHandledExceptionService)ServiceManager.Services.GetService(
						typeof(IHandledExceptionService))).LogExceptionHandler(ex);
				}

				// Items are tried from three sources in order, each only while the list is still
				// empty: the native hierarchy walk, the ASP.NET 5 project-system snapshot, and a
				// recursive scan of the base directory.
				try {
					LoadProjectItems(rootProject, projectHierarcy);
					// ASP.NET 5 hierarchies can yield no file items, which is why this fallback
					// exists only for that subtype.
					if ((_projectFiles == null || _projectFiles.Count == 0)) {
						if (this is WebvNextASPNET5AddInProject) {
							LoadProjectItemsDotNet(projectHierarcy);
						}
					}

					if ((_projectFiles == null || _projectFiles.Count == 0)) {
						if (this is WebvNextASPNET5AddInProject) {
							UnhandledExceptionManager.LogHandler("Load ASPNET5 Project from:\"" +
								_baseDirectory +
								"\"");
							IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(
								typeof(IProjectService));

							// Every file under the base directory, recursively, is a candidate;
							// excluded and unsupported files are dropped, and the full path is
							// both the key and the duplicate check.
							string[] allFiles = FileUtilityService.EnumerateFiles(
								_baseDirectory, "*.*", true);

							if (allFiles != null) {
								foreach (string item in allFiles) {
									if (!IsExclude(item)) {
										if (projectService.IsSupportedProjectFile(item)) {
											IProjectFile projectFile = new ProjectFile(this,
												Path.GetFileName(item),
												item);
											if (!_projectFiles.Contains(item)) {
												_projectFiles.Add(item, projectFile, true);
											}
										}
									}
								}
							}
						}
					}
				} catch (System.Exception ex) {
					((IHandledExceptionService)ServiceManager.Services.GetService(
						typeof(IHandledExceptionService))).HandledExceptionHandler(ex);
				}
			}

			// Output type comes from the DTE "OutputType" property; a value that is present but
			// not an int falls to the else branch and, not being null, changes nothing.
			object outputType = GetPropertyFromProjectDTE(project, "OutputType");
			if (outputType != null && (outputType is int)) {
				// DTE codes map 0 to WinExe, 1 to Exe and 2 to Library. Any other int leaves
				// _outputType unchanged.
				switch ((int)outputType) {
					case 1:
						_outputType = ProjectOutputType.Exe;
						break;
					case 2:
						_outputType = ProjectOutputType.Library;
						break;
					case 0:
						_outputType = ProjectOutputType.WinExe;
						break;
				}
			} else {
				// C++ projects expose no OutputType property here, so the first loaded
				// configuration decides; if that configuration reports Unknown, Exe is assumed,
				// and an empty configuration list leaves _outputType unchanged.
				if (outputType == null) {
					if (Language == ProjectLanguage.CPlusPlus) {
						if (_configurations != null) {
							if (_configurations.Count > 0) {
								if (((Configuration) _configurations[0]).OutputType !=
									ProjectOutputType.Unknown) {
									_outputType = ((Configuration) (_configurations[0])).OutputType;
								} else {
									_outputType = ProjectOutputType.Exe;
								}
							}
						}
					}
				}
			}
			
			// This runs after the DTE output type is set, so for ASP.NET 5 the OutputKind read
			// from the project system overrides it.
			if (this is WebvNextASPNET5AddInProject) {
				LoadProjectInformationDotNet(projectHierarcy);
			}
			
			// AssemblyName is copied only when the property is a string; otherwise the previous
			// value stays.
			object assemblyName = GetPropertyFromProjectDTE(project, "AssemblyName");
			if (assemblyName != null && (assemblyName is string)) {
				_assemblyName = assemblyName.ToString();
			}
			try {
				// C++ references run last because LoadVCReferences decides managed versus native
				// from the state LoadReferences left in _referencedAssemblies.
				if (Language.Equals(ProjectLanguage.CPlusPlus)) {
					LoadVCReferences(project);
				}
			} catch (System.Exception ex) {
				((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Second pass after the IDE finishes loading. ASP.NET 5 projects rebuild their references
		/// and settings from the project system. Other projects only reload items when none were
		/// found the first time, which covers projects that were deferred during LoadProject.
		/// </summary>
		public override void AfterProjectLoadComplete()
		{
			if (this is WebvNextASPNET5AddInProject) {
				IVsHierarchy projectHierarcy =
					NativeMethods.GetProjectHierarchy(_projectUniqueName);
				if (projectHierarcy != null) {
					if (_referencedAssemblies != null) {
						// Clearing both collections before re-adding avoids duplicating entries
						// LoadProject already added for this project.
						_referencedAssemblies.Clear();
					}
					if (_referencedProjects != null) {
						_referencedProjects.Clear();
					}
					// The core library entry uses the same platform value LoadReferences picks for
					// 4.5 targets, and Visual Basic gets its runtime library as a second seed
					// entry.
					_referencedAssemblies.Add(new ProjectReference(MscorlibAssemblyName, 262149u));
					if (Language.Equals(ProjectLanguage.VisualBasic)) {
						_referencedAssemblies.Add(new ProjectReference(MsVBAssemblyName, 262149u));
					}
					LoadReferencesDotNet(projectHierarcy);
					// Items are reloaded from the project system only when the list is still
					// empty, so entries found earlier are kept.
					if ((_projectFiles == null || _projectFiles.Count == 0)) {
						LoadProjectItemsDotNet(projectHierarcy);
					}
					LoadProjectInformationDotNet(projectHierarcy);
				}
			} else {
				if ((_projectFiles == null || _projectFiles.Count == 0)) {
					IVsHierarchy projectHierarcy =
						NativeMethods.GetProjectHierarchy(_projectUniqueName);
					if (projectHierarcy != null) {
						// The IVsProject cast may yield null, in which case LoadProjectItems
						// returns without adding anything; the pattern filter still runs
						// afterwards.
						LoadProjectItems(projectHierarcy as IVsProject, projectHierarcy);
						FilterProjectFilesByPatterns(this);
					}
				}
			}
		}

		/// <summary>
		/// Adds a single open document to this project's file list, but only when the document's
		/// containing project equals the given project and the path is not excluded.
		/// </summary>
		public void LoadMiscFilesProject(object documentObject, object projectObject)
		{
			Document document = documentObject as Document;
			EnvDTE.Project project = projectObject as EnvDTE.Project;

			if (document != null) {
				ProjectItem item = null;
				EnvDTE.Project misc = null;

				try {
					item = document.ProjectItem;
					if (item != null) {
						misc = document.ProjectItem.ContainingProject;
					}

					if (item != null && misc != null) {
						// Equality against the passed project is what ties a document to this
						// model; documents from other projects are ignored.
						if (misc.Equals(project)) {
							string fileName = document.FullName;
							if (IsExclude(fileName)) {
								return;
							}

							ProjectFile projectFile = new ProjectFile(this, document.Name, fileName);
							_projectFiles.Add(projectFile.FullName, projectFile, true);
						}
					}
				} catch (System.Exception ex) {
					((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).HandledExceptionHandler(ex);
				} finally {
					// Both COM references are released on every path, including the early return
					// for excluded files, because the finally block runs regardless.
					MemoryUtil.ReleaseComObject<ProjectItem>(ref item);
					MemoryUtil.ReleaseComObject<EnvDTE.Project>(ref misc);
				}
			}
		}

		/// <summary>
		/// Drops every file behind a DTE project item. DTE FileNames is 1-based and runs up to
		/// FileCount, so a two-file item visits indexes 1 and 2.
		/// </summary>
		public void RemoveProjectItem(object projectItemObject)
		{
			EnvDTE.ProjectItem projectItem = projectItemObject as EnvDTE.ProjectItem;
			if (projectItem != null) {
				IParserService parserService =
					(IParserService)ServiceManager.Services.GetService(typeof(IParserService));
				IProjectService projectService =
					(IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
				short fileCount = projectItem.FileCount;
				for (short index = 1; index <= fileCount; ++index) {
					string path = projectItem.FileNames[index];
					IProjectFile projectFile = projectService.GetProjectFileByFileName(_projectName, path);
					if (projectFile != null) {
						// The parser is told first, and only when the project service knows the
						// file; the entry is removed from _projectFiles either way.
						parserService.MarkProjectFileAsRemoved(projectFile);
					}
					_projectFiles.Remove(path);
				}
			}
		}

		/// <summary>
		/// Same as RemoveProjectItem for an already-known file: parse information is marked
		/// removed, then the entry keyed by its full path is dropped.
		/// </summary>
		public void RemoveProjectFile(IProjectFile projectFile)
		{
			if (projectFile != null) {
				string path = projectFile.FullName;
				IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
				parserService.MarkProjectFileAsRemoved(projectFile);
				_projectFiles.Remove(path);
			}
		}

		/// <summary>
		/// Replaces the entry for a renamed file. Old parse data is unloaded, a new ProjectFile is
		/// created under the same owning project, the key is swapped, and the file is parsed again;
		/// nothing happens if either name is null or the old file is unknown to the project
		/// service.
		/// </summary>
		public void RenameProjectFile(string oldProjectFileName, string newProjectFileName)
		{
			if (oldProjectFileName != null) {
				if (newProjectFileName != null) {
					IProjectService projectService =
						(IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
					IProjectFile projectFile =
						projectService.GetProjectFileByFileName(_projectName, oldProjectFileName);

					if (projectFile != null) {
						IParserService parserService =
							(IParserService)ServiceManager.Services.GetService(typeof(IParserService));
						// unload current parse info
						parserService.RemoveProjectFileFromParseInformation(projectFile);
						// create new entry
						string projectFileName =
							newProjectFileName.IndexOf(Path.DirectorySeparatorChar) >
							0
								? newProjectFileName.Substring(
									newProjectFileName.IndexOf(
										Path.DirectorySeparatorChar) +
									1)
								: newProjectFileName;

						IProjectFile newProjectFile = new ProjectFile(
							projectFile.Project,
							projectFileName,
							newProjectFileName);
						_projectFiles.Remove(oldProjectFileName);
						_projectFiles.Add(newProjectFile.FullName, newProjectFile, false);

						// re-parse renamed file
						IParseInformation parseInformation = parserService.ParseFile(newProjectFile);
					}
				}
			}
		}

		/// <summary>
		/// Adds one DTE project item and then walks its children. Folders are not added themselves,
		/// but their children are still visited through AddProjectItems.
		/// </summary>
		public void AddProjectItem(object projectItemObject)
		{
			EnvDTE.ProjectItem projectItem = projectItemObject as EnvDTE.ProjectItem;

			// A null path or an excluded path stops here, before either the item or any of its
			// children is considered.
			string fileName = FileUtilityService.GetProjectItemFilePath(projectItem);

			if (fileName == null || IsExclude(fileName)) {
				return;
			}

			IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
			if (!IsProjectFolder(projectItem)) {
				if (projectService.IsSupportedProjectFile(fileName)) {
					ProjectFile projectFile = new ProjectFile(this, projectItem.Name, fileName);
					// Files matching the ignore patterns are skipped, but their children below are
					// still visited.
					if (!projectFile.IsIgnoredByPatterns()) {
						// This overwrites FullName with the item's "FullPath" property, or with an
						// empty string when that property cannot be read; the duplicate check and
						// key below use that value rather than fileName.
						GetProjectFileDotNetGuid(projectItem, projectFile);
						if (!_projectFiles.Contains(projectFile.FullName)) {
							_projectFiles.Add(projectFile.FullName, projectFile, true);
						}
					}
				}
			}
			
			// Child items are handed to AddProjectItems, which calls back into this method, so
			// nested items are collected recursively; the child collection is released even if
			// that walk throws.
			ProjectItems childProjectItems = null;
			try {
				childProjectItems = projectItem.ProjectItems;
				AddProjectItems(childProjectItems);
			} finally {
				MemoryUtil.ReleaseComObject(ref childProjectItems);
			}
		}

		/// <summary>
		/// Reads the solution-level "ExcludeFilePatterns" setting, splits it on '|' and passes the
		/// patterns to the project. For example, "*.min.js||*.g.cs" yields the two patterns
		/// "*.min.js" and "*.g.cs", because empty entries are dropped. A blank setting or a missing
		/// service does nothing.
		/// </summary>
		public void FilterProjectFilesByPatterns(IProject project)
		{
			if (project != null) {
				ISolutionPropertyService solutionPropertyService =
					(ISolutionPropertyService)ServiceManager.Services.GetService(typeof(ISolutionPropertyService));
				if (solutionPropertyService != null) {
					string excludePatterns = solutionPropertyService.GetProperty("ExcludeFilePatterns", string.Empty);
					if (!String.IsNullOrWhiteSpace(excludePatterns)) {
						string[] patterns = excludePatterns.Split(new char[] {'|'}, StringSplitOptions.RemoveEmptyEntries);
						if (patterns != null && patterns.Length != 0) {
							project.FilterProjectFilesByPatterns(patterns);
						}
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Adds nothing to the base class reset.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
		}

		#region VSLangProj.ImportsEvents

		/// <summary>
		/// Event handler for an import added in the IDE; creates the collection with room for one
		/// entry if imports were never loaded, and logs instead of throwing on failure.
		/// </summary>
		public void ImportsEvents_ImportAdded(string import)
		{
			try {
				if (_imports == null) {
					_imports = new CustomStringCollection(1);
				}
				_imports.Add(import);
			} catch (System.Exception ex) {
				UnhandledExceptionManager.LogExceptionHandler("ImportsEvents_ImportAdded: ", ex);
			}
		}

		/// <summary>
		/// Removal honours _caseSensitive when matching. If _imports was never created, the
		/// resulting exception is caught here and only logged.
		/// </summary>
		public void ImportsEvents_ImportRemoved(string import)
		{
			try {
				_imports.Remove(import, _caseSensitive);
			} catch (System.Exception ex) {
				UnhandledExceptionManager.LogExceptionHandler("ImportsEvents_ImportRemoved: ", ex);
			}
		}

		#endregion

		#region private methods
		/// <summary>
		/// Walks a DTE ProjectItems collection (1-based). An unreadable Count is treated as zero,
		/// and an item that cannot be fetched is logged and skipped.
		/// </summary>
		private void AddProjectItems(EnvDTE.ProjectItems projectItems)
		{
			if (projectItems != null) {
				int itemCount = 0;
				try {
					itemCount = projectItems.Count;
				} catch (System.Exception) {
				}
				for (int i = 1; i <= itemCount; ++i) {
					EnvDTE.ProjectItem item = null;
					ProjectItems itemChildren = null;
					try {
						try {
							item = projectItems.Item(i);
						} catch (System.Exception ex) {
							UnhandledExceptionManager.LogExceptionHandler("AddProjectItems->Item: ", ex);
							continue;
						}

						itemChildren = item.ProjectItems;
						
						int childCount = 0;
						try {
							if (itemChildren != null) {
								childCount = itemChildren.Count;
							}
						} catch (System.Exception) {
						}

						// A folder with children contributes only its children, not itself.
						if (itemChildren != null && childCount > 0) {
							if (IsProjectFolder(item)) {
								AddProjectItems(itemChildren);
								continue;
							}
						}

						// Items matching IsReferenceFolder that have children contribute both
						// their children and themselves.
						if (itemChildren != null && childCount > 0) {
							if (IsReferenceFolder(item)) {
								AddProjectItems(itemChildren);
								AddProjectItem(item);
								continue;
							}
						}

						// Any other item goes through AddProjectItem, which visits its children in
						// turn.
						AddProjectItem(item);
					} finally {
						// The finally block also runs on each continue, so every fetched item and
						// its child collection are released once per iteration.
						MemoryUtil.ReleaseComObject(ref item);
						MemoryUtil.ReleaseComObject(ref itemChildren);
					}
				}
			}
		}

		/// <summary>
		/// The four ReferenceEvents handlers forward IDE reference changes to the project service
		/// together with this project. They swallow and log any error so the event source never
		/// sees an exception.
		/// </summary>
		private void ReferenceEvents_AssemblyReferenceAdded(object referenceObject)
		{
			try {
				IProjectService projectService =
					((IProjectService)(
						ServiceManager.Services.GetService(typeof(IProjectService))));
				if (projectService != null) {
					projectService.ReferenceEvents_AssemblyReferenceAdded(referenceObject, this);
				}
			} catch (System.Exception ex) {
				UnhandledExceptionManager.LogExceptionHandler(
					"ReferenceEvents_AssemblyReferenceAdded: ", ex);
			}
		}

		private void ReferenceEvents_AssemblyReferenceRemoved(object referenceObject)
		{
			try {
				IProjectService projectService =
					((IProjectService)(
						ServiceManager.Services.GetService(typeof(IProjectService))));
				if (projectService != null) {
					projectService.ReferenceEvents_AssemblyReferenceRemoved(referenceObject, this);
				}
			} catch (System.Exception ex) {
				UnhandledExceptionManager.LogExceptionHandler(
					"ReferenceEvents_AssemblyReferenceRemoved: ", ex);
			}
		}

		private void ReferenceEvents_ReferenceAdded(object referenceObject)
		{
			try {
				IProjectService projectService =
					((IProjectService)(
						ServiceManager.Services.GetService(typeof(IProjectService))));
				if (projectService != null) {
					projectService.ReferenceEvents_ReferenceAdded(referenceObject, this);
				}
			} catch (System.Exception ex) {
				UnhandledExceptionManager.LogExceptionHandler(
					"ReferenceEvents_ReferenceAdded: ", ex);
			}
		}

		private void ReferenceEvents_ReferenceRemoved(object referenceObject)
		{
			try {
				IProjectService projectService =
					((IProjectService)(
						ServiceManager.Services.GetService(typeof(IProjectService))));
				if (projectService != null) {
					projectService.ReferenceEvents_ReferenceRemoved(referenceObject, this);
				}
			} catch (System.Exception ex) {
				UnhandledExceptionManager.LogExceptionHandler(
					"ReferenceEvents_ReferenceRemoved: ", ex);
			}
		}

		#region change project file location

		/// <summary>
		/// Re-keys file entries after their folder was renamed from oldName to newName. For each
		/// item the current path has newName replaced by oldName to rebuild the previous key. For
		/// example, with oldName "Old" and newName "New", item "C:\\p\\New\\a.cs" is looked up as
		/// "C:\\p\\Old\\a.cs", and its FullName and key both become "C:\\p\\New\\a.cs". Replace
		/// substitutes every occurrence of newName in the path.
		/// </summary>
		private void ChangeProjectFilesLocation(string oldName, string newName, ProjectItems projectItems)
		{
			int count = 0;
			try {
				count = projectItems.Count;
			} catch (System.Exception) {
			}
			for (int i = 1; i <= count; ++i) {
				ProjectItem projectItem = null;
				try {
					try {
						// A failed fetch leaves projectItem null, so that index is skipped after
						// logging.
						projectItem = projectItems.Item(i);
					} catch (System.Exception ex) {
						UnhandledExceptionManager.LogExceptionHandler("ChangeProjectFilesLocation->Item: ", ex);
					}

					if (projectItem != null) {
						string oldFile = FileUtilityService.GetProjectItemFilePath(projectItem);
						string itemPath = oldFile.Replace(newName, oldName);
						IProjectFile projectFile = _projectFiles[itemPath];
						if (projectFile != null) {
							projectFile.FullName = oldFile;
							_projectFiles.RenameKey(itemPath, oldFile);
						}
						
						ProjectItems childItems = null;
						try {
							childItems = projectItem.ProjectItems;
							if (childItems != null) {
								if (childItems.Count > 0) {
									// Recursion descends into children only when the collection is
									// non-empty; each level releases its own child collection and
									// item.
									ChangeProjectFilesLocation(oldName, newName, childItems);
								}
							}
						} finally {
							MemoryUtil.ReleaseComObject(ref childItems);
						}
					}
				} catch (System.Exception ex) {
					((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
				} finally {
					MemoryUtil.ReleaseComObject(ref projectItem);
				}
			}
		}

		#endregion

		/// <summary>
		/// Reads source files from the ASP.NET 5 project system by reflection, only when
		/// Constants.Version starts with "14.0". The chain is: the component model service, then
		/// GetService of the export provider, then GetExport of the subscriptions for this
		/// hierarchy, then SourceFiles.CurrentSnapshot.Value. Each entry's Value.SourceFiles then
		/// lists the file paths.
		/// </summary>
		private void LoadProjectItemsDotNet(IVsHierarchy projectHierarchy)
		{
			if (Constants.Version.StartsWith("14.0")) {
				try {
					IPackageService packageService =
						(IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
					if (packageService != null) {
						// The assemblies are loaded by full name at run time, so a missing
						// assembly throws and ends in the catch below, which only logs.
						Assembly componentModelHost = Assembly.Load("Microsoft.VisualStudio.ComponentModelHost, Version=10.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
						if (componentModelHost != null) {
							Type iComponentModelType = (componentModelHost.GetType("Microsoft.VisualStudio.ComponentModelHost.SComponentModel"));
							object iComponentModel = packageService.GetService(iComponentModelType);
							if (iComponentModel != null) {
								Assembly projectSystemDotNet =
									Assembly.Load(
										"Microsoft.VisualStudio.ProjectSystem.DotNet.14.0, Version=14.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
								if (projectSystemDotNet != null) {
									Type iProjectExportProviderType = (projectSystemDotNet.GetType("Microsoft.VisualStudio.ProjectSystem.DotNet.IProjectExportProvider"));
									object iProjectExportProvider =
										ReflectionUtility.RunGenericMethod("GetService", iComponentModel,
											new System.Type[] {iProjectExportProviderType}, null, null);
									if (iProjectExportProvider != null) {
										Type iProjectSubscriptionsType =
											(projectSystemDotNet.GetType(
												"Microsoft.VisualStudio.ProjectSystem.DotNet.IProjectSubscriptions"));
										object subscriptions =
											ReflectionUtility.RunGenericMethod("GetExport", iProjectExportProvider,
												new Type[] {iProjectSubscriptionsType},
												new Type[] {typeof (IVsHierarchy)}, new object[] {projectHierarchy});
										if (subscriptions != null) {
											object sourceFiles = ReflectionUtility.GetProperty("SourceFiles", subscriptions);
											if (sourceFiles != null) {
												object sourceFilesSnapshot = ReflectionUtility.GetProperty("CurrentSnapshot", sourceFiles);
												if (sourceFilesSnapshot != null) {
													IEnumerable value = ReflectionUtility.GetProperty("Value", sourceFilesSnapshot) as IEnumerable;
													if (value != null) {
														foreach (object item in value) {
															object itemValue = ReflectionUtility.GetProperty("Value", item);
															if (itemValue != null) {
																IEnumerable sourceFilesValue = ReflectionUtility.GetProperty("SourceFiles", itemValue) as IEnumerable;
																if (sourceFilesValue != null) {
																	IProjectService projectService =
																		(IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
																	foreach (string fileName in sourceFilesValue) {
																		// Null or excluded names are skipped; supported
																		// files are added keyed by full path, with
																		// duplicates ignored.
																		if (fileName == null || IsExclude(fileName)) {
																			continue;
																		}
																		if (projectService.IsSupportedProjectFile(fileName)) {
																			IProjectFile projectFile =
																				new ProjectFile(this,
																					Path.GetFileName(
																						fileName), fileName);
																			if (!_projectFiles.Contains(fileName)) {
																				_projectFiles.Add(fileName, projectFile,
																					true);
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				} catch (System.Exception ex) {
					UnhandledExceptionManager.LogExceptionHandler("LoadProjectItemsDotNet: ", ex);
				}
			}
		}
		
		/// <summary>
		/// Uses the same reflection chain as LoadProjectItemsDotNet but reads CompilationOptions,
		/// and applies no Constants.Version check. For each snapshot entry it merges compiler
		/// defines into all configurations, sets the output type and documentation file, and then
		/// reads project.json.
		/// </summary>
		private void LoadProjectInformationDotNet(IVsHierarchy projectHierarchy) {
			try {
				IPackageService packageService =
					(IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
				if (packageService != null) {
					Assembly componentModelHost =
						Assembly.Load(
							"Microsoft.VisualStudio.ComponentModelHost, Version=10.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
					if (componentModelHost != null) {
						Type iComponentModelType =
							(componentModelHost.GetType("Microsoft.VisualStudio.ComponentModelHost.SComponentModel"));
						object iComponentModel = packageService.GetService(iComponentModelType);
						if (iComponentModel != null) {
							Assembly projectSystemDotNet =
								Assembly.Load(
									"Microsoft.VisualStudio.ProjectSystem.DotNet.14.0, Version=14.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
							if (projectSystemDotNet != null) {
								Type iProjectExportProviderType =
									(projectSystemDotNet.GetType(
										"Microsoft.VisualStudio.ProjectSystem.DotNet.IProjectExportProvider"));
								object iProjectExportProvider =
									ReflectionUtility.RunGenericMethod("GetService", iComponentModel,
										new System.Type[] {iProjectExportProviderType}, null, null);
								if (iProjectExportProvider != null) {
									Type iProjectSubscriptionsType =
										(projectSystemDotNet.GetType(
											"Microsoft.VisualStudio.ProjectSystem.DotNet.IProjectSubscriptions"));
									object subscriptions =
										ReflectionUtility.RunGenericMethod("GetExport", iProjectExportProvider,
											new Type[] {iProjectSubscriptionsType},
											new Type[] {typeof (IVsHierarchy)}, new object[] {projectHierarchy});
									if (subscriptions != null) {
										object compilationOptions = ReflectionUtility.GetProperty("CompilationOptions", subscriptions);
										if (compilationOptions != null) {
											object compilationOptionsSnapshot =
												ReflectionUtility.GetProperty("CurrentSnapshot", compilationOptions);
											if (compilationOptionsSnapshot != null) {
												IEnumerable value =
													ReflectionUtility.GetProperty("Value", compilationOptionsSnapshot) as IEnumerable;
												if (value != null) {
													foreach (object item in value) {
														object itemValue = ReflectionUtility.GetProperty("Value", item);
														if (itemValue != null) {
															object compilationSettings = ReflectionUtility.GetProperty("CompilationSettings", itemValue);
															if (compilationSettings != null) {
																IEnumerable compileDefines = ReflectionUtility.GetProperty("CompilerDefines", compilationSettings) as IEnumerable;
																if (compileDefines != null) {
																	// Each define is added as true to every
																	// configuration that lacks it; defines a
																	// configuration already has keep their value.
																	foreach (string b in compileDefines) {
																		foreach (object c in Configurations) {
																			Configuration conf = (Configuration)c;
																			if (!conf.DefineConstants.ContainsKey(b)) {
																				conf.DefineConstants[b] = true;
																			}
																		}
																	}
																}
																
																object compilerOptions = ReflectionUtility.GetProperty("CompilerOptions", compilationSettings);
																if (compilerOptions != null) {
																	object outputKindValue = ReflectionUtility.GetProperty("OutputKind", compilerOptions);
																	// OutputKind 0 or 1 gives Library, 2 gives Exe, 5
																	// gives AspNet, and any other value gives Exe. A
																	// null OutputKind fails the cast and ends in the
																	// outer catch.
																	switch ((int)outputKindValue) {
																		case 0:
																		case 1:
																			_outputType = ProjectOutputType.Library;
																			break;
																		case 2:
																			_outputType = ProjectOutputType.Exe;
																			break;
																		case 5:
																			_outputType = ProjectOutputType.AspNet;
																			break;
																		default:
																			_outputType = ProjectOutputType.Exe;
																			break;
																	}
																}
																// A missing or non-string XmlDocCommentFile leaves
																// _documentationFile null.
																_documentationFile = ReflectionUtility.GetProperty("XmlDocCommentFile", compilationSettings) as string;
																LoadSettingsFromProjectJson();
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			} catch (System.Exception ex) {
				UnhandledExceptionManager.LogExceptionHandler(
					"LoadProjectInformationDotNet: ", ex);
			}
		}
		
		/// <summary>
		/// Parses project.json in the base directory with JavaScriptSerializer loaded by
		/// reflection, and sets _signAssembly to "true" only when compilationOptions.strongName is
		/// true and keyFile is non-blank. For example,
		/// {"compilationOptions":{"strongName":true,"keyFile":"k.snk"}} sets it; a missing keyFile
		/// leaves it unchanged.
		/// </summary>
		private void LoadSettingsFromProjectJson() {
			try {
				if (_baseDirectory != null) {
					string projectJson =  Path.Combine(_baseDirectory, "project.json");
					if (File.Exists(projectJson)) {
						string projectJsonContent = File.ReadAllText(projectJson);
						if (!String.IsNullOrWhiteSpace(projectJsonContent)) {
							Assembly systemWebExtensions =
								Assembly.Load(
									"System.Web.Extensions, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
							if (systemWebExtensions != null) {
								if (systemWebExtensions.GetType("System.Web.Script.Serialization.JavaScriptSerializer") !=
									null) {
									object serializerInstance = systemWebExtensions.CreateInstance("System.Web.Script.Serialization.JavaScriptSerializer");
									// Deserialize<object> returns JSON objects as
									// Dictionary<string, object>, which is why both the root and
									// compilationOptions are cast to that type.
									var projectJSONDeserialized = ReflectionUtility.RunGenericMethod("Deserialize",
										serializerInstance, new System.Type[] {typeof (object)},
										new Type[] {typeof (string)}, new object[] {projectJsonContent}) as
										Dictionary<string, object>;
									if (projectJSONDeserialized != null) {
										if (projectJSONDeserialized.ContainsKey("compilationOptions")) {
											Dictionary<string, object> compilationOptions =
												projectJSONDeserialized["compilationOptions"] as
												Dictionary<string, object>;
											if (compilationOptions != null) {
												if (compilationOptions.ContainsKey("strongName")) {
													// The value goes through ToString and
													// Convert.ToBoolean, so "True" and "true" pass; any
													// other text throws FormatException, which the outer
													// catch logs.
													if (Convert.ToBoolean(
														compilationOptions["strongName"].ToString())) {
														if (compilationOptions.ContainsKey("keyFile")) {
															if (!String.IsNullOrWhiteSpace(
																compilationOptions["keyFile"].ToString())) {
																_signAssembly = "true";
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			} catch (System.Exception ex) {
				UnhandledExceptionManager.LogExceptionHandler(
					"LoadSettingsFromProjectJson: ", ex);
			}
		}

		/// <summary>
		/// Reads the web.config in the base directory and hands it to LoadWebSiteImportsVS2005.
		/// Load errors are not caught here and reach LoadProject's handler.
		/// </summary>
		private void LoadWebConfigImports(EnvDTE.Project project)
		{
			if (_baseDirectory != null) {
				if (Directory.Exists(_baseDirectory)) {
					string webConfig = Path.Combine(_baseDirectory, "web.config");
					if (File.Exists(webConfig)) {
						XmlDocument document = new XmlDocument();
						// With XmlResolver set to null, external DTDs and entities referenced by
						// web.config are not fetched while loading.
						document.XmlResolver = null;
						document.Load(webConfig);
						if (document != null) {
							LoadWebSiteImportsVS2005(document);
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads web.config a second time, on its own, for tag prefixes; errors propagate to the
		/// caller as in LoadWebConfigImports.
		/// </summary>
		private void LoadWebConfigTagPrefixes()
		{
			if (_baseDirectory != null) {
				if (Directory.Exists(_baseDirectory)) {
					string webConfig = Path.Combine(_baseDirectory, "web.config");
					if (File.Exists(webConfig)) {
						XmlDocument document = new XmlDocument();
						document.XmlResolver = null;
						document.Load(webConfig);
						if (document != null) {
							LoadWebSiteTagPrefixes(document);
						}
					}
				}
			}
		}

		#region project files
		/// <summary>
		/// Matches the item's Kind string by prefix; any exception while reading Kind counts as
		/// "not a folder".
		/// </summary>
		private static bool IsProjectFolder(EnvDTE.ProjectItem projectItem)
		{
			try {
				return (projectItem.Kind.StartsWith("{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}"));
			} catch (System.Exception) {
			}
			return false;
		}

		/// <summary>
		/// Same pattern as IsProjectFolder with a different Kind prefix; read failures return
		/// false.
		/// </summary>
		private static bool IsReferenceFolder(EnvDTE.ProjectItem projectItem)
		{
			try {
				return (projectItem.Kind.StartsWith("{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}"));
			} catch (System.Exception) {
			}
			return false;
		}
		
		/// <summary>
		/// DTE-based item loader: walks the project's top-level ProjectItems and releases the
		/// collection afterwards.
		/// </summary>
		private void LoadProjectItems(EnvDTE.Project project)
		{
			ProjectItems projectItems = null;
			try {
				projectItems = project.ProjectItems;
				if (projectItems != null) {
					AddProjectItems(projectItems);
				}
			} finally {
				MemoryUtil.ReleaseComObject(ref projectItems);
			}
		}
		
		/// <summary>
		/// Returns the "RootNamespace" property as text, or an empty string when the property, its
		/// value or the property collection cannot be read.
		/// </summary>
		private static string GetProjectRootNamespace(EnvDTE.Project project)
		{
			Properties properties = null;
			EnvDTE.Property property = null;

			try {
				properties = project.Properties;
				if (properties != null) {
					property = properties.Item("RootNamespace");
					if (property != null) {
						return property.Value.ToString();
					}
				}
			} catch (System.Exception) {
			} finally {
				MemoryUtil.ReleaseComObject(ref property);
				MemoryUtil.ReleaseComObject(ref properties);
			}
			return string.Empty;
		}
		
		/// <summary>
		/// Sets projectFile.FullName from the item's "FullPath" property. Any failure is swallowed
		/// and leaves fullPath empty, so FullName becomes "".
		/// </summary>
		private static void GetProjectFileDotNetGuid(ProjectItem projectItem, ProjectFile projectFile)
		{
			Property ppt = null;
			string fullPath = string.Empty;

			try {
				ppt = projectItem.Properties.Item("FullPath");
				if (ppt != null) {
					fullPath = (string)ppt.Value;	
				}
			} catch {
			} finally {
				MemoryUtil.ReleaseComObject(ref ppt);
			}
			
			projectFile.FullName = fullPath;
		}

		/// <summary>
		/// Native-hierarchy item loader starting from the root item; a project that is not an
		/// IVsProject contributes nothing.
		/// </summary>
		private void LoadProjectItems(IVsProject rootProject, IVsHierarchy projectHierarchy)
		{
			if (rootProject == null)
				return;

			EnumHierarchyItems(rootProject, projectHierarchy, NativeMethods.VSITEMID_ROOT);
		}

		/// <summary>
		/// Classifies one hierarchy item by its type GUID and routes it. File items are processed
		/// and their children walked, folders only have their children walked, and reference
		/// folders go to EnumReferenceItems. Unknown types are ignored.
		/// </summary>
		private void ParseReferenceItems(IVsProject project, uint itemId, IVsHierarchy hierarchy)
		{
			string itemTypeGuid = NativeMethods.GetGuidProperty(hierarchy,
				itemId,
				__VSHPROPID.VSHPROPID_TypeGuid);

			if (itemTypeGuid != null) {
				// An empty type GUID is treated as the file GUID, so such items are processed as
				// files; a null GUID stops here.
				if (itemTypeGuid.Length == 0) {
					itemTypeGuid = "6bb5f8ee-4483-11d3-8bcf-00c04f8ec28c";
				}
			}

			if (itemTypeGuid == null)
				return;

			// StartsWith is case-sensitive here, so the ordinal ignore-case compare catches an
			// upper-case form: "6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C" fails the first test but
			// passes the second.
			bool isFile = itemTypeGuid.StartsWith("6bb5f8ee-4483-11d3-8bcf-00c04f8ec28c");
			if (!isFile) {
				isFile = string.Compare(itemTypeGuid, "6bb5f8ee-4483-11d3-8bcf-00c04f8ec28c", StringComparison.OrdinalIgnoreCase) == 0;
			}
			if (isFile) {
				ProcessProjectItem(project, hierarchy, itemId);
				// File items can have nested children, which are walked as well.
				EnumHierarchyItems(project, hierarchy, itemId);
				return;
			}

			bool isFolder = itemTypeGuid.StartsWith("6bb5f8ef-4483-11d3-8bcf-00c04f8ec28c");
			if (!isFolder) {
				isFolder = string.Compare(itemTypeGuid, "6bb5f8ef-4483-11d3-8bcf-00c04f8ec28c", StringComparison.OrdinalIgnoreCase) == 0;
			}
			if (isFolder) {
				EnumHierarchyItems(project, hierarchy, itemId);
				return;
			}

			bool isReferenceFolder = itemTypeGuid.StartsWith("6bb5f8f0-4483-11d3-8bcf-00c04f8ec28c");
			if (!isReferenceFolder) {
				isReferenceFolder = string.Compare(itemTypeGuid, "6bb5f8f0-4483-11d3-8bcf-00c04f8ec28c", StringComparison.OrdinalIgnoreCase) == 0;
			}
			if (isReferenceFolder) {
				EnumReferenceItems(project, hierarchy, itemId);
			}
		}

		/// <summary>
		/// Depth-first walk over the children of itemId using FirstChild and NextSibling. It stops
		/// when the child id becomes uint.MaxValue or when a sibling lookup returns a non-zero
		/// HRESULT.
		/// </summary>
		private void EnumHierarchyItems(IVsProject project, IVsHierarchy hierarchy, uint itemId)
		{
			object value = null;
			int hr = hierarchy.GetProperty(itemId, (int)__VSHPROPID.VSHPROPID_FirstChild, out value);
			NativeMethods.ThrowOnFailure("EnumHierarchyItems->VSHPROPID_FirstChild", hr);
			// Only an HRESULT of exactly 0 starts the loop, so any other result leaves the
			// children unvisited.
			if (hr == 0) {
				uint childId = NativeMethods.ToItemId(value);
				while (childId != uint.MaxValue) {
					ParseReferenceItems(project, childId, hierarchy);
					hr = hierarchy.GetProperty(childId, (int)__VSHPROPID.VSHPROPID_NextSibling, out value);
					if (hr == 0) {
						childId = NativeMethods.ToItemId(value);
					} else {
						NativeMethods.ThrowOnFailure("EnumHierarchyItems->GetItemId", hr);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Same sibling walk as EnumHierarchyItems, but for reference-folder children. Errors from
		/// GetProperty are logged and end the walk instead of propagating.
		/// </summary>
		private void EnumReferenceItems(IVsProject project, IVsHierarchy hierarchy, uint itemId)
		{
			object value = null;
			int hr = -1;
			try {
				hr = hierarchy.GetProperty(itemId, (int)__VSHPROPID.VSHPROPID_FirstChild, out value);
				NativeMethods.ThrowOnFailure("EnumReferenceItems->VSHPROPID_FirstChild", hr);
			} catch (System.Exception ex) {
				UnhandledExceptionManager.LogExceptionHandler("EnumReferenceItems 1: ", ex);
				return;
			}
			if (hr == 0) {
				uint childId = NativeMethods.ToItemId(value);
				while (childId != uint.MaxValue) {
					// Each child is either loaded as a VSLangProj reference or, if it is not one,
					// classified again through ParseReferenceItems.
					ParseVBReferenceItem(project, hierarchy, childId);
					try {
						hr = hierarchy.GetProperty(childId, (int)__VSHPROPID.VSHPROPID_NextSibling, out value);
					} catch (System.Exception ex) {
						UnhandledExceptionManager.LogExceptionHandler("EnumReferenceItems 2: ", ex);
						return;
					}
					if (hr == 0) {
						childId = NativeMethods.ToItemId(value);
					} else {
						NativeMethods.ThrowOnFailure("EnumReferenceItems->GetItemId", hr);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Adds a hierarchy file item when its path is present, not excluded and supported by the
		/// project service. The display name comes from VSHPROPID_Name, and the full path is the
		/// key, so repeats are ignored.
		/// </summary>
		private void ProcessProjectItem(IVsProject project, IVsHierarchy hierarchy, uint itemId)
		{
			string fileName = NativeMethods.GetFileNameByItemId(project, itemId);
			if (fileName == null || IsExclude(fileName)) {
				return;
			}
			IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
			if (projectService.IsSupportedProjectFile(fileName)) {
				string projectFileName = NativeMethods.GetProperty(hierarchy, itemId,
					__VSHPROPID.VSHPROPID_Name);
				IProjectFile projectFile = new ProjectFile(this, projectFileName, fileName);
				if (!_projectFiles.Contains(fileName)) {
					_projectFiles.Add(fileName, projectFile, true);
				}
			}
		}

		/// <summary>
		/// Reads the item's automation object. A VSLangProj.Reference is loaded through the project
		/// service; any other object sends the item back through ParseReferenceItems. The HRESULT
		/// of the lookup is not checked; a null object does nothing.
		/// </summary>
		private void ParseVBReferenceItem(IVsProject project, IVsHierarchy hierarchy, uint itemId)
		{
			VSLangProj.Reference currentReference = null;
			object objProj = null;
			try {
				int hr = hierarchy.GetProperty(
					itemId,
					(int) __VSHPROPID.VSHPROPID_ExtObject,
					out objProj);

				if (objProj != null) {
					currentReference = objProj as VSLangProj.Reference;
					if (currentReference != null) {
						((IProjectService)
							(ServiceManager.Services.GetService(typeof(IProjectService)))).LoadReference(
								currentReference, this);
					} else {
						ParseReferenceItems(project, itemId, hierarchy);
					}
				}
			} catch (System.Exception ex) {
				((IHandledExceptionService)
					(ServiceManager.Services.GetService(typeof(IHandledExceptionService)))).LogExceptionHandler(ex);
			} finally {
				MemoryUtil.ReleaseComObject(ref currentReference);
			}
		}
		#endregion

		#region project configurations
		/// <summary>
		/// Reads references for ASP.NET 5 projects through the same reflection chain as the other
		/// DotNet loaders, using the References snapshot. Each entry contributes project
		/// references, matched to open solution projects, and plain assembly references given by
		/// name.
		/// </summary>
		private void LoadReferencesDotNet(IVsHierarchy hierarchy)
		{
			try {
				IPackageService packageService =
					(IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
				if (packageService != null) {
					Assembly componentModelHost =
						Assembly.Load(
							"Microsoft.VisualStudio.ComponentModelHost, Version=10.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
					if (componentModelHost != null) {
						Type iComponentModelType =
							(componentModelHost.GetType("Microsoft.VisualStudio.ComponentModelHost.SComponentModel"));
						object iComponentModel = packageService.GetService(iComponentModelType);
						if (iComponentModel != null) {
							Assembly projectSystemDotNet =
								Assembly.Load(
									"Microsoft.VisualStudio.ProjectSystem.DotNet.14.0, Version=14.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
							if (projectSystemDotNet != null) {
								Type iProjectExportProviderType =
									(projectSystemDotNet.GetType(
										"Microsoft.VisualStudio.ProjectSystem.DotNet.IProjectExportProvider"));
								object iProjectExportProvider =
									ReflectionUtility.RunGenericMethod("GetService", iComponentModel,
										new System.Type[] {iProjectExportProviderType}, null, null);
								if (iProjectExportProvider != null) {
									Type iProjectSubscriptionsType =
										(projectSystemDotNet.GetType(
											"Microsoft.VisualStudio.ProjectSystem.DotNet.IProjectSubscriptions"));
									object subscriptions =
										ReflectionUtility.RunGenericMethod("GetExport", iProjectExportProvider,
											new Type[] {iProjectSubscriptionsType},
											new Type[] {typeof (IVsHierarchy)}, new object[] {hierarchy});
									if (subscriptions != null) {
										object references = ReflectionUtility.GetProperty("References", subscriptions);
										if (references != null) {
											object referencesSnapshot = ReflectionUtility.GetProperty("CurrentSnapshot", references);
											if (referencesSnapshot != null) {
												IEnumerable value = ReflectionUtility.GetProperty("Value", referencesSnapshot) as IEnumerable;
												if (value != null) {
													foreach (object item in value) {
														object itemValue = ReflectionUtility.GetProperty("Value", item);
														if (itemValue != null) {
															IEnumerable projectReferences = ReflectionUtility.GetProperty("ProjectReferences", itemValue) as IEnumerable;
															if (projectReferences != null) {
																IProjectService projectService =
																	(IProjectService)ServiceManager.Services.GetService(
																		typeof(IProjectService)
																	);
																ISolution activeSolution = projectService.CurrentOpenSolution;
																if (activeSolution != null) {
																	foreach (object referencedItem in projectReferences) {
																		string effectiveProjectPath = ReflectionUtility.GetProperty("EffectiveProjectPath", referencedItem) as string;
																		if (!String.IsNullOrWhiteSpace(effectiveProjectPath)) {
																			for (int i = 0;
																				i <
																				activeSolution.Projects.Count;
																				i++) {
																				IProject project =
																					activeSolution.Projects[i];
																				// A project reference matches a solution project
																				// when both paths are in the same directory,
																				// compared case-insensitively. For example,
																				// "C:\\s\\Lib\\project.json" matches a project file
																				// "C:\\s\\Lib\\Lib.xproj"; a project with a null
																				// FileName compares as an empty directory.
																				if (string.Compare(
																					project.FileName != null ? Path.GetDirectoryName(project.FileName) : string.Empty,
																					Path.GetDirectoryName(effectiveProjectPath),
																					StringComparison
																						.CurrentCultureIgnoreCase) == 0) {
																					ProjectReference
																						projectReference =
																							new ProjectReference(
																								this,
																								project.FileName);
																					ReferenceType referenceType =
																						projectReference.ReferenceType;
																					// Matches that resolve to project references go into
																					// _referencedProjects, keyed by name so each is
																					// added once; anything else is appended to
																					// _referencedAssemblies without a duplicate check.
																					if (referenceType.Equals(
																						ReferenceType.Project)) {
																						if (!_referencedProjects
																							.Contains(
																								projectReference.
																									Name)) {
																							_referencedProjects
																								.Add(
																								projectReference.Name,
																								projectReference);
																						}
																					} else {
																						_referencedAssemblies
																							.Add(
																								projectReference);
																					}
																				}
																			}
																		}
																	}
																}
															}
															
															IEnumerable referenceValues =
																ReflectionUtility.GetProperty("References", itemValue) as IEnumerable;
															if (referenceValues != null) {
																// Each entry of the References list is taken as a
																// string and added as an assembly reference; entries
																// are not checked for duplicates.
																foreach (string reference in referenceValues) {
																	_referencedAssemblies.Add(
																		new ProjectReference(this,
																			reference));
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			} catch (System.Exception ex) {
				UnhandledExceptionManager.LogExceptionHandler(
					"LoadReferencesDotNet: ", ex);
			}
		}

		/// <summary>
		/// Asks the solution build manager for the hierarchy's active project configuration, which
		/// it writes into the one-element array. Returns null when no build manager is available.
		/// </summary>
		private static IVsProjectCfg GetActiveConfiguration(IVsHierarchy hierarchy)
		{
			IVsSolutionBuildManager solutionBuildManager =
				NativeMethods.GetSolutionBuildManager();
			if (solutionBuildManager != null) {
				IVsProjectCfg[] configurations = new IVsProjectCfg[1];
				int hr = solutionBuildManager.FindActiveProjectCfg(
					IntPtr.Zero, IntPtr.Zero, hierarchy, configurations);
				NativeMethods.ThrowOnFailure("GetActiveConfiguration->FindActiveProjectCfg", hr);
				return configurations[0];
			}
			return null;
		}

		/// <summary>
		/// Database-project variant: reads the ProjectConfigs array and CurrentConfiguration from
		/// project.Object by reflection. It adds one Configuration per entry and marks the one
		/// equal to CurrentConfiguration as active. Every exception is swallowed, so partial
		/// results stay.
		/// </summary>
		private void LoadDatabaseConfigurations(EnvDTE.Project project)
		{
			try {
				if (project != null) {
					if (project.Object != null) {
						object currentConfiguration = ReflectionUtility.GetProperty("CurrentConfiguration", project.Object);
						Array projectConfigs = ReflectionUtility.GetProperty("ProjectConfigs", project.Object) as Array;
						if (projectConfigs != null) {
							for (int i = 0; i < projectConfigs.Length; i++) {
								object projectConfig = projectConfigs.GetValue(i);
								if (projectConfig != null) {
									Configuration conf = new Configuration(Language, project, projectConfig, true);
									int hr = _configurations.Add(conf);
									if (projectConfig.Equals(currentConfiguration)) {
										_activeConfiguration = conf;
									}
								}
							}
						}
					}
				}
			} catch (System.Exception) {
			}
		}

		/// <summary>
		/// Loads DTE configurations, using the UI thread when the "LoadProjectInUIThread" property
		/// is true or absent. A missing configuration manager, or any failure outside the per-item
		/// loop, marks the project _unsupported.
		/// </summary>
		private void LoadConfigurations(EnvDTE.Project project, IVsHierarchy projectHierarchy)
		{
			try {
				if (project == null) {
					UnhandledExceptionManager.LogHandler("LoadConfigurations: project is null.");
				}

				ConfigurationManager confMgr = null;
				UserInterfaceInvokerService invokeInterface =
					(UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService));

				IPropertyService propertyService =
					(IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

				if (propertyService != null) {
					if (propertyService.GetProperty("LoadProjectInUIThread", true)) {
						// A failure inside the delegate leaves confMgr null, which leads to the
						// _unsupported branch below.
						invokeInterface.InvokeOnUserInterface(() =>
						{
							try {
								confMgr = project.ConfigurationManager;
							} catch (System.Exception) {
							}
						});
					} else {
						confMgr = project.ConfigurationManager;
					}
				} else {
					confMgr = project.ConfigurationManager;
				}

				if (confMgr != null) {
					int configurationCount = 0;
					try {
						configurationCount = confMgr.Count;
					} catch (System.Exception) {
					}

					// ConfigurationManager items are 1-based. A failing Count gives zero and skips
					// the loop; a failing Item leaves configuration null and skips that index.
					for (int i = 1; i <= configurationCount; ++i) {
						EnvDTE.Configuration configuration = null;
						try {
							invokeInterface.InvokeOnUserInterface(
								() =>
								{
									try {
										configuration = confMgr.Item(i, string.Empty);
									} catch (System.AccessViolationException) {
									} catch (System.Runtime.InteropServices.COMException) {
									} catch (System.Exception ex) {
										UnhandledExceptionManager.LogExceptionHandler("LoadConfigurations->Item: ", ex);
									}
								});

							// The code reads configuration right after InvokeOnUserInterface
							// returns, so it relies on the delegate having run by then.
							if (configuration != null) {
								Configuration conf = new Configuration(this, Language, project, projectHierarchy,
									configuration);
								if (_configurations == null) {
									UnhandledExceptionManager.LogHandler("LoadConfigurations: _configurations is null.");
								}

								int hr = _configurations.Add(conf);

								invokeInterface.InvokeOnUserInterface(
									() =>
									{
										try {
											// C++ configurations are never marked active here; for
											// other languages the active one is found by equality
											// with confMgr.ActiveConfiguration, and comparison
											// errors are ignored.
											if (Language != ProjectLanguage.CPlusPlus) {
												if (configuration.Equals(confMgr.ActiveConfiguration)) {
													_activeConfiguration = conf;
												}
											}
										} catch (System.Runtime.InteropServices.COMException) {
										} catch (System.NullReferenceException) {
										} catch (System.Exception) {
										}
									});
							}
						} catch (System.Exception ex) {
							((IHandledExceptionService)ServiceManager.Services.GetService(
								typeof(IHandledExceptionService))).LogExceptionHandler(ex);
						}
					}
				} else {
					_unsupported = true;
				}
			} catch (System.Exception) {
				_unsupported = true;
			}
		}
		
		#endregion

		#region Imports

		/// <summary>
		/// Subscribes to import changes, then copies the current imports into _imports. If the
		/// project object is not a VSProject2, _imports is left untouched. Null imports give an
		/// empty collection.
		/// </summary>
		private void LoadImports(EnvDTE.Project project)
		{
			VSProject2 vsProject = null;
			VSLangProj.Imports imports = null;
			VSLangProj.VSProjectEvents projectEvents = null;

			try {
				vsProject = project.Object as VSProject2;
				if (vsProject != null) {
					try {
						imports = VSLangProjWrapper.GetProjectImports(vsProject);
					} catch (System.Exception) {
					}

					if (imports != null) {
						projectEvents = VSLangProjWrapper.GetProjectEvents(vsProject);
						// The imports events object is kept in a field, unlike projectEvents and
						// imports, which are released in the finally block.
						_importsEvents = VSLangProjWrapper.GetImportsEvents(projectEvents);

						EventInfo importAdded = VSLangProjWrapper.DispImportsEvents.ImportAddedEvent();
						// ReflectionUtility.Create adapts the Action to the event's handler type
						// so AddEventHandler can attach it.
						importAdded.AddEventHandler(_importsEvents,
							ReflectionUtility.Create(importAdded,
								new Action<string>(ImportsEvents_ImportAdded), "import"));

						EventInfo importRemoved = VSLangProjWrapper.DispImportsEvents.ImportRemovedEvent();
						importRemoved.AddEventHandler(_importsEvents,
							ReflectionUtility.Create(importRemoved,
								new Action<string>(ImportsEvents_ImportRemoved), "import"));

						// An unreadable Count gives an empty collection; entries that cannot be
						// read are logged and skipped, and null entries are dropped.
						int importCount = 0;
						try {
							importCount = imports.Count;
						} catch (System.Exception) {
						}
						_imports = new CustomStringCollection(importCount);

						for (int i = 1; i <= importCount; ++i) {
							string import = null;
							try {
								import = imports.Item(i);
							} catch (System.Exception ex) {
								UnhandledExceptionManager.LogExceptionHandler("LoadImports->Item: ", ex);
								continue;
							}
							if (import != null) {
								_imports.Add(import);
							}
						}
					} else {
						_imports = new CustomStringCollection();
					}
				}
			} catch (System.Exception ex) {
				UnhandledExceptionManager.LogExceptionHandler("LoadImports: ", ex);
			} finally {
				MemoryUtil.ReleaseComObject(ref projectEvents);
				MemoryUtil.ReleaseComObject(ref imports);
				MemoryUtil.ReleaseComObject(ref vsProject);
			}
		}

		#endregion

		#region References
		#region C#

		/// <summary>
		/// Subscribes to reference add/remove events and recreates _referencedAssemblies, sized for
		/// the project's references plus one. It seeds the array with mscorlib, and Visual Basic
		/// also gets its runtime library. A project object that is not a VSProject2 is an error
		/// except for web site and database projects, and that error is caught and logged here.
		/// </summary>
		private void LoadReferences(EnvDTE.Project project)
		{
			IProjectService projectService =
				(IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

			VSProject2 vsProject = null;
			VSLangProj.References vsReferences = null;
			VSLangProj.VSProjectEvents projectEvents = null;

			try {
				vsProject = project.Object as VSProject2;
				if (vsProject != null) {
					projectEvents = VSLangProjWrapper.GetProjectEvents(vsProject);
					_referenceEvents = VSLangProjWrapper.GetReferencesEvents(projectEvents);

					EventInfo referenceAdded = DTEWrapper.DispReferencesEvents.ReferenceAddedEvent();
					referenceAdded.AddEventHandler(_referenceEvents,
						ReflectionUtility.Create(referenceAdded,
							new Action<object>(ReferenceEvents_ReferenceAdded), "reference"));

					EventInfo referenceRemoved = DTEWrapper.DispReferencesEvents.ReferenceRemovedEvent();
					referenceRemoved.AddEventHandler(_referenceEvents,
						ReflectionUtility.Create(referenceRemoved,
							new Action<object>(ReferenceEvents_ReferenceRemoved), "reference"));

					vsReferences = VSLangProjWrapper.GetProjectReferences(vsProject);
					if (vsReferences != null) {
						int referenceCount = 0;
						try {
							referenceCount = vsReferences.Count + 1;
						} catch (System.Exception) {
						}
						_referencedAssemblies = new ProjectReferencesArray(referenceCount);
						// Default platform value used when no target framework can be read or
						// recognised.
						uint uiTargetPlatformVer = 131072u;
						try {
							object targetFramework = GetPropertyFromProjectDTE(project, "TargetFramework");
							if (targetFramework != null) {
								if (targetFramework is string) {
									// The text after "Version=v" selects the value:
									// ".NETFramework,Version=v4.5.2" yields "4.5.2", which starts
									// with "4.5" and gives 262149u; "4.0" prefixes give 262144u;
									// anything else keeps the default.
									if (targetFramework.ToString().Length > "Version=v".Length) {
										UnhandledExceptionManager.LogHandler(
											"TargetFramework: " + targetFramework.ToString());
										string targetFrameworkVersion = targetFramework.ToString().Substring(targetFramework.ToString()
											.IndexOf("Version=v") + "Version=v".Length);
										if (targetFrameworkVersion != null) {
											if (targetFrameworkVersion.Length > 0) {
												if (targetFrameworkVersion.StartsWith("4.0")) {
													uiTargetPlatformVer = 262144u;
												} else if (targetFrameworkVersion.StartsWith("4.5")) {
													uiTargetPlatformVer = 262149u;
												}
											}
										}
									}
								} else {
									// A non-string TargetFramework is taken as the numeric
									// platform value directly.
									uiTargetPlatformVer = Convert.ToUInt32(targetFramework);
								}
							} else {
								// Without TargetFramework, TargetFrameworkMoniker is parsed with
								// the same "Version=v" rule.
								targetFramework = GetPropertyFromProjectDTE(project, "TargetFrameworkMoniker");
								if (targetFramework != null) {
									if (targetFramework.ToString().Length > "Version=v".Length) {
										UnhandledExceptionManager.LogHandler(
											"TargetFrameworkMoniker: " + targetFramework.ToString());
										string targetFrameworkVersion = targetFramework.ToString().Substring(targetFramework.ToString()
											.IndexOf("Version=v") + "Version=v".Length);
										if (targetFrameworkVersion != null) {
											if (targetFrameworkVersion.Length > 0) {
												if (targetFrameworkVersion.StartsWith("4.0")) {
													uiTargetPlatformVer = 262144u;
												} else if (targetFrameworkVersion.StartsWith("4.5")) {
													uiTargetPlatformVer = 262149u;
												}
											}
										}
									}
								}
							}

							// ASP.NET 5 projects still on the default are raised to the 4.5 value.
							if (this is WebvNextASPNET5AddInProject) {
								if (uiTargetPlatformVer == 131072u) {
									uiTargetPlatformVer = 262149u;
								}
							}
						} catch (System.Exception) {
						}

						_referencedAssemblies.Add(new ProjectReference(MscorlibAssemblyName,
							uiTargetPlatformVer));

						if (Language.Equals(ProjectLanguage.VisualBasic)) {
							_referencedAssemblies.Add(new ProjectReference(MsVBAssemblyName,
								uiTargetPlatformVer));
						}
					}
				} else {
					if (!(this is Web20AddInProject) && !(this is DatabaseAddInProject)) {
						throw new InvalidOperationException("error: Cannot load references for project '" +
							_projectName + "'.");
					}
				}
			} catch (System.Exception ex) {
				UnhandledExceptionManager.LogExceptionHandler("LoadReferences: ", ex);
			} finally {
				MemoryUtil.ReleaseComObject(ref projectEvents);
				MemoryUtil.ReleaseComObject(ref vsReferences);
				MemoryUtil.ReleaseComObject(ref vsProject);
			}
		}
		
		#endregion

		#region C++
		/// <summary>
		/// For C++ projects with a VSProject2 object: if LoadReferences left exactly one entry
		/// (mscorlib), the project is checked for being managed. Native projects get an empty
		/// reference list and _isManaged false; managed ones load each reference through the
		/// project service. Exceptions outside the per-reference loop reach LoadProject's handler.
		/// </summary>
		private void LoadVCReferences(EnvDTE.Project project)
		{
			IProjectService projectService =
				(IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

			VSProject2 vsProject = null;
			VSLangProj.References vsReferences = null;

			try {
				vsProject = project.Object as VSProject2;
				if (vsProject != null) {
					vsReferences = VSLangProjWrapper.GetProjectReferences(vsProject);
					if (vsReferences != null) {
						if (_referencedAssemblies.Count == 1) {
							// C++/CLI
							object targetFrameworkVersion = GetPropertyFromProjectDTE(project, "TargetFrameworkVersion");
							// Unmanaged is assumed only when TargetFrameworkVersion is null or 0
							// and no TargetFrameworkMoniker exists.
							if (targetFrameworkVersion == null || (int)targetFrameworkVersion == 0) {
								if (GetPropertyFromProjectDTE(project, "TargetFrameworkMoniker") == null) {
									UnhandledExceptionManager.LogHandler("Is managed: false");
									_referencedAssemblies.Clear();
									_isManaged = false;
									return;
								}
							}

							int referenceCount = 0;
							try {
								// Count + 1 with a strict less-than loop visits indexes 1 through
								// Count; an unreadable Count gives zero iterations.
								referenceCount = vsReferences.Count + 1;
							} catch (System.Exception) {
							}
							for (int i = 1; i < referenceCount; ++i) {
								VSLangProj.Reference reference = null;
								try {
									reference = vsReferences.Item(i);
									if (reference != null) {
										projectService.LoadReference(reference, this);
									}
								} catch (System.Exception ex) {
									UnhandledExceptionManager.LogHandler("LoadVCReferences: error: " + ex);
									((IHandledExceptionService)
										(ServiceManager.Services.GetService(typeof(IHandledExceptionService)))).LogExceptionHandler(ex);
								} finally {
									MemoryUtil.ReleaseComObject(ref reference);
								}
							}
						}
					}
				}
			} finally {
				MemoryUtil.ReleaseComObject(ref vsReferences);
				MemoryUtil.ReleaseComObject(ref vsProject);
			}
		}
		#endregion

		#region Web site

		/// <summary>
		/// Web site projects: subscribes to assembly reference add/remove events, recreates
		/// _referencedAssemblies sized for the references plus one, and loads each reference
		/// through the project service. A project object that is not a VSWebSite raises an error
		/// that is caught and logged here.
		/// </summary>
		private void LoadWeb20References(EnvDTE.Project project)
		{
			IProjectService projectService =
				(IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

			VsWebSite.VSWebSite website = null;
			VsWebSite.AssemblyReferences references = null;
			VsWebSite.VSWebSiteEvents websiteEvents = null;

			try {
				website = project.Object as VsWebSite.VSWebSite;
				if (website != null) {
					references = VsWebSiteWrapper.GetReferences(website);
					websiteEvents = VsWebSiteWrapper.GetWebsiteEvents(website);
					_webReferencesEvents = VsWebSiteWrapper.GetAssemblyReferencesEvents(websiteEvents);

					EventInfo webAssemblyReferenceAdded =
						VsWebSiteWrapper._dispAssemblyReferencesEvents_Event.AssemblyReferenceAdded;
					webAssemblyReferenceAdded.AddEventHandler(_webReferencesEvents,
						ReflectionUtility.Create(webAssemblyReferenceAdded,
							new Action<object>(ReferenceEvents_AssemblyReferenceAdded), "reference"));

					EventInfo webAssemblyReferenceRemoved =
						VsWebSiteWrapper._dispAssemblyReferencesEvents_Event.AssemblyReferenceRemoved;
					webAssemblyReferenceRemoved.AddEventHandler(_webReferencesEvents,
						ReflectionUtility.Create(webAssemblyReferenceRemoved,
							new Action<object>(ReferenceEvents_AssemblyReferenceRemoved), "reference"));

					if (references != null) {
						int assemblyReferencesCount = 0;
						try {
							assemblyReferencesCount = references.Count + 1;
						} catch (System.Exception) {
						}
						_referencedAssemblies = new ProjectReferencesArray(assemblyReferencesCount);

						// References are 1-based, so indexes 1 through Count are read; a failing
						// item is logged and the loop continues with the next.
						for (int i = 1; i < assemblyReferencesCount; ++i) {
							VsWebSite.AssemblyReference reference = null;
							try {
								reference = references.Item(i);
								if (reference != null) {
									IProjectReference projectReference = projectService.LoadAssemblyReference(reference, this);
								}
							} catch (System.Exception ex) {
								UnhandledExceptionManager.LogExceptionHandler(
									"LoadWeb20References->Item: ", ex);
							} finally {
								MemoryUtil.ReleaseComObject(ref reference);
							}
						}
					}
				} else {
					throw new InvalidOperationException("error: Cannot load web 2.0 references for project '" +
						(project.Name) + "'.");
				}
			} catch (System.Exception ex) {
				UnhandledExceptionManager.LogExceptionHandler("LoadWeb20References: ", ex);
			} finally {
				MemoryUtil.ReleaseComObject(ref websiteEvents);
				MemoryUtil.ReleaseComObject(ref references);
				MemoryUtil.ReleaseComObject(ref website);
			}
		}
		#endregion

		#region Database project
		/// <summary>
		/// Database projects: reflection calls ReferenceContainer.GetReferences().ToArray(). The
		/// array is rebuilt with room for every reference plus one, seeded with mscorlib (and the
		/// Visual Basic library for VB), and then filled with one entry per non-null reference.
		/// Nothing changes when any step returns null.
		/// </summary>
		private void LoadDatabaseReferences(EnvDTE.Project project)
		{
			if (project.Object != null) {
				object referenceContainer = ReflectionUtility.GetProperty(
					"ReferenceContainer",
					project.Object);

				if (referenceContainer != null) {
					object referenceContainerInstance =
						ReflectionUtility.RunMethod(
							"GetReferences",
							referenceContainer);

					if (referenceContainerInstance != null) {
						Array referenceContainerArray =
							ReflectionUtility.RunMethod(
								"ToArray",
								referenceContainerInstance) as Array;

						if (referenceContainerArray != null) {
							_referencedAssemblies =
								new ProjectReferencesArray(referenceContainerArray.Length + 1);

							// Add default .Net reference
							_referencedAssemblies.Add(
								new ProjectReference(
									MscorlibAssemblyName,
									262144u));
							ProjectLanguage projectLanguage = Language;
							if (projectLanguage.Equals(ProjectLanguage.VisualBasic)) {
								_referencedAssemblies.Add(
									new ProjectReference(
										MsVBAssemblyName,
										262144u));
							}

							for (int i = 0; i < referenceContainerArray.Length; i++) {
								object reference = referenceContainerArray.GetValue(i);
								if (reference != null) {
									_referencedAssemblies.Add(
										new ProjectReference(
											this,
											reference,
											262144u,
											true));
								}
							}
						}
					}
				}
			}
		}
		#endregion
		#endregion
		#endregion
	}
}

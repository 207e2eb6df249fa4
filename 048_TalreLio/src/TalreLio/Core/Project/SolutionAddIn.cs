/*
 * Builds and maintains the add-in's solution model from the IDE's automation objects. The
 * constructor records the solution's name and path and walks its top-level projects, recursing
 * into folder-kind entries. Each candidate goes through AddProject to CreateProjectByFileName,
 * which builds an IProject through ProjectService and adds only C# and Visual Basic ones to the
 * list. The first project added can fill in an empty solution name and location and set the shared
 * FileUtilityService.RootPath. Renames and removals update both the project list and the project
 * entries held by the parser service's namespaces, so namespaces no longer refer to old or removed
 * project names.
 */
using System;
using System.Globalization;
using System.IO;
using App.PropertyFiles;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Core.Win32;
using VSLangProj;

namespace TalreLio.Core.Project
{
	[Serializable()]
	sealed class SolutionAddIn : AbstractSolution {
		/// <summary>
		/// Resolved from the global service manager at field initialization, before either
		/// constructor body runs.
		/// </summary>
		IStatusBarService _statusBarService = 
			(IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));

		public SolutionAddIn() : base() {
			// for deserialization
		}

		/// <summary>
		/// A null solution leaves the name, location and project list untouched. Otherwise
		/// "C:\src\App.sln" gives the name "App" and keeps the full path as the location, and the
		/// name falls back to that full path if stripping the extension throws.
		/// </summary>
		public SolutionAddIn(EnvDTE.Solution solution) {
			if (solution != null) {
				try {
					_name = Path.GetFileNameWithoutExtension(solution.FullName);
				} catch (System.Exception) {
					_name = solution.FullName;
				}
				_location = solution.FullName;
				LoadSolutionProjects(solution);
			}
		}
		
		/// <summary>
		/// Only EnvDTE.Project inputs are handled, and anything else, including null, returns null.
		/// The project's Name becomes the new IProject's name, and the file path is resolved inside
		/// CreateProjectByFileName.
		/// </summary>
		public override IProject AddProject(object projectIDEObject) {
			EnvDTE.Project project = projectIDEObject as EnvDTE.Project;
			
			if (project != null) {
				string projectName = project.Name;
				return CreateProjectByFileName(projectName, project);
			} else {
				return null;
			}
		}

		/// <summary>
		/// Resolves a path for the project and chooses one of three branches by its form. The first
		/// is an extension ending in PROJ, so ".csproj" upper-cased to ".CSPROJ" matches. The
		/// second is an existing directory, and the third is an http, https or ftp URL. Each branch
		/// builds the IProject the same way and adds it to the list only for C# or Visual Basic,
		/// but still returns other languages to the caller. A null path or any other form returns
		/// null without creating anything.
		/// </summary>
		internal IProject CreateProjectByFileName(string projectName, EnvDTE.Project project) {
			IAmbienceAddInService ambienceAddinService = 
				(IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
			
			bool projectIsDeffered = false;
			projectIsDeffered = LSLUtility.IsInDeferredState(project);
			
			// A deferred project's UniqueName is used as the path, so it is classified by the same
			// extension, directory and URL tests below.
			string fileName = projectIsDeffered ? 
								project.UniqueName : 
								ambienceAddinService.GetIDEProjectFileName(project);
			if (fileName != null) {
				if (Path.GetExtension(fileName).ToUpper(CultureInfo.CurrentCulture).EndsWith("PROJ")) {
					IProject newProject = this.CreateIProjectFromSolutionProject(projectName, project);
					if (newProject != null) {
						if (newProject.Language == ProjectLanguage.CSharp || 
							newProject.Language == ProjectLanguage.VisualBasic) {
							
							// Only the first project added seeds the solution name, location and
							// RootPath, and each only while still empty, so a solution opened
							// through the constructor keeps its own name and path.
							if (_projects.Count == 0) {
								if (_name == null || _name.Length == 0) {
									_name = newProject.Name;
								}
								if (_location == null || _location.Length == 0) {
									_location = newProject.FileName;
								}
								
								if (FileUtilityService.RootPath == null || FileUtilityService.RootPath.Length == 0) {
									FileUtilityService.RootPath = Path.GetDirectoryName(newProject.FileName);
								}
							}
							AddOrReaddProjectToList(newProject);
						}
					}
					return newProject;
				} else if (Directory.Exists(fileName)) {
					IProject newProject = this.CreateIProjectFromSolutionProject(projectName, project);
					if (newProject != null) {
						if (newProject.Language == ProjectLanguage.CSharp || 
							newProject.Language == ProjectLanguage.VisualBasic) {
							
							if (_projects.Count == 0) {
								if (_name == null || _name.Length == 0) {
									_name = newProject.Name;
								}
								
								// Unlike the other branches, this one overwrites RootPath for the
								// first project even if it was already set, and it leaves the
								// location as it was.
								FileUtilityService.RootPath = fileName;
							}
							AddOrReaddProjectToList(newProject);
						}
					}
					return newProject;
				} else if (fileName.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || 
									fileName.StartsWith("https://", StringComparison.OrdinalIgnoreCase) || 
									fileName.StartsWith("ftp://", StringComparison.OrdinalIgnoreCase)) {
										
					IProject newProject = this.CreateIProjectFromSolutionProject(projectName, project);
					if (newProject != null) {
						if (newProject.Language == ProjectLanguage.CSharp || 
							newProject.Language == ProjectLanguage.VisualBasic) {
							
							if (_projects.Count == 0) {
								if (_name == null || _name.Length == 0) {
									_name = newProject.Name;
								}
								
								// For URL projects the root can only come from the project's base
								// directory, and only if that directory exists locally. An empty
								// but non-null RootPath is left alone here.
								if (FileUtilityService.RootPath == null) {
									if (newProject.BaseDirectory != null) {
										if (Directory.Exists(newProject.BaseDirectory)) {
											FileUtilityService.RootPath = newProject.BaseDirectory;
										}
									}
								}
							}
							AddOrReaddProjectToList(newProject);
						}
					}
					return newProject;
				}
			}
			return null;
		}

		/// <summary>
		/// Wraps a standalone document in a miscellaneous-files project. If no root is set yet, the
		/// document's folder becomes the root, so "C:\work\a.cs" gives "C:\work".
		/// </summary>
		internal IProject OpenDocumentProject(EnvDTE.Document document, EnvDTE.Project project) {
			string projectName = project.Name;
			IProject miscProject = CreateMiscFilesProject(projectName, document, project);
			if (FileUtilityService.RootPath == null || FileUtilityService.RootPath.Length == 0) {
				FileUtilityService.RootPath = Path.GetDirectoryName(document.FullName);
			}
			return miscProject;
		}
		
		/// <summary>
		/// The list is indexed by the project file name, while namespaces hold projects by display
		/// name, so the name is captured before the project is cleared and removed. If the lookup
		/// yields null, nothing changes.
		/// </summary>
		public override void RemoveProject(string projectFileName) {
			IProject project = _projects[projectFileName];
			if (project != null) {
				string projectName = project.Name;
				project.Clear();
				_projects.Remove(projectFileName);

				// remove project locations from namespaces
				IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
				NamespaceListDictionary ns = parserService.Namespaces;
				if (ns != null) {
					// Every namespace drops the removed project's name, and namespaces without a
					// project collection are skipped.
					for (int i = 0; i < ns.Count; ++i) {
						INamespace currNs = ns[i];
						if (currNs.Projects != null) {
							if (currNs.Projects.Contains(projectName)) {
								currNs.Projects.Remove(projectName);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Re-reads the name and location from the IDE's current solution, with the same full-path
		/// fallback as the constructor. The COM reference is released in finally even if reading
		/// the solution throws.
		/// </summary>
		public override void RenameSolution() {		
			EnvDTE.Solution solution = null;
			IAmbienceAddInService ambienceAddinService = 
				(IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
			try {
				solution = ambienceAddinService.ApplicationObject.Solution;

				try {
					_name = Path.GetFileNameWithoutExtension(solution.FullName);
				} catch (Exception) {
					_name = solution.FullName;
				}
				_location = solution.FullName;
			} finally {
				MemoryUtil.ReleaseComObject<EnvDTE.Solution>(ref solution);
			}
		}

		/// <summary>
		/// Finds the stored project under oldName and gives it the IDE project's new name and file
		/// name. It then re-adds the project so the deferred-duplicate check in
		/// AddOrReaddProjectToList runs again. Nothing changes if oldName is empty, the old entry
		/// is missing, or the IDE returns no file name.
		/// </summary>
		public override void RenameProject(object projectIDEObject, string oldName) {
			EnvDTE.Project project = projectIDEObject as EnvDTE.Project;
			if (project != null) {
				IAmbienceAddInService ambienceAddinService = 
					(IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
				string fileName = ambienceAddinService.GetIDEProjectFileName(project);
				if (oldName != null && oldName.Length > 0) {
					IProject projectToModify = _projects[oldName];
					if (projectToModify != null && fileName != null) {
						// The previous name is kept because namespaces still list the project
						// under it.
						string projectName = projectToModify.Name;
						projectToModify.Name = project.Name;
						projectToModify.FileName = fileName;

						_projects.Remove(oldName);
						this.AddOrReaddProjectToList(projectToModify);

						// update project locations in namespaces
						IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
						NamespaceListDictionary ns = parserService.Namespaces;
						if (ns != null) {
							for (int i = 0; i < ns.Count; ++i) {
								INamespace currNs = ns[i];
								if (currNs.Projects != null) {
									// Each namespace that referenced the old name is pointed at
									// the same IProject under its new name.
									if (currNs.Projects.Contains(projectName)) {
										currNs.Projects.Remove(projectName);
										currNs.Projects.Add(projectToModify.Name, projectToModify);
									}
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Creates a project named after the IDE project but located at the document's path and
		/// fills it from that document. It becomes the solution's miscellaneous-files project,
		/// replacing any earlier one. The cast expects ProjectService to return an
		/// AbstractProjectAddIn here.
		/// </summary>
		internal IProject CreateMiscFilesProject(string projectName, EnvDTE.Document document, EnvDTE.Project project) {
			if (document != null) {
				IProject misc = ProjectService.CreateProject(this, projectName, 
					document.FullName, true);
				((AbstractProjectAddIn)misc).LoadMiscFilesProject(document, project);
				
				_miscFilesProject = misc;
			
				return misc;
			} else {
				return null;
			}
		}

		/// <summary>
		/// Resets the size counter and loads projects only when the solution reports at least one.
		/// A Count that throws is treated as zero.
		/// </summary>
		private void LoadSolutionProjects(EnvDTE.Solution solution) {					
			_size = 0;

			IProgressMonitor monitor = null;
			int preWorkAmount = 0;

			EnvDTE.Projects projects = null;
			
			if (solution != null) {
				projects = solution.Projects;
				
				int projectsCount = 0;
				try {
					projectsCount = projects.Count;
				} catch (Exception) { }
				
				if (projects != null && projectsCount > 0) {
					LoadProjectsFromSolutionProjects(projects, monitor);
				}
			}
			
			if (monitor != null && preWorkAmount > 0) {
				monitor.Done();
			}
		}

		/// <summary>
		/// Walks a folder-kind project's items from 1 to Count, as EnvDTE collections are 1-based,
		/// and adds each item's subproject, recursing into nested folders of the same kind. A
		/// failure on one item is logged and the loop moves on, so one broken entry does not stop
		/// the rest.
		/// </summary>
		private void LoadProjectsFromSolutionFolder(EnvDTE.Project subProject) {
			try {
				EnvDTE.ProjectItems items = subProject.ProjectItems;
				
				if (items != null) {
					int projectItemsCount = 0;
					try {
						projectItemsCount = items.Count;
					} catch (Exception) { }
					
					for (int i = 1; i <= projectItemsCount; i++) {
						try {
							EnvDTE.ProjectItem item = null;
							try {
								item = items.Item(i);
							} catch (Exception ex) {
								UnhandledExceptionManager.LogExceptionHandler("LoadProjectsFromSolutionFolder->Item: ", ex);
							}
							if (item != null) {
								EnvDTE.Project project = null;
								try {
									project = item.SubProject;
								} catch (Exception ex) {
									UnhandledExceptionManager.LogExceptionHandler("LoadProjectsFromSolutionFolder->SubProject: ", ex);
								}
								if (project != null) {
									string kind = string.Empty;
									try {
										kind = project.Kind;
									} catch (Exception) { }
									// This is the same kind GUID tested in
									// LoadProjectsFromSolutionProjects, and entries of this kind
									// are treated as containers rather than projects.
									if ("{66A26720-8FB5-11D2-AA7E-00C04F688DDE}".Equals(kind)) {
										LoadProjectsFromSolutionFolder(project);
									} else {
										string _ = string.Empty;
										try {
											// Reading FullName works as a probe, so a subproject
											// whose FullName throws is skipped rather than added.
											_ = project.FullName;
										} catch (Exception) {
											continue;
										}
										IProject newProject = AddProject(project);
									}
								} else {	
									try {
										UnhandledExceptionManager.LogHandler("LoadProjectsFromSolutionFolder->" +
											"SubProject is null for ProjectItem: " + item.Name);
									} catch (Exception) { }
								}
							}
						} catch (Exception ex) {	
							IHandledExceptionService handledException = 
								(IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
							handledException.LogExceptionHandler(ex);
						}
					}
				}
			} catch (Exception ex) {	
				IHandledExceptionService handledException = 
					(IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledException.LogExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Loads top-level projects in index order from 1 to Count, passing folder kinds to
		/// LoadProjectsFromSolutionFolder and everything else to AddProject. It sorts the list once
		/// after all of them, nested ones included, have been handled. Each project's COM reference
		/// is released in finally whether or not loading it failed.
		/// </summary>
		private void LoadProjectsFromSolutionProjects(EnvDTE.Projects projects, IProgressMonitor monitor) {
			int few = 1;
			
			int totalWork = 0;		
			try {
				totalWork = projects.Count;
			} catch (Exception) { }
			
			if (monitor != null) {
				if (totalWork > 0) {
					monitor.BeginProgress("", totalWork);
				}
			}

			if (totalWork > 0) {
				for (int i = 1; i <= totalWork; ++i) {
					EnvDTE.Project project = null;
					try {
						project = projects.Item(i);
						if (project != null) {
							bool projectIsInDeferredState = false;
							projectIsInDeferredState = LSLUtility.IsInDeferredState(project);
							if (monitor != null) {
								monitor.Worked(few++);
							}

							string kind = string.Empty;
							try {
								kind = project.Kind;
							} catch (Exception) { }
							if ("{66A26720-8FB5-11D2-AA7E-00C04F688DDE}".Equals(kind)) {
								LoadProjectsFromSolutionFolder(project);
							} else {
								string seal = string.Empty;
								try {
									// A loaded project is added only when its kind is not this
									// (unmodeled) GUID and its FullName can be read; deferred
									// projects are added regardless of kind.
									if (!projectIsInDeferredState) {
										if (!"{67294A52-A4F0-11D2-AA88-00C04F688DDE}".Equals(kind)) {
											string nameCheck = project.FullName;
										} else {
											continue;
										}
									}
								} catch (Exception) {
									continue;
								}
								IProject newProject = AddProject(project);
							}
						}
					} catch (Exception ex) {	
						IHandledExceptionService handledException = 
							(IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
						handledException.LogExceptionHandler(ex);
					}
					finally {
						MemoryUtil.ReleaseComObject<EnvDTE.Project>(ref project);
					}
				}
				
				if (this._projects != null) {
					this._projects.Sort();
				}
			}
		}

		/// <summary>
		/// A miscellaneous-files result from ProjectService is returned without loading from the
		/// IDE project. Any other non-null result is filled through LoadProject first.
		/// </summary>
		private IProject CreateIProjectFromSolutionProject(string projectName, EnvDTE.Project project) {
			IProject newProject = ProjectService.CreateProject(this, projectName, project, true);
			if (newProject != null) {
				if (!(newProject is MiscFilesProjectAddIn))
				{
					((AbstractProjectAddIn)newProject).LoadProject(project);
				}
			}
			return newProject;
		}

		/// <summary>
		/// If a project with the same UniqueName is already listed and still deferred, it is
		/// removed first so the loaded version replaces it. A non-deferred match stays, and the new
		/// project is added alongside it.
		/// </summary>
		private void AddOrReaddProjectToList(IProject newProject) {
			IProject p = this.GetProjectByProjectUniqueName(newProject.UniqueName);
			if (p != null) {
				if (p.IsInDeferredState) {
					this.RemoveProject(p.FileName);
				}
			}
			this._projects.Add(newProject);
		}
	}
}

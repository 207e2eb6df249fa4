/*
 * Loads a solution file into a list of projects. The constructor records the file's path and name,
 * then reads the whole file. It first sets the global tools version from the format header, then
 * matches every project entry. Each entry that is not skipped is resolved against the solution's
 * folder and passed through AddSupportedProject. That method creates the project, but it keeps
 * only C# and Visual Basic projects in the shared _projects list, which is then sorted.
 */
#region Using directives
using System;
using System.IO;
using System.Globalization;
using System.Text.RegularExpressions;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Project;
using TalreLio.Core.Services;
using TalreLio.Core.ExceptionHandling;
#endregion

namespace App.PropertyFiles {
	internal sealed class ProjectSolution : AbstractSolution {
		private const string projectGuid = "PROJ";
		private const string ExternalProjectGuid = "Set of files";
		/// <summary>
		/// Looked up once per instance and may be null, so every use is guarded.
		/// </summary>
		private IStatusBarService statusBarService = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
		
		public ProjectSolution() { }

		/// <summary>
		/// projectName is passed on as the default namespace for every loaded project, not used as
		/// a name.
		/// </summary>
		public ProjectSolution(string fullName, string projectName) {
			_location = fullName;
			_name = Path.GetFileNameWithoutExtension(fullName);
			LoadSolutionProjects(fullName, projectName);
		}

		#region implementation
		/// <summary>
		/// AddProject always returns null and adds nothing; the other three overrides do nothing.
		/// </summary>
		public override IProject AddProject(object projectIDEObject) {
			return null;
		}
		public override void RenameProject(object projectIDEObject, string oldName) { }

		public override void RemoveProject(string projectFileName) { }

		public override void RenameSolution() { }
		#endregion

		public IProject CreateProject(string name, string guid, string location, string defaultNamespace) {
			IProject project = ProjectService.CreateProject(this, name, location, false);
			((MsBuildProjectBase)project).LoadProject(location, guid, defaultNamespace);
			return project;
		}

		public IProject AddProjectFromPath(string location, string guid, string defaultNamespace) {
			return AddSupportedProject(Path.GetFileNameWithoutExtension(location), guid, location, defaultNamespace);
		}

		public IProject AddSupportedProject(string friendlyName, string guid, string location, string defaultNamespace) {
			// Accepts any extension ending in PROJ after upper-casing (".csproj" becomes
			// ".CSPROJ") or an existing directory. Any other location returns null without
			// creating anything.
			if (Path.GetExtension(location).ToUpper(CultureInfo.CurrentCulture).EndsWith(projectGuid) ||
				Directory.Exists(location)) {

				IProject project = CreateProject(friendlyName, guid, location, defaultNamespace);
				// The project is created and returned whatever its language, but only C# and
				// Visual Basic projects are kept in _projects.
				if(project.Language == ProjectLanguage.CSharp || project.Language == ProjectLanguage.VisualBasic) {
					_projects.Add(project);
				}
				return project;
			}
			return null;
		}

		/// <summary>
		///  Reads the projects listed in the solution file.
		/// </summary>
		private void LoadSolutionProjects(string fileName, string DefaultNamespace) {
			int i;
			int worked = 0;
			IProgressMonitor progressMonitor = null;
			if(statusBarService != null) {
				progressMonitor = statusBarService.ProgressMonitor;
			}
			string content;
			FileUtilityService.GetContentFromFile(fileName, out content);
			try {
				// For the header "Format Version 12.00" the group captures "12". Values outside
				// the switch leave Constants.Version unchanged, and a missing header simply sets
				// nothing.
				Regex versionRegex = new Regex("Microsoft Visual Studio Solution File, Format Version (?<ToolsVersion>[^.]+).00");
				Match versionMatch = versionRegex.Match(content);
				if(versionMatch != null) {
					if(versionMatch.Groups != null) {
						if(versionMatch.Groups.Count > 0) {
							if(versionMatch.Groups["ToolsVersion"] != null) {
								string ToolsVersion = versionMatch.Groups["ToolsVersion"].Value;
								switch(ToolsVersion) {
									case "15":
										TalreLio.Core.Constants.Version = "15.0";
										break;
									case "14":
										TalreLio.Core.Constants.Version = "14.0";
										break;
									case "13":
										TalreLio.Core.Constants.Version = "12.0";
										break;
									case "12":
										// Format 12 is shared, so the header text decides between
										// "12.0" and "11.0".
										if(content.IndexOf(" Visual Studio 2013") > 0) {
											TalreLio.Core.Constants.Version = "12.0";
										} else {
											TalreLio.Core.Constants.Version = "11.0";
										}
										break;
									case "11":
										TalreLio.Core.Constants.Version = "10.0";
										break;
									case "10":
										TalreLio.Core.Constants.Version = "9.0";
										break;
									case "9":
										TalreLio.Core.Constants.Version = "8.0";
										break;
								}
							}
						}
					}
				}
			} catch(Exception ex) {
				// A failure here is logged and loading continues with the project entries.
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
			// For a line like Project("{A}") = "App", "App\App.csproj", "{B}", the match captures
			// type A, name App, path App\App.csproj and guid "{B}".
			Regex reg = new Regex("Project\\(\\s*\\x22\\s*\\{(?<ProjectTypeGuid>[\\w|\\-]+)+\\}\\s*\\x22\\s*\\)\\s*=\\s*\\x22(?<ProjectName>[^\\x22]+)+\\x22\\s*,\\s*\\x22(?<ProjectPath>[^\\x22]+)\\x22\\s*,\\s*\\x22\\s*(?<ProjectGuid>[^\\x22]+)\\x22");
			MatchCollection projects = reg.Matches(content);
			if(progressMonitor != null) {
				progressMonitor.BeginProgress(string.Empty, projects.Count);
			}
			for(i = 0; i < projects.Count; ++i) {
				if(progressMonitor != null) {
					// Reports 0, 1, 2 and so on before each entry, against the total given to
					// BeginProgress.
					progressMonitor.Worked(worked++);
				}
				string name = projects[i].Groups["ProjectName"].Value;
				string path = projects[i].Groups["ProjectPath"].Value;
				string guid = projects[i].Groups["ProjectGuid"].Value;
				string projectTypeGuid = projects[i].Groups["ProjectTypeGuid"].Value;
				
				// ignore solution folders
				if(String.IsNullOrEmpty(projectTypeGuid) || String.Compare(projectTypeGuid, "2150E333-8FDC-42A3-9474-1A3956D46DE8", StringComparison.InvariantCultureIgnoreCase) != 0) {
					string project = Path.GetDirectoryName(fileName);
					// Relative project paths in the solution are resolved from the solution file's
					// directory.
					string projectLocation = FileUtilityService.RelativeToAbsolutePath(project, path);
					if(statusBarService != null) {
						statusBarService.Message = String.Format(CultureInfo.CurrentCulture, "Loading {0} project...", path);
					}
					AddSupportedProject(name, guid, projectLocation, DefaultNamespace);
				}
					
			}
			
			if(_projects != null) {
				_projects.Sort();
			}
			if(progressMonitor != null) {
				progressMonitor.Done();
			}
		}
	}
}

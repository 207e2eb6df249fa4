/*
 * Loads a Visual Studio solution file into the solution model. The constructor records the file's
 * path and name, then Init reads the text, sets the shared Constants.Version from the format
 * header, and scans every Project(...) entry. Each entry that is not a solution folder has its
 * path made absolute against the solution's directory and goes through LoadProject. LoadProject
 * builds an MsBuildProject via CreateProject and keeps only C# and Visual Basic projects in
 * _projects, which is sorted at the end. Status-bar messages and a progress monitor report the
 * scan when that service is available, and adding, renaming and removing projects do nothing here.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Project;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeObjectModel.SourcePath;

namespace ErrorReporting
{
    internal sealed class VisualStudioSolution : AbstractSolution
    {
        private const string projectExtensionSuffix = "PROJ";
        private const string unknownProject = "Set of files";
        /// <summary>
        /// Looked up once when the instance is created; it may be null, so every use in Init is
        /// guarded and loading then runs without any status or progress output.
        /// </summary>
        private IStatusBarService statusBarService = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));

        public VisualStudioSolution()
        {
        }

        /// <summary>
        /// _name is taken from the file path, while the name argument is handed to each project as
        /// its solution name by Init. The last flag only turns on console lines for loaded
        /// projects.
        /// </summary>
        public VisualStudioSolution(string fileName, string name, string language, bool showSolutionGuid)
        {
            _location = fileName;
            _name = Path.GetFileName(fileName);
            Init(fileName, name, language, showSolutionGuid);            
        }

        public override IProject AddProject(Object projectIDEObject)
        {
            // Returns no project, so callers get null and nothing is added to _projects.
            return null;
        }

        public override void RenameProject(Object projectIDEObject, string oldName)
        {
            
        }

        public override void RemoveProject(string projectFileName)
        {
        }

        public override void RenameSolution()
        {
        }

        #region Private Helpers
        public IProject CreateProject(string projectName, string projectGuid, string projectFullPath, string solutionName, string language)
        {
            // The project service must hand back an MsBuildProject, since the cast throws
            // InvalidCastException otherwise; Load then reads the project file with the solution's
            // GUID, name and language.
            IProject project = ProjectService.CreateProject(this, projectName, projectFullPath, false);
            ((MsBuildProject) project).Load(projectFullPath,
                                            projectGuid,
                                            solutionName,
                                            language);
            return project;
        }
        public IProject LoadProject(string projectPath, string projectGuid, string solutionName, string language)
        {
            // Uses the file name as the project name, so a path ending in App/App.csproj gives the
            // name App.csproj.
            return LoadProject(Path.GetFileName(projectPath), projectGuid, projectPath, solutionName, language);
        }

        public IProject LoadProject(string projectName, string projectGuid, string projectFullPath, string solutionName, string language)
        {
            // Accepts any extension whose uppercase form ends in PROJ, so .csproj, .vbproj and
            // .vcxproj all pass, and also a path that is an existing directory; anything else,
            // such as a .txt entry, yields null without creating a project.
            if (Path.GetExtension(projectFullPath).ToUpper(CultureInfo.InvariantCulture).EndsWith(projectExtensionSuffix) || Directory.Exists(projectFullPath))
            {
                IProject result = CreateProject(projectName, projectGuid, projectFullPath, solutionName, language);
                // Projects in other languages are still created and returned to the caller but
                // never join _projects, so they are left out of the solution's list and its sort.
                if (result.Language == ProjectLanguage.CSharp || result.Language == ProjectLanguage.VisualBasic)
                {
                    _projects.Add(result);
                }
                return result;
            }
            else
            {
                return null;
            }
        }

        void Init(string FileName, string Name, string Language, bool showSolutionGuid)
        {
            IProgressMonitor progress = null;
            if (this.statusBarService != null)
            {
                progress = this.statusBarService.ProgressMonitor;
            }

            string fileContent;
            FileUtilityService.GetContentFromFile(FileName, out fileContent);
                        
            try
            {
                // ToolsVersion is the text before the first dot, so "Format Version 12.00" gives
                // "12"; the switch below then maps each format number to a tools version that
                // differs from it.
                Match match = Regex.Match(fileContent, "Microsoft Visual Studio Solution File, Format Version (?<ToolsVersion>[^.]+).00");
                if (match != null )
                {
                    if (match.Groups != null)
                    {
                        if (match.Groups.Count > 0)
                        {
                            if (match.Groups["ToolsVersion"] != null)
                            {
                                string version = match.Groups["ToolsVersion"].Value;
                                switch(version)
                                {
                                    case "9":     Constants.Version = "8.0"; break;
                                    case "10":    Constants.Version = "9.0"; break;
                                    case "11":    Constants.Version = "10.0"; break;
                                    case "12": 
                                        {
                                            // Format 12 is written by several tool versions, so the
                                            // VisualStudioVersion line gives the major version; without
                                            // it, the " Visual Studio 2013" marker in the header tells
                                            // them apart; a marker at index 0 would not count.
                                            Match vsMatch = Regex.Match(fileContent, "VisualStudioVersion\\s*=\\s*(?<Major>\\d+)\\.");
                                            // For example, a format-12 file containing
                                            // "VisualStudioVersion = 14.0.25420.1" gets "14.0",
                                            // while one with neither that line nor the 2013 marker
                                            // gets "11.0".
                                            if (vsMatch.Success)
                                                Constants.Version = vsMatch.Groups["Major"].Value + ".0";
                                            else if (fileContent.IndexOf(" Visual Studio 2013") > 0)
                                                Constants.Version = "12.0";
                                            else
                                                Constants.Version = "11.0"; break;
                                        }
                                    case "13":    Constants.Version = "12.0"; break;
                                    case "14":    Constants.Version = "14.0"; break;
                                    case "15":    Constants.Version = "15.0"; break;
                                    case "16":    Constants.Version = "16.0"; break;
                                    case "17":    Constants.Version = "17.0"; break;
                                    // An unrecognised format leaves Constants.Version as it was,
                                    // and because it is a static value, every solution shares it.
                                    default:      break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failure while reading the version is logged, and project scanning still goes
                // ahead.
                UnhandledExceptionManager.LogExceptionHandler(e);
            }

            // find all projects in the solution
            MatchCollection projMatches = Regex.Matches(fileContent, "Project\\(\\s*\\x22\\s*"
                                                                     + "\\{(?<ProjectTypeGuid>[\\w|\\-]+)+\\}"
                                                                     + "\\s*\\x22\\s*\\)\\s*=\\s*\\x22(?<ProjectName>[^\\x22]+)+"
                                                                     + "\\x22\\s*,\\s*\\x22(?<ProjectPath>[^\\x22]+)\\x22\\s*,"
                                                                     + "\\s*\\x22\\s*(?<ProjectGuid>[^\\x22]+)\\x22");

            // The pattern above matches entries such as Project("{type}") = "App",
            // "App\App.csproj", "{guid}"; the type GUID is captured without braces, but the
            // project GUID keeps its braces. The progress total counts every match, solution
            // folders included.
            if (progress != null)
                progress.BeginProgress(string.Empty, projMatches.Count);
            int count = 0;
            for (int i = 0; i < projMatches.Count; ++i)
            {
                // Worked receives the count before it is incremented, so the first entry reports 0
                // and the last reports one less than the total.
                if (progress != null)
                    progress.Worked(count++);
                // Each named group matches once per entry, so Captures[0] holds that entry's
                // single value.
                string projectName     = projMatches[i].Groups["ProjectName"].Captures[0].Value;
                string projectPath     = projMatches[i].Groups["ProjectPath"].Captures[0].Value;
                string projectGuid     = projMatches[i].Groups["ProjectGuid"].Captures[0].Value;
                string projectTypeGuid = projMatches[i].Groups["ProjectTypeGuid"].Captures[0].Value;
                
                if( string.IsNullOrEmpty(projectTypeGuid) || string.Compare(projectTypeGuid, "2150E333-8FDC-42A3-9474-1A3956D46DE8", StringComparison.InvariantCultureIgnoreCase) != 0) // ignore solution folders
                {
                    // Relative project paths from the solution are resolved against the folder
                    // that holds the solution file.
                    string fullPath = FileUtilityService.RelativeToAbsolutePath(Path.GetDirectoryName(FileName), projectPath);
                    if ( this.statusBarService != null )
                        this.statusBarService.Message = string.Format(CultureInfo.CurrentCulture, "Loading {0} project...", projectPath);
                    // Passes the display name from the solution entry rather than the file name;
                    // the returned project may be null and is not used further here.
                    IProject project = LoadProject(projectName, projectGuid, fullPath, Name, Language);

                    // The line is written for every entry that is not a solution folder, even when
                    // LoadProject returned null.
                    if (showSolutionGuid)
                        Console.WriteLine(string.Format("Loaded project \"{0}\"", projectName));
                }
            }

            if (_projects != null)
                _projects.Sort();
            if (progress != null)
                progress.Done();
            // Clears the last "Loading ..." message once all entries are processed.
            if (this.statusBarService != null)
                this.statusBarService.Message = string.Empty;
        }
        #endregion
    }
}

/*
 * Runs rule validation for single code elements and reports each failure as a parse error, both in
 * ParseErrorCount and as rows in the output view. It also estimates how many progress steps an
 * analysis run will take, enforces the violation cap, and pushes violations into the Visual Studio
 * error list with a handler that navigates back to the source. PrepareAnalysis must run before an
 * analysis, because it sets MaxViolations, which AddViolations reads, and creates ClassCache,
 * which ReleaseAnalysis later drops along with CachedType. For large solutions, PrepareAnalysis
 * may also ask the user to switch the parser from memory to speed optimization.
 */
using System;
using System.Drawing;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;

using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Core.ExceptionHandling;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Exceptions;
using Constants = TalreLio.Core.Constants;

namespace Analysis
{
    internal sealed partial class AnalyzeService : AbstractService, IAnalyzeService
    {
        #region private methods

        /// <summary>
        /// Returns the violations that the rule service finds for one element, or null whenever
        /// validation throws, so callers must accept a null result as well as an array.
        /// </summary>
        private IRule[] ValidateElement(IElementInfo cClassToAnalyze, IProjectFile cProjectFile, IProject cProject, FxCopMappingAttribute[] typesFiltered, 
            FxCopMappingAttribute[] namespaceFilteredTypes, FxCopMappingAttribute[] globalFilteredTypesAndMembers,
            FxCopMappingAttribute[] globalFilteredNamespaces)
        {
            IHandledExceptionService serv;
            try
            {
                // When no project is passed, the file's project is used, so a call with both
                // project and file null reaches the rule service with a null project.
                if (cProject == null)
                {
                    cProject = cProjectFile == null ? null : cProjectFile.Project;
                }
                return ruleService.Validate(cProject, cClassToAnalyze, typesFiltered, namespaceFilteredTypes,
                    globalFilteredTypesAndMembers, globalFilteredNamespaces);
            }
            catch(ParserException ex)
            {
                // A parser failure is counted and written to the output view with its line and
                // column, and is not sent to the handled-exception service.
                ParseErrorCount++;

                //prepare exception error message
                if (cProjectFile != null && outputView != null) outputView.AddRow(string.Format("\n  Analyzing file - {0}", cProjectFile.FullName));
                // The file name becomes an empty string when no file is known, so the error row is
                // still written.
                if(outputView != null) outputView.AddRow(string.Format(CultureInfo.CurrentCulture, "\n  error: {0} (line: {1}, col: {2}) : {3}", cProjectFile == null ? string.Empty : cProjectFile.FullName, ex.Line, ex.Column, ex.ToString()));
            }
            catch(Exception ex)
            {
                // Any other failure is counted the same way, but it is also offered to the
                // handled-exception service unless SuppressExceptionHandler is set.
                ParseErrorCount++;

                serv = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				if(!SuppressExceptionHandler)
				{
					serv.HandledExceptionHandler(ex);//better to show it
				}

                //handle error, log it somewhere
               if(cProjectFile != null && outputView != null) outputView.AddRow(string.Format(CultureInfo.CurrentCulture, "\n  Analyzing file - {0}", cProjectFile.FullName));
                // The error row names the element by its fully qualified name only when it is an
                // ICodeElementInfo, and uses an empty string otherwise.
                ICodeElementInfo el = cClassToAnalyze as ICodeElementInfo;
                if(outputView != null) outputView.AddRow(string.Format(CultureInfo.CurrentCulture, "\n  error: {0} : {1}", el == null ? string.Empty : el.FullyQualifiedName, ex.ToString()));
            }
            return null;
        }

        #region Count Violations

        /// <summary>
        /// Counts steps for the whole solution by passing a null project to the overload below.
        /// </summary>
        private int CalculateProgressSteps()
        {
            return CalculateProgressSteps((IProject)null);
        }

        private int CalculateProgressSteps(IProject project)
        {
            //count total number of violations to be able to show progress
            ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
            IPropertyService ps = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            // With ParseAllSolution off, the base count is the parser's ParseInformationCount;
            // with it on, a fixed base of 2 is used instead.
            bool analyzeSolution = ps.GetProperty("ParseAllSolution", false);
            int ret = 0;
            if (!analyzeSolution)
            {
                SolutionParserService parser = (SolutionParserService)ServiceManager.Services.GetService(typeof(SolutionParserService));
                ret = parser.ParseInformationCount;
            }
            else
            {
                //need to get Count of "Default"
                ret = 2; //just use 1 more
            }

            // Adds three fixed steps, then one step per project plus one per file. For example,
            // with ParseInformationCount 4 and a single project of 10 files, the total is
            // 4+3+1+10+1 = 19.
            ret += 1 + 1 + 1;
            // Without a loaded solution, no per-project or per-file steps are added, only the base
            // and fixed ones.
            if(solution != null)
            {
                if(project != null)
                {
                    ret += 1;//project

                    ProjectFileListDictionary files = project.ProjectFiles;
                    if(files != null)
                        ret += files.Count;

                }
                else
                {
                    //for each project
                    ProjectListDictionary projects = solution.Projects;
                    if(projects != null)
                    {
                        for(int i = 0, cProjects = projects.Count; i < cProjects; i++)
                        {
                            IProject pojectItem = projects[i];
                            if(gridService != null)
                            {
                                // Projects the grid service already holds are skipped, so their
                                // files add no steps.
                                if(gridService.ContainsProject(pojectItem))
                                    continue;
                            }

                            ret += 1;//project

                            ProjectFileListDictionary files = pojectItem.ProjectFiles;
                            if(files != null)
                                ret += files.Count;
                        }
                    }
                }
            }
            ret += 1;//done

            return ret;
        }

        /// <summary>
        /// Counts steps for an explicit file list: the base, one step, one per file, and a final
        /// step. For example, with ParseAllSolution on and 5 files, the total is 2+1+5+1 = 9.
        /// </summary>
        private int CalculateProgressSteps(IProjectFile[] cFiles)
        {
            //count total number of violations to be able to show progress
            IPropertyService ps = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            bool analyzeSolution = ps.GetProperty("ParseAllSolution", false);
            int ret = 0;
            if(!analyzeSolution)
            {
                SolutionParserService parser = (SolutionParserService)ServiceManager.Services.GetService(typeof(SolutionParserService));
                ret = parser.ParseInformationCount;
            }
            else
            {
                //need to get Count of "Default"
                ret = 2; //just use 1 more
            }

            ret += 1;
            if(cFiles != null)
                ret += cFiles.Length;
            
            ret += 1;//done

            return ret;
        }

        #endregion

        /// <summary>
        /// Clears the cached type, calls ResolveFactoryType, and then empties both the profile
        /// service and the rule service.
        /// </summary>
        private void ResetRules()
        {
            CachedType = null;
            ResolveFactoryType();

            IProfileService serv = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
            serv.Clear();
            ruleService.Clear();
        }

        private void PrepareAnalysis(bool inEditor)
        {
            IPropertyService ps = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            // A missing setting gives -1, which AddViolations treats as no cap.
            MaxViolations = ps.GetProperty("MaxViolationsToReport", -1);

            // The solution size check is skipped for in-editor analysis, so the memory prompt can
            // only appear for a solution-wide run.
            if(!inEditor)
            {
                //check file size
                IProjectService serv = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                ISolution currentSolution = serv.CurrentOpenSolution;
                if(currentSolution != null)
                {
                    long totalFileSize = currentSolution.Size;
                    if(totalFileSize > LargeSolutionSizeThreshold)
                    {
                        //File.size > 5MB - ask memory
                        PromptLowMemoryMode();
                    }
                }
            }

            // A fresh class cache and a zeroed line total are created for each run;
            // ReleaseAnalysis sets the cache back to null.
            ClassCache = new ClassListDictionary();
            totalLines = 0;
        }

        private void ReleaseAnalysis()
        {
            CachedType = null;
            ClassCache = null;
        }

        private void PromptLowMemoryMode()
        {
            IParserService serv = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            // The prompt is shown only while the parser is optimized for memory and the registry
            // key that IsWow64RegistryPresent checks cannot be opened.
            if(serv.Optimization == OptimizeFor.Memory)
            {
                //ask
                if(!IsWow64RegistryPresent())
                {
                    Icon icon = IconResources.App;
                    // The dialog is disposed in the finally block even if showing it throws.
                    PerformanceMessageBox dialog = new PerformanceMessageBox(LargeSolutionPrompt, Constants.ApplicationShortName, MessageBoxIcon.Question, icon, 100);
                    try
                    {
                        WinWrapper parent = new WinWrapper();
                        IAmbienceAddInService ambience = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                        if(ambience != null)
                        {
                            // The owner wrapper gets the host application object only when the
                            // ambience service is available.
                            parent.applicationObject = ambience.ApplicationObject;
                        }
                        DialogResult result = dialog.ShowDialog(parent);
                        if(result == DialogResult.Yes)
                        {
                            // Answering Yes switches the parser to speed optimization and turns
                            // off later memory prompts through ShowMemoryPrompt.
                            serv.Optimization = OptimizeFor.Speed;
                            ShowMemoryPrompt = false;
                        }
                    }
                    finally
                    {
                        if(dialog != null)
                            dialog.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Throws MaxViolationsExceedException instead of adding when the run would pass the cap
        /// set in PrepareAnalysis, and leaves Violations unchanged in that case.
        /// </summary>
        private void AddViolations(IRule[] rules)
        {
            if(MaxViolations >= 0)
            {
                // The check uses only the violations already held, not the incoming batch. For
                // example, with MaxViolations 50, violationCount 10 and 40 stored, 50 >= 50
                // throws; with 39 stored, the whole batch is added whatever its size.
                if(violationCount+Violations.Count >= MaxViolations)
                {
                    throw new MaxViolationsExceedException();
                }
            }
            Violations.AddRange(rules);
        }

        private void LogUnhandledException(string error)
        {
            // Logging happens only when LogUnhandledExceptions is set, and any failure inside the
            // log handler is swallowed so it cannot interrupt the caller.
            if(LogUnhandledExceptions)
            {
                try
                {
                    if(error != null)
                        UnhandledExceptionManager.LogHandler(error);
                }
                catch(Exception) {}
            }
        }

        /// <summary>
        /// Null collections are ignored; otherwise the flag is passed through with a null first
        /// argument.
        /// </summary>
        private void DeserializeClasses(ClassBaseCollection classes, bool flag)
        {
            if(classes != null)
                classes.Deserialize(null, flag);
        }
        
        /// <summary>
        /// Same null handling as DeserializeClasses, but it calls Cleanup instead.
        /// </summary>
        private void CleanupClasses(ClassBaseCollection classes, bool flag)
        {
            if(classes != null)
                classes.Cleanup(null, flag);
        }

        /// <summary>
        /// Returns true only when the HKLM subkey opens for reading; a missing key or any exception
        /// while opening it gives false.
        /// </summary>
        private bool IsWow64RegistryPresent()
        {
            try
            {
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432node", false);
                if(key != null)
                    return true;
            }
            catch(Exception) {}
            return false;
        }

        /// <summary>
        /// Matches by project name without regard to case, using the invariant culture. Entries
        /// with a null name never match, and a null collection returns false.
        /// </summary>
        internal static bool ContainsProject(IProject project, ProjectCollection projects)
        {
            if(projects != null)
            {
                for(int i = 0, count = projects.Count; i < count; i++)
                {
                    ProjectCollection.ProjectItem item = projects[i];
                    if(project.Name != null && item.Project != null)
                    {
                        // Comparing lengths first rejects most names cheaply before the
                        // case-insensitive compare runs.
                        if(project.Name.Length == item.Project.Length &&
                            string.Compare(project.Name, item.Project, true, CultureInfo.InvariantCulture) == 0)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Matches a file by its full path without regard to case, using the same length check and
        /// the same null rules as ContainsProject.
        /// </summary>
        internal static bool ContainsFile(IProjectFile file, FileCollection files)
        {
            if(files != null)
            {
                for(int i = 0, count = files.Count; i < count; i++)
                {
                    FileCollection.FileItem item = files[i];
                    if(file.FullName != null && item.FileName != null)
                    {
                        if(file.FullName.Length == item.FileName.Length &&
                            string.Compare(file.FullName, item.FileName, true, CultureInfo.InvariantCulture) == 0)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        #endregion

        #region private visitor methods

        private void ReportSummary(int totalViolations, int maxViolationsToReport, int totalFilesCount, int skipped)
        {
			// The second figure is the difference of the two counts. For example, with 120 found
			// and 100 reported, this prints "100 violations reported, 20 skipped".
			string trStr = string.Format(CultureInfo.CurrentCulture, "\n\n  ---------------------- Done ----------------------\n\n  Analysis: {0} violations reported, {1} skipped\n\n", maxViolationsToReport, totalViolations-maxViolationsToReport);
            // For exactly one reported violation, the plural is turned into the singular by a
            // plain text replacement.
            if(maxViolationsToReport == 1)//no need to be localizable
                trStr = trStr.Replace("violations", "violation");

            if(outputView != null) outputView.AddRow(trStr);
        }

        /// <summary>
        /// Empties the error list only when ShowViolationsAs is 1 or 2; failures are logged, not
        /// thrown.
        /// </summary>
        private void ClearErrorList2()
        {
            try
            {
                IPropertyService ps = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                int option = ps.GetProperty("ShowViolationsAs", 0);
                if(option == 1 || option == 2)
                {
                    ErrorListProvider provider = GetErrorListProvider();
                    if(provider != null)
                    {
                        provider.Tasks.Clear();
                    }
                }
            }
            catch(Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("ClearErrorList: ", ex);
            }
        }

        /// <summary>
        /// Replaces the error list with one task per rule when ShowViolationsAs is 1 or 2. An empty
        /// rule collection leaves the existing list untouched.
        /// </summary>
        private void DisplayViolationsInErrorList(RulesCollection rules)
        {
            IProjectFileInfo fileInfo=null;
            IRegionInfo region=null;
            try
            {
                IPropertyService ps = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                IProjectService serv = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                int option = ps.GetProperty("ShowViolationsAs", 0);
                if(option == 1 || option == 2)
                {
                    int cRules = rules.Count;
                    if(cRules > 0)
					{
                        ErrorListProvider provider = GetErrorListProvider();
						if(provider != null)
						{
                            // Old tasks are cleared, then refresh is suspended while tasks are
                            // added; ResumeRefresh in the finally block runs even if building a
                            // task throws.
                            provider.Tasks.Clear();
							try
							{
								provider.SuspendRefresh();
								for(int i = 0; i < cRules; i++)
								{
									IRule rule = rules[i];
						  
									ErrorTask task = new ErrorTask();
									task.Category = TaskCategory.BuildCompile;
									task.Text = rule.Title + " (" + rule.Category + ")";
									// The document starts out as the project and is replaced by
									// the rule's full file path when a file is set;
									// NavigateToViolation later resolves it against the project
									// directory.
									task.Document = rule.Project;
									if(rule.Project != null)
										task.HierarchyItem = serv.GetHierarchy(rule.Project) as IVsHierarchy;

									// The rule's own location is resolved into the out parameters,
									// and line and column are set only when a region is found.
									rule.ResolveElementLocation(out fileInfo, out region);
									if(region != null)
									{
										task.Line = region.StartLine;
										task.Column = region.StartColumn;
									}
									task.Category = TaskCategory.BuildCompile;
									if(rule.File != null)
									{
										task.Document = Path.GetFullPath(rule.File);//important
									}
									// Each task gets the navigation handler, so activating it in
									// the error list opens the violation's location.
									task.Navigate += new EventHandler(NavigateToViolation);
	
									// Critical and Error map to high-priority errors, Warning and
									// Information map to normal-priority warnings, and any other
									// severity becomes a low-priority message.
									if(rule.Severity == SeverityLevel.Critical || rule.Severity == SeverityLevel.Error)
									{
										task.Priority = TaskPriority.High;
										task.ErrorCategory = TaskErrorCategory.Error;
									}
						  
									else if(rule.Severity == SeverityLevel.Warning || rule.Severity == SeverityLevel.Information)
									{
										task.Priority = TaskPriority.Normal;
										task.ErrorCategory = TaskErrorCategory.Warning;
									}
									else
									{
										task.Priority = TaskPriority.Low;
										task.ErrorCategory = TaskErrorCategory.Message;
									}

									task.CanDelete = false;
									int r = provider.Tasks.Add(task);
								}
							}
							finally
							{
								provider.ResumeRefresh();
							}
							// The error list is activated only after refresh resumes, and only
							// when at least one rule was present.
							ActivateErrorList();
						}
					}
                }
            }
            catch(Exception ex)
            {
                // Any failure, including one from a service lookup, is logged with this prefix
                // instead of reaching the caller.
                UnhandledExceptionManager.LogExceptionHandler("DisplayViolationsInErrorList: ", ex);
            }
        }

        /// <summary>
        /// Opens the file of the activated task at its line and column, using the task's hierarchy
        /// item to find the project by name.
        /// </summary>
        private void NavigateToViolation(object sender, EventArgs e)
        {
            try
            {
                ErrorTask task = sender as ErrorTask;
                if(task != null)
                {
                    string document = task.Document;
                    object hierarchyName = null;
                    // The project name is read from the hierarchy root; without a hierarchy item
                    // the name stays null and nothing is opened.
                    if(task.HierarchyItem != null)
                        task.HierarchyItem.GetProperty(Microsoft.VisualStudio.VSConstants.VSITEMID_ROOT, (int)Microsoft.VisualStudio.Shell.Interop.__VSHPROPID.VSHPROPID_Name, out hierarchyName);
                    if(document != null && hierarchyName != null)
                    {
                        IProjectService serv = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                        if(serv.CurrentOpenSolution != null)
                        {
                            IProject project = serv.CurrentOpenSolution.GetProjectByProjectName((string)hierarchyName);
                            if(project != null)
                            {
                                string baseDir = project.BaseDirectory;
                                // The document is resolved against the project's base directory,
                                // and the file opens only if the resulting path exists on disk.
                                document = FileUtilityService.RelativeToAbsolutePath(
                                    baseDir,
                                    document);
                                if(document != null)
                                {
                                    if(File.Exists(document))
                                    {
                                        GoToRuleCommand.OpenFileAndSelectLocation(document, task.Line, task.Column);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Navigation failures are logged, so a stale or missing file never raises an error
                // from the error list.
                UnhandledExceptionManager.LogExceptionHandler("ViolationTask_Navigate: ", ex);
            }
        }

        #endregion
   
    }
}

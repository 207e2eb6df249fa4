/*
 * Runs an instant review of one project file, or of chosen elements inside one region of it, and
 * returns the violations found. AnalyzeFile first skips files whose project the violation grid
 * already holds. It then prepares analysis, gets the open solution and calls the rule service
 * (and, when the StyleCop setting is on, the plugin service) before and after the run. Excluded
 * attribute and region names and project suppress rules are passed to the file or region analysis,
 * and the violations it finds are moved into the shared violations list. AnalyzeProject instead
 * hands a whole project to AnalyzeProject3, passing the grid's file and project collections.
 */
using System.Windows.Forms;
namespace Analysis {
    internal sealed partial class AnalyzeService : TalreLio.Core.Services.AbstractService, TalreLio.CodeObjectModel.Reflection.IAnalyzeService {
        /// <summary>
        /// Returns null when the grid already holds the project or the worker pool stops; otherwise
        /// returns the shared violations field after the grid has filtered it. Exceptions are
        /// logged, not thrown.
        /// </summary>
        public TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection AnalyzeFile(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile, TalreLio.CodeObjectModel.Reflection.IRegion region, object[] regionElements, TalreLio.CodeObjectModel.Reflection.Languages language) {
            // The grid service may be absent; then the duplicate-project check and the later
            // FilterRules call are both skipped.
            ViolationViewGridService gridService = (ViolationViewGridService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ViolationViewGridService));
            if (gridService != null) {
                if (projectFile.Project != null) {
                    if (gridService.ContainsProject(projectFile.Project)) {
                        return null;
                    }
                }
            }
            // This flag is later passed to ruleService.BeforeAnalyze.
            SuppressExceptionHandler = true;
            PrepareAnalysis(true);
            // DoEvents lets the UI thread process pending messages, so a stop request can arrive
            // before IsStopped is read. The same pump-then-check pair recurs between the later
            // steps.
            Application.DoEvents();
            if (InstantReviewWorkersPool.Instance.IsStopped) {
                return null;
            }
            TalreLio.CodeObjectModel.Reflection.IPropertyService propertyService;
            TalreLio.CodeObjectModel.Reflection.IProjectService projectService;
            string[] attributeNames, regionNames;
            int lineCount;
            TalreLio.CodeItRight.Sdk.Core.Rules.FxCopMappingAttribute[] fxCopMappings;
            int count;
            SolutionParserService parserService;
            string message;
            try {
                try {
                    CachedType = null;
                    System.Type factoryType = ResolveFactoryType();
                    Application.DoEvents();
                    if (InstantReviewWorkersPool.Instance.IsStopped) {
                        return null;
                    }
                    // The outer finally sets this back to false.
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.DontShowExceptionCheckBoxVisible = true;
                    ResetState(false);
                    propertyService = (TalreLio.CodeObjectModel.Reflection.IPropertyService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService));
                    try {
                        try {
                            projectService = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));
                            // When no solution is open, no analysis runs, but the finally block
                            // below still filters the list, calls AfterAnalyze and disposes base
                            // classes.
                            solution = projectService.CurrentOpenSolution;
                            if (solution != null) {
                                Application.DoEvents();
                                if (InstantReviewWorkersPool.Instance.IsStopped) {
                                    return null;
                                }
                                Application.DoEvents();
                                if (InstantReviewWorkersPool.Instance.IsStopped) {
                                    return null;
                                }
                                if (ruleService != null) {
                                    ruleService.BeforeAnalyze(null, SuppressExceptionHandler);
                                }
                                // The finally block reads the same property before calling
                                // pluginService.AfterAnalyze.
                                if (propertyService.GetProperty("InstantReviewIncludeStyleCopRules", false) && pluginService != null) {
                                    pluginService.BeforeAnalyze();
                                }
                                Application.DoEvents();
                                if (InstantReviewWorkersPool.Instance.IsStopped) {
                                    return null;
                                }
                                attributeNames = ExclusionFilter.GetExcludedAttributeNames();
                                regionNames = ExclusionFilter.GetExcludedRegionNames();
                                Application.DoEvents();
                                if (InstantReviewWorkersPool.Instance.IsStopped) {
                                    return null;
                                }
                                lineCount = 0;
                                fxCopMappings = null;
                                if (projectFile.Project != null) {
                                    // Suppress rules come only from the project; for a file with
                                    // no project fxCopMappings stays null and CacheProperties is
                                    // not called.
                                    fxCopMappings = ExclusionFilter.GetProjectSuppressRules(projectFile.Project);
                                    projectFile.Project.CacheProperties();
                                }
                                Application.DoEvents();
                                if (InstantReviewWorkersPool.Instance.IsStopped) {
                                    return null;
                                }
                                // A null region analyses the whole file with default
                                // AnalysisOptions; otherwise only regionElements inside the given
                                // region are analysed.
                                if (region == null) {
                                    bool analyzed = AnalyzeProjectFile(projectFile.Project, projectFile, new AnalyzeService.AnalysisOptions(), attributeNames, regionNames, fxCopMappings, language);
                                    Application.DoEvents();
                                } else {
                                    bool analyzed = InternalAnalyzeProjectFileCodeElements(projectFile.Project, projectFile, region, regionElements, attributeNames, regionNames, fxCopMappings, language);
                                    Application.DoEvents();
                                }
                                Application.DoEvents();
                                if (InstantReviewWorkersPool.Instance.IsStopped) {
                                    return null;
                                }
                                if (projectFile != null) {
                                    lineCount += projectFile.Lines;
                                }
                                // Found violations are appended to the shared list, and their
                                // count is added to violationCount. The Violations collection is
                                // then emptied so the next analysis starts empty.
                                if (Violations != null) {
                                    count = Violations.Count;
                                    violationCount += count;
                                    if (violations != null) {
                                        violations.AddRange(Violations);
                                    }
                                    Violations.Clear();
                                }
                            }
                            Application.DoEvents();
                            if (InstantReviewWorkersPool.Instance.IsStopped) {
                                return null;
                            }
                        } catch (System.ComponentModel.WarningException) {
                        }
                    } finally {
                        // This finally runs on every exit from the inner try, including the early
                        // null returns and a swallowed WarningException.
                        try {
                            if (gridService != null) {
                                // The grid's filter result replaces the accumulated list, so the
                                // caller receives only what FilterRules keeps.
                                violations = gridService.FilterRules(violations);
                            }
                            if (ruleService != null) {
                                ruleService.AfterAnalyze(true);
                            }
                            if (propertyService.GetProperty("InstantReviewIncludeStyleCopRules", false) && pluginService != null) {
                                pluginService.AfterAnalyze();
                            }
                            parserService = (SolutionParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(SolutionParserService));
                            if (parserService != null) {
                                parserService.DisposeClassBaseClasses();
                            }
                        } catch (System.Exception ex) {
                            // Cleanup failures are only logged, so they cannot hide the result or
                            // stop the outer finally.
                            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(ex);
                        }
                    }
                    Application.DoEvents();
                    if (InstantReviewWorkersPool.Instance.IsStopped) {
                        return null;
                    }
                } catch (System.Exception ex) {
                    // Any failure during analysis is logged and swallowed; the method then falls
                    // through and returns whatever violations holds.
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(ex);
                }
            } finally {
                // Resets the shared analysis state: the exception dialog checkbox flag,
                // violationCount and isAnalyzing. The early returns before the outer try do not
                // reach this block.
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.DontShowExceptionCheckBoxVisible = false;
                violationCount = 0;
                isAnalyzing = false;
                ReleaseAnalysis();
                if (projectFile != null) {
                    // The log entry names the file and reports the totalLines field.
                    message = string.Concat("Instant Review project file: ", projectFile.Name, "\", #Lines: ", totalLines.ToString());
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler(message);
                }
            }
            // Returns the shared field itself, so the caller gets the same list instance that
            // later analyses may write to.
            return violations;
        }
        /// <summary>
        /// Runs a full project analysis; the collection AnalyzeProject3 returns is not passed back
        /// to the caller.
        /// </summary>
        public void AnalyzeProject(TalreLio.CodeObjectModel.Reflection.IProject project) {
            TalreLio.CodeItRight.Sdk.Core.Collections.FileCollection files = null;
            TalreLio.CodeItRight.Sdk.Core.Collections.ProjectCollection projects = null;
            ViolationViewGridService gridService = (ViolationViewGridService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ViolationViewGridService));
            if (gridService != null) {
                // The as casts yield null when the grid holds collections of other types, and both
                // stay null when the grid service is absent.
                files = gridService.Files as TalreLio.CodeItRight.Sdk.Core.Collections.FileCollection;
                projects = gridService.Projects as TalreLio.CodeItRight.Sdk.Core.Collections.ProjectCollection;
            }
            // The options carry two null rule collections, the grid's file and project
            // collections, 0 and false.
            TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection rules = AnalyzeProject3(project, false, new AnalyzeService.AnalysisOptions((TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection)null, (TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection)null, files, projects, 0, false));
        }
    }
}

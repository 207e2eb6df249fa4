/*
 * Builds a report summary of one analysis run from the solution name, the analysis date and the
 * list of violations. Everything is gathered in the three-argument constructor. Most values come
 * from services looked up by type in ServiceManager.Services: exclusions from the violation grid
 * service, line and complexity metrics from the metrics service, type and member counts from the
 * parser, and display settings from property, theme and profile services. The properties are plain
 * get/set values, so other code can read them or set them afterwards. The private helpers first
 * reduce the violations to distinct project files, and the later metrics are computed over that
 * file list.
 */
using System;
using System.Collections.Generic;
using Analysis;
using DevExpress.Utils;
using Infragistics.Win.UltraWinGrid.ExcelExport;
using Singletons;
using TalreLio.CodeItRight.CodeMetrics;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Services;
using TalreLio.CodeObjectModel.CodeGeneration;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace TalreLio.CodeItRight
{
    /// <summary>
    /// Marked serializable. Its state is held in auto-properties, which are filled in by the
    /// three-argument constructor.
    /// </summary>
    [Serializable]
    public sealed class Summary
    {
        /// <summary>
        /// Leaves every property at its default, which is null, or false for ThemeDark. It makes no
        /// service lookups.
        /// </summary>
        public Summary()
        {
        }

        public Summary(string solutionName, string analysisDate,
            List<IRule> violations)
        {
            SolutionName = solutionName;
            AnalysisDate = analysisDate;

            // ViolationsReport must exist before CreateExcludesSummary runs. That method writes
            // its Excludes and severity counts, and also sets Metrics, ProductVersion and
            // ActiveProfile on this instance.
            ViolationsReport = new ViolationsReport();

            ViolationsReport.Violations = violations;

            CreateExcludesSummary(violations);

            // If no AnalyzeService is registered, the duration block is skipped and
            // AnalysisDuration stays null.
            var analysisEngine = (AnalyzeService) ServiceManager.Services.GetService(typeof (AnalyzeService));
            if (null != analysisEngine)
            {
                // The duration is read as seconds and rendered as hours, minutes and seconds. Whole
                // days are dropped: 90,000 seconds (25 hours) shows as 01h:00m:00s. A duration of
                // zero or less leaves AnalysisDuration null.
                if (analysisEngine.LastAnalysisDuration > 0)
                {
                    var timeSpan = TimeSpan.FromSeconds(analysisEngine.LastAnalysisDuration);

                    AnalysisDuration =
                        string.Format("{0:D2}h:{1:D2}m:{2:D2}s", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
                }
            }

            ProductEdition = SerialLicenseProvider.GetEdition();
            ProductEditionName = Constants.ApplicationRegistryKey;

            // Replaces FileFiltering with a new list built from the current analysis-scope
            // settings.
            LoadFileFilters();

            var propertyService =
                (IPropertyService) ServiceManager.Services.GetService(typeof (IPropertyService));

            // The threshold defaults to Information when no property is stored. The enum name is
            // then mapped to its display text through ElementAttribute, and SeverityThreshold
            // stays null if no attribute matches that name.
            var sevLevel =
                (SeverityLevel)
                propertyService.GetProperty("SeverityThreshold", SeverityLevel.Information);
            var severityElement = ElementAttribute.GetElementAttributeByName(typeof(SeverityLevel), sevLevel.ToString());

            if (severityElement != null)
            {
                SeverityThreshold= severityElement.Text;
            }

            var themeService =
                (IThemeService) ServiceManager.Services.GetService(typeof (IThemeService));
            // The string == comparison is ordinal and case-sensitive, so only a theme named
            // exactly "Dark" sets the flag.
            ThemeDark = "Dark" == themeService.CurrentTheme;
        }

        public string SolutionName { get; set; }

        public string AnalysisDate { get; set; }

        public ViolationsReport ViolationsReport { get; set; }

        public Metrics Metrics { get; set; }

        public string ProductVersion { get; set; }

        public string ActiveProfile { get; set; }

        public string AnalysisDuration { get; set; }

        public string ProductEdition { get; set; }

        public string ProductEditionName { get; set; }

        public List<string> FileFiltering { get; set; }

        public bool ThemeDark { get; set; }

        public string SeverityThreshold { get; set; }

        /// <summary>
        /// Fills ViolationsReport.Excludes from the grid service's excluded violations, rules,
        /// files and projects. It then builds Metrics from the metrics and parser services, counts
        /// violations by severity, and sets ProductVersion and ActiveProfile. It depends on
        /// ViolationsReport already being assigned by the caller.
        /// </summary>
        private void CreateExcludesSummary(List<IRule> violations)
        {
            var codeReviewService =
                (ViolationViewGridService) ServiceManager.Services.GetService(
                    typeof (ViolationViewGridService));

            var excludedViolationsCollection = codeReviewService.RulesList;

            var excludedRulesCollection = codeReviewService.ExcludedRules;

            var excludedFilesCollection = (FileCollection) codeReviewService.Files;

            var excludedProjectsCollection = (ProjectCollection) codeReviewService.Projects;

            ViolationsReport.Excludes = new Excludes();
            // Null entries are skipped, so the resulting list can be shorter than the source
            // collection. A null source collection gives an empty list rather than a null one; the
            // rules list below follows the same pattern.
            if (null != excludedViolationsCollection)
            {
                var violationsList = new List<ExcludedViolation>(excludedViolationsCollection.Count);

                for (var index = 0; index < excludedViolationsCollection.Count; index++)
                {
                    if (null != excludedViolationsCollection[index])
                    {
                        violationsList.Add(new ExcludedViolation {Violation = excludedViolationsCollection[index]});
                    }
                }
                ViolationsReport.Excludes.Violations = violationsList;
            }
            else
            {
                ViolationsReport.Excludes.Violations = new List<ExcludedViolation>();
            }

            if (null != excludedRulesCollection)
            {
                var rulesList = new List<ExcludedRule>(excludedRulesCollection.Count);

                for (var index = 0; index < excludedRulesCollection.Count; index++)
                {
                    if (null != excludedRulesCollection[index])
                    {
                        rulesList.Add(new ExcludedRule {Rule = excludedRulesCollection[index]});
                    }
                }
                ViolationsReport.Excludes.Rules = rulesList;
            }
            else
            {
                ViolationsReport.Excludes.Rules = new List<ExcludedRule>();
            }

            // Files and Projects always get a new list, which stays empty when GetArray returns
            // null. Each entry copies the exclusion note's date, text and user from its item.
            FileCollection.FileItem[] items = excludedFilesCollection.GetArray();

            ViolationsReport.Excludes.Files = new List<ExcludedFile>();

            if (items != null)
            {
                foreach (FileCollection.FileItem item in items)
                {
                    ViolationsReport.Excludes.Files.Add(new ExcludedFile(item)
                        {
                            File = item.FileName,
                            Date = item.ExclusionNoteDate,
                            Note = item.ExclusionNoteText,
                            User = item.ExclusionNoteUser
                        });
                }
            }

            ProjectCollection.ProjectItem[] projects = excludedProjectsCollection.GetArray();

            ViolationsReport.Excludes.Projects = new List<ExcludedProject>();
            if (projects != null)
            {
                foreach (ProjectCollection.ProjectItem item in projects)
                {
                    ViolationsReport.Excludes.Projects.Add(new ExcludedProject
                        {
                            Project = item.Project,
                            Date = item.ExclusionNoteDate,
                            Note = item.ExclusionNoteText,
                            User = item.ExclusionNoteUser
                        });
                }
            }

            // Metrics is replaced here, so any earlier value is discarded. Line counts are summed
            // per file: for example, files with 120 and 80 code lines give a CodeLineCount of 200.
            Metrics = new Metrics();

            var codeMetricsService =
                (MetricsService) ServiceManager.Services.GetService(typeof (MetricsService));

            CodeMetricsCollection codeMetricsCollection =
                codeMetricsService.CollectRuleFileMetrics(violations);
            if (codeMetricsCollection != null)
            {
                for (int index = 0, loopTo = codeMetricsCollection.Count; index < loopTo; index++)
                {
                    CodeMetricsItem codeMetricsItem = codeMetricsCollection[index];
                    Metrics.CodeLineCount += codeMetricsItem.CodeLines;
                    Metrics.LineCount += codeMetricsItem.Lines;
                    Metrics.EmptyLineCount += codeMetricsItem.EmptyLines;
                    Metrics.CommentLineCount += codeMetricsItem.CommentedLines;
                }
            }

            // This distinct file list drives the member, type, assembly, file and namespace
            // figures below. Those figures therefore cover only files that carry at least one
            // violation.
            List<IProjectFile> childrenList = CreateUniqueProjectFileCollection(violations);

            MemberMetricsCollection memberMetricsCollection =
                codeMetricsService.CollectMemberMetricsForFiles(childrenList);
            if (memberMetricsCollection != null)
            {
                // The average divides the summed complexity by the member count and rounds to two
                // places. For example, members with complexity 1, 3 and 4 give 8 / 3.0 = 2.666…,
                // stored as 2.67.
                int totalCyclop = 0;
                int count = memberMetricsCollection.Count;
                for (int index = 0, loopTo = count; index < loopTo; index++)
                {
                    MemberMetricsItem memberMetricsItem = memberMetricsCollection[index];

                    // The maximum is compared against the value held by the new Metrics object
                    // created above, and it is raised by each larger member value.
                    Metrics.CyclomaticComplexityMax = Math.Max(Metrics.CyclomaticComplexityMax,
                                                               memberMetricsItem.CyclomaticComplexity);

                    totalCyclop += memberMetricsItem.CyclomaticComplexity;
                }

                Metrics.CyclomaticComplexityAvg =
                    Math.Round(totalCyclop/(double) count, 2);
            }

            TypeMetricsCollection typeMetricsCollection =
                codeMetricsService.CollectTypeMetricsForFiles(childrenList);

            if (typeMetricsCollection != null)
            {
                // Works the same way as the complexity average. For example, types with depths 1,
                // 2, 2 and 3 give 8 / 4.0 = 2.0 for the average and 3 for the maximum.
                int totalInheritance = 0;
                int count = typeMetricsCollection.Count;
                for (int index = 0, loopTo = count; index < loopTo; index++)
                {
                    TypeMetricsItem typeMetricsItem = typeMetricsCollection[index];

                    Metrics.DepthOfInheritanceMax = Math.Max(Metrics.DepthOfInheritanceMax,
                                                             typeMetricsItem.DepthOfInheritance);

                    totalInheritance += typeMetricsItem.DepthOfInheritance;
                }

                Metrics.DepthOfInheritanceAvg =
                    Math.Round(totalInheritance/(double) count, 2);
            }

            Metrics.AssemblyCount = GetAssemblyCount(childrenList);
            // FileCount is the number of distinct project files found, not the number of
            // violations.
            Metrics.FileCount = childrenList.Count;

            int namespaceCount, typeCount, fieldCount, eventCount, methodCount, operatorCount, propertyCount;

            GetMetricsSummary(childrenList, out namespaceCount, out typeCount, out fieldCount,
                              out eventCount, out methodCount, out operatorCount, out propertyCount);

            Metrics.NamespaceCount = namespaceCount;
            Metrics.TypeCount = typeCount;
            Metrics.FieldCount = fieldCount;
            Metrics.EventCount = eventCount;
            Metrics.MethodCount = methodCount;
            Metrics.OperatorCount = operatorCount;
            Metrics.PropertyCount = propertyCount;

            // All five counters are reset before counting, so repeated calls do not accumulate. A
            // violation whose severity matches none of the five cases is not counted at all.
            ViolationsReport.CriticalErrorCount = 0;
            ViolationsReport.ErrorCount = 0;
            ViolationsReport.CriticalWarningCount = 0;
            ViolationsReport.WarningCount = 0;
            ViolationsReport.InformationCount = 0;

            if (null != violations)
            {
                for (int i = 0; i < violations.Count; i++)
                {
                    IRule violation = violations[i];
                    switch (violation.Severity)
                    {
                        case SeverityLevel.Critical:
                            ViolationsReport.CriticalErrorCount += 1;
                            break;
                        case SeverityLevel.Error:
                            ViolationsReport.ErrorCount += 1;
                            break;
                        case SeverityLevel.CriticalWarning:
                            ViolationsReport.CriticalWarningCount += 1;
                            break;
                        case SeverityLevel.Warning:
                            ViolationsReport.WarningCount += 1;
                            break;
                        case SeverityLevel.Information:
                            ViolationsReport.InformationCount += 1;
                            break;
                    }
                }
            }

            ProductVersion = VersionInfo.BuildVersionString();

            var profileService =
                (IProfileService) ServiceManager.Services.GetService(typeof (IProfileService));

            // ActiveProfile becomes an empty string, not null, when the profile service or its
            // current profile is missing.
            ActiveProfile = null != profileService && null != profileService.CurrentProfile
                                ? profileService.CurrentProfile.Name
                                : string.Empty;
        }

        /// <summary>
        /// Turns each enabled file-scope setting into one readable sentence. Lines appear in a
        /// fixed order: relative date, absolute date, opened files, checked-out files, specified
        /// files. With no setting enabled the list is empty.
        /// </summary>
        internal void LoadFileFilters()
        {
            FileFiltering = new List<string>();

            var propertyService = (PageCacheLoader) ServiceManager.Services.GetService(typeof (PageCacheLoader));

            var modifyCheckEnabled = (bool) propertyService.GetProperty("EnableAnalyzeFilesAfterRelDate", false);

            if (modifyCheckEnabled)
            {
                // The relative value is appended as stored. It is added only when its flag is on
                // and a value exists.
                var modifyCheckAfter = (string) propertyService.GetProperty("ModifiedSinceRel", null);

                if (modifyCheckAfter != null)
                {
                    FileFiltering.Add(string.Concat("Analyze files modified ", modifyCheckAfter));
                }
            }

            var modifySinceCheckEnabled = (bool) propertyService.GetProperty("EnableAnalyzeFilesAfter", false);

            if (modifySinceCheckEnabled)
            {
                // The "g" format uses the current culture's short date plus short time.
                var modifyCheckAfter = (DateTime?) propertyService.GetProperty("ModifiedSinceDate", null);

                if (modifyCheckAfter != null)
                {
                    if (modifyCheckAfter != null)
                        FileFiltering.Add("Analyze files modified since " + modifyCheckAfter.Value.ToString("g"));
                }
            }

            var opendCheckEnabled = (bool) propertyService.GetProperty("OpenedFiles", false);

            if (opendCheckEnabled)
            {
                FileFiltering.Add("Analyze opened files");
            }

            var checkOutCheckEnabled = (bool) propertyService.GetProperty("CheckedOutFiles", false);

            if (checkOutCheckEnabled)
            {
                FileFiltering.Add("Analyze checked out files");
            }

            var specifiedFilesCheckEnabled = (bool) propertyService.GetProperty("SpecifiedFiles", false);

            if (specifiedFilesCheckEnabled)
            {
                FileFiltering.Add("Analyze specified files");
            }
        }

        /// <summary>
        /// Reduces the violations to the distinct project files they point to, resolving each
        /// through the open solution and the project service. When no solution is open, the result
        /// is an empty list.
        /// </summary>
        private List<IProjectFile> CreateUniqueProjectFileCollection(List<IRule> violations)
        {
            // The dictionary serves as a set keyed by IProjectFile, and its values are always
            // null. Its capacity is sized to the violation count because there can be at most one
            // file per violation.
            Dictionary<IProjectFile, string> projectFileDictionary =
                new Dictionary<IProjectFile, string>(violations.Count);

            var projectService = (IProjectService) ServiceManager.Services.GetService(typeof (IProjectService));

            ISolution solution = projectService.CurrentOpenSolution;

            if (null != solution)
            {
                if (violations != null)
                    for (int i = 0; i < violations.Count; i++)
                    {
                        IRule violation = violations[i];
                        string file = violation.GetFullFileName();

                        // A violation is dropped when it has no file name, when its project is not
                        // in the solution, or when the project service cannot find the file.
                        if (string.IsNullOrEmpty(file))
                        {
                            continue;
                        }

                        IProject project = solution.GetProjectByProjectName(violation.Project);
                        if (project == null)
                        {
                            continue;
                        }

                        new ProjectWrapper(project);

                        IProjectFile projectFile = projectService.GetProjectFileByFileName(project.Name, file);
                        if (projectFile == null)
                        {
                            continue;
                        }

                        // A file with several violations is kept once. For example, five
                        // violations in one file add a single entry.
                        if (projectFileDictionary.ContainsKey(projectFile))
                        {
                            continue;
                        }

                        projectFileDictionary.Add(projectFile, null);
                    }
            }

            return new List<IProjectFile>(projectFileDictionary.Keys);
        }

        /// <summary>
        /// Counts distinct projects among the files and reports that as the assembly count. Null
        /// files and files without a project are ignored. For example, two files in project A and
        /// one in project B give 2.
        /// </summary>
        private int GetAssemblyCount(List<IProjectFile> childrenList)
        {
            var assemblyDictionary = new Dictionary<IProject, string>();

            foreach (IProjectFile projectFile in childrenList)
            {
                if (projectFile != null)
                {
                    if (null == projectFile.Project ||
                        assemblyDictionary.ContainsKey(projectFile.Project))
                    {
                        continue;
                    }

                    assemblyDictionary.Add(projectFile.Project, null);
                }
            }

            return assemblyDictionary.Count;
        }

        /// <summary>
        /// Parses each file through the parser service and totals namespaces, types and type
        /// members. A file that is null or yields no compilation unit adds nothing. Every out value
        /// starts at zero, and namespaceCount is assigned only at the end from the distinct set.
        /// </summary>
        private void GetMetricsSummary(List<IProjectFile> childrenList,
                                       out int namespaceCount,
                                       out int typeCount,
                                       out int fieldCount,
                                       out int eventCount,
                                       out int methodCount,
                                       out int operatorCount,
                                       out int propertyCount)
        {
            namespaceCount = typeCount = fieldCount = eventCount = methodCount
                                                                   = operatorCount = propertyCount = 0;

            var codeParserService =
                (IParserService) ServiceManager.Services.GetService(typeof (IParserService));

            var namespaceDictionary = new Dictionary<string, string>();

            foreach (IProjectFile projectFile in childrenList)
            {
                if (projectFile == null)
                {
                    continue;
                }

                ICompilationUnit parsedFile = codeParserService.GetCompilationUnitFromProjectFile(projectFile);
                if (parsedFile == null)
                {
                    continue;
                }

                if (parsedFile.NamespaceDeclarations != null)
                {
                    for (int i = 0; i < parsedFile.NamespaceDeclarations.Count; i++)
                    {
                        INamespaceDeclaration namespaceDeclaration = parsedFile.NamespaceDeclarations[i];

                        // The project's CaseSensitive flag is passed in, so resolving the
                        // declaration to a namespace follows that project's setting.
                        INamespace namespace_ =
                            namespaceDeclaration.GetNamespace(projectFile.Project.CaseSensitive);

                        // A namespace is counted only if it belongs to at least one project and
                        // contains at least one type. The parser's global namespace is also
                        // excluded, compared without regard to case.
                        if (namespace_.Projects == null || namespace_.Projects.Count <= 0 ||
                            namespace_.InnerTypes.Count <= 0)
                        {
                            continue;
                        }

                        if (string.Equals(namespace_.Name, codeParserService.GlobalNamespace,
                                          StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }

                        // Namespaces are de-duplicated by fully qualified name across all files,
                        // so a namespace declared in ten files counts once.
                        if (!namespaceDictionary.ContainsKey(namespace_.FullyQualifiedName))
                        {
                            namespaceDictionary.Add(namespace_.FullyQualifiedName, null);
                        }
                    }
                }

                if (null != parsedFile.TypesTable)
                {
                    for (int i = 0; i < parsedFile.TypesTable.Count; i++)
                    {
                        // Type parameters in the table are skipped. Every other entry adds to
                        // typeCount, but only entries that are IClassInterface add field, event,
                        // method, operator and property counts. Types are tallied per file table
                        // with no de-duplication across files.
                        if (parsedFile.TypesTable[i] is ITypeParameter)
                        {
                            continue;
                        }

                        typeCount++;

                        var classInterface = parsedFile.TypesTable[i] as IClassInterface;
                        if (null != classInterface)
                        {
                            fieldCount += classInterface.Fields.Count;
                            eventCount += classInterface.Events.Count;
                            methodCount += classInterface.Methods.Count;
                            operatorCount += classInterface.Operators.Count;
                            propertyCount += classInterface.Properties.Count;
                        }
                    }
                }
            }

            namespaceCount = namespaceDictionary.Count;
        }
    }
}

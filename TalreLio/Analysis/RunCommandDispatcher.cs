using System;
using System.Collections.Generic;
using System.ComponentModel;
using TalreLio.CodeItRight.AddInCommands;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace Analysis
{
	/// <summary>
	/// The command-line analysis behind AnalyzeFromCommandLineCommand.Run. Behind the licence check
	/// (a failed check raises LicenseException, which the program reports as an expired
	/// evaluation) it analyses the open solution in batch mode, or only the named project, or only
	/// the files of the include list, with the exclusions, severity threshold and date filters
	/// given, and returns the violations found; null when no solution is open.
	/// </summary>
	internal sealed class RunCommandDispatcher
	{
		public static readonly RunCommandDispatcher Default = new RunCommandDispatcher();

		public RulesCollection Invoke(AnalyzeFromCommandLineCommand command, string projectFileName, RulesCollection excludeViolations,
			RulesCollection excludeRules, FileCollection excludeFiles, ProjectCollection excludeProjects, string[] includes,
			int severityThresholdValue, DateTime? analyzeAfter, string analyzeAfterRelDate)
		{
			if (!LicenseCheckDispatcher.Default.Invoke(command))
			{
				UnhandledExceptionManager.LogHandler("TalreLio.CodeItRight.Cmd, AnalyzeFromCommandLineCommand: evaluation expired.");
				throw new LicenseException(typeof(AnalyzeFromCommandLineCommand));
			}
			return Analyze(command, projectFileName, excludeViolations, excludeRules, excludeFiles, excludeProjects, includes, severityThresholdValue, analyzeAfter, analyzeAfterRelDate);
		}

		/// <summary>
		/// The analysis behind the licence check.
		/// </summary>
		internal RulesCollection Analyze(AnalyzeFromCommandLineCommand command, string projectFileName, RulesCollection excludeViolations,
			RulesCollection excludeRules, FileCollection excludeFiles, ProjectCollection excludeProjects, string[] includes,
			int severityThresholdValue, DateTime? analyzeAfter, string analyzeAfterRelDate)
		{
			IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
			ISolution solution = projectService.CurrentOpenSolution;
			if (solution == null)
			{
				UnhandledExceptionManager.LogHandler("AnalyzeFromCommandLineCommand->Run-> projectService.CurrentOpenSolution == null");
				return null;
			}

			AnalyzeService analyzeService = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
			AnalyzeService.AnalysisOptions options = new AnalyzeService.AnalysisOptions(excludeViolations, excludeRules, excludeFiles, excludeProjects,
				severityThresholdValue, false, false, analyzeAfter != null, analyzeAfter, analyzeAfterRelDate != null, analyzeAfterRelDate);

			// Rule assemblies may refer to others in the rules folder while the analysis runs.
			AppDomain currentDomain = AppDomain.CurrentDomain;
			currentDomain.AssemblyResolve += AssemblyLoader.Instance.AssemblyResolveEventHandler;
			IRuleService ruleService = (IRuleService)ServiceManager.Services.GetService(typeof(IRuleService));
			AssemblyLoader.Instance.AdditionalPathes = new string[] { ruleService.RulesDirectory };
			try
			{
				if (includes != null)
				{
					List<IProjectFile> files = new List<IProjectFile>();
					ProjectFileListDictionary allFiles = solution.GetAllProjectFiles();
					for (int i = 0; i < allFiles.Count; i++)
					{
						if (IncludeListFilter.Default.Invoke(command, allFiles[i].FullName, includes))
							files.Add(allFiles[i]);
					}
					return analyzeService.Analyze(files.ToArray(), false, true, options);
				}
				if (projectFileName != null)
				{
					IProject project = solution.GetProjectByProjectFileName(projectFileName);
					if (project == null)
					{
						UnhandledExceptionManager.LogHandler("AnalyzeFromCommandLineCommand->Run-> no project: " + projectFileName);
						return null;
					}
					return analyzeService.AnalyzeProject3(project, true, options);
				}
				return analyzeService.RunAnalysis(solution, true, options);
			}
			finally
			{
				AssemblyLoader.Instance.AdditionalPathes = null;
				currentDomain.AssemblyResolve -= AssemblyLoader.Instance.AssemblyResolveEventHandler;
			}
		}
	}
}

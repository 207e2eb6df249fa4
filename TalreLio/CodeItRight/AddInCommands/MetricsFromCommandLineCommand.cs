/*
 * Produces one metrics report from the command line. It first checks readiness through
 * OptionStore, then parses the open solution as C#, and finally returns member, type or
 * project-file metrics depending on the report name. Null is returned when the check fails, when
 * the report name is unknown or null, when no solution is open, or when an exception is caught.
 * Memory exceptions show the out-of-memory dialog, and any other exception is logged.
 */
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using System;
namespace TalreLio.CodeItRight.AddInCommands
{
	public sealed class MetricsFromCommandLineCommand
	{
		public MetricsFromCommandLineCommand()
		{
		}

		public object Run(string metricsReport, FileCollection excludeFiles, ProjectCollection excludeProjects)
		{
			IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
			// When CheckEvaluation fails, the message is logged and passed to
			// StaticHolder034.Invoke, and the method returns null before any parsing.
			if (!this.CheckEvaluation())
			{
				UnhandledExceptionManager.LogHandler("TalreLio.CodeItRight.Cmd, MetricsFromCommandLineCommand: evaluation expired.");
				Analysis.StaticHolder034.Invoke("Evaluation period has expired.");
				return null;
			}
			Analysis.MetricsService metricsService = (Analysis.MetricsService)ServiceManager.Services.GetService(typeof(Analysis.MetricsService));
			try
			{
				IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
				// A missing solution is only logged. Parsing still runs with the null solution,
				// and the report step below is skipped.
				if (projectService.CurrentOpenSolution == null)
				{
					handledExceptionService.LogHandler("MetricsFromCommandLineCommand->RunCmd-> projectService.CurrentOpenSolution == null");
				}
				Analysis.SolutionParserService solutionParserService = (Analysis.SolutionParserService)ServiceManager.Services.GetService(typeof(Analysis.SolutionParserService));
				bool projects = solutionParserService.ParseSolutionWithProgress(projectService.CurrentOpenSolution, Languages.CSharp, null, true);
				if (projectService.CurrentOpenSolution != null)
				{
					handledExceptionService.LogHandler(string.Concat("MetricsFromCommandLineCommand->Run-> Get metrics: ", projectService.CurrentOpenSolution.Name));
					string text;
					// Matching is exact and case-sensitive against Member, Type and Code. Any
					// other value, including null, falls through to the final return null.
					if ((text = metricsReport) != null)
					{
						if (text == "Member")
						{
							return metricsService.CollectMemberMetrics(excludeFiles, excludeProjects);
						}
						if (text == "Type")
						{
							return metricsService.CollectTypeMetrics(excludeFiles, excludeProjects);
						}
						if (text == "Code")
						{
							return metricsService.CollectProjectFileMetrics(excludeFiles, excludeProjects);
						}
					}
				}
			}
			catch (InsufficientMemoryException)
			{
				// Both memory exception types show the same dialog, after which the method returns
				// null.
				VsPackage.ShowOomDialog(true);
			}
			catch (OutOfMemoryException)
			{
				VsPackage.ShowOomDialog(true);
			}
			catch (Exception ex)
			{
				handledExceptionService.LogExceptionHandler(ex);
			}
			return null;
		}

		/// <summary>
		/// Returns true only when OptionStore.CheckReady completes. A missing file gives false
		/// without logging, while any other exception is reported to the handled-exception service
		/// before false is returned.
		/// </summary>
		private bool CheckEvaluation()
		{
			try
			{
				Analysis.OptionStore.CheckReady();
				return true;
			}
			catch (System.IO.FileNotFoundException)
			{
				return false;
			}
			catch (Exception ex)
			{
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.HandledExceptionHandler(ex);
			}
			return false;
		}
	}
}

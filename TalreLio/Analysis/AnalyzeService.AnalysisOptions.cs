/*
 * Holds part of AnalyzeService: helpers that bring the Error List forward after analysis, ask
 * whether the StyleCop plugin should join an analysis, and refresh the panel hosting the solution
 * view. It also holds the nested AnalysisOptions class. AnalysisOptions gathers exclusion
 * collections, a severity threshold and several file filters, taken from constructor arguments or
 * from stored properties. ShouldSkipFile applies those filters one after another and stops at the
 * first that rejects a path. Services are fetched from ServiceManager.Services on each call rather
 * than kept in fields.
 */
using System;
using System.Web;
using VsWebSite;
using EnvDTE80;
using System.IO;
using System.Web.Services;
using TalreLio.Core.Services;
using TalreLio.Core.ExceptionHandling;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Refactoring;
using System.Management;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using EnvDTE;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using TalreLio.CodeItRight.Services;
using System.Reflection;
using TalreLio.CodeObjectModel;
using TalreLio.Parser;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeObjectModel.TypeResolution;
using System.Collections.Generic;
using System.Windows.Forms;
namespace Analysis
{
	/// <summary>
	/// CodeItRight Analyze service
	/// </summary>
	///
	sealed partial class AnalyzeService : AbstractService, IAnalyzeService
	{
		#region Fields

		#region Consts

		/// <summary>
		/// Values of the "ShowViolationsAs" property; SilentMode is the default when the property
		/// is absent.
		/// </summary>
		const int SilentMode = 0;

		const int ShowWindow = 1;

		const int ActivateWindow = 2;

		#endregion //Const

		#endregion //Fields

		#region Methods

		#region Public
		/// <summary>
		/// Activate ErrorList window
		/// </summary>
		private void ActivateErrorList()
		{
			try
			{
				IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
				//Activate Error List windows
				int mode = propertyService.GetProperty("ShowViolationsAs", SilentMode);

				// ShowWindow and ActivateWindow lead to the same action here, activating the Error
				// List's parent window; SilentMode and any other value do nothing.
				if ((mode == ShowWindow) || (mode == ActivateWindow))
				{
					IAmbienceAddInService ambience = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
					// Each link of the chain is tested before use so a missing ambience service or
					// tool window ends the method quietly instead of throwing.
					if (ambience != null)
					{
						if (ambience.ApplicationObject != null)
						{
							if (ambience.ApplicationObject.ToolWindows != null)
							{
								if (ambience.ApplicationObject.ToolWindows.ErrorList != null)
								{
									if (((DTE2)ambience.ApplicationObject).ToolWindows.ErrorList.Parent != null)
										((DTE2)ambience.ApplicationObject).ToolWindows.ErrorList.Parent.Activate();
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure is logged and swallowed, so a caller that shows results is not
				// interrupted by a window problem.
				UnhandledExceptionManager.LogExceptionHandler("ActivateErrorList: ", ex);
			}
		}

		/// <summary>
		/// Before Analyze - ask whether the user wants to enable the StyleCop Plugin
		/// </summary>
		/// <param name="isSilent">is silent analysis (eg. on file save)</param>
		void CheckStyleCopPrompt(bool isSilent)
		{
			// BeforeAnalyze always runs first; the matching AfterAnalyze below runs only when
			// StyleCop will not take part, otherwise this method leaves it uncalled.
			pluginService.BeforeAnalyze();

			IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

			bool runStyleCopPlugin = propertyService.GetProperty<bool>("RunStyleCopPlugin", false);

			bool isStyleCopAvailable = pluginService.IsStyleCopAvailable;


			// The prompt appears only when StyleCop is installed, is not yet enabled and the
			// analysis is interactive.
			if (isStyleCopAvailable && !runStyleCopPlugin && !isSilent)
			{
				if (propertyService.GetProperty<bool>("ShowStyleCopPluginWarning", true))
				{
					MessageService msgService = (MessageService)ServiceManager.Services.GetService(typeof(MessageService));
					if (msgService != null)
					{
						var dialogResult = msgService.ShowCustomMessageBox(
							"We have detected that you have StyleCop installed.\n"
							+ "CodeIt.Right now can integrate StyleCop analysis into Violation Report.\n\n"
							+ "Do you want to enable this feature? (You can always turn it off in CodeIt.Right Options)",
							MessageBoxIcon.Question, 100, out bool showAgain);

						// Unticking the "show again" option stores "False", so the next
						// interactive analysis skips the prompt.
						if (!showAgain)
							propertyService.SetProperty("ShowStyleCopPluginWarning", showAgain.ToString());

						// Only Yes and No change the stored choice; any other result leaves
						// runStyleCopPlugin false, so AfterAnalyze runs below.
						if (dialogResult == DialogResult.Yes)
						{
							runStyleCopPlugin = true;
							// Property values are stored as text, "True" or "False", via ToString.
							propertyService.SetProperty("RunStyleCopPlugin", true.ToString());
						}
						else if (dialogResult == DialogResult.No)
						{
							runStyleCopPlugin = false;
							propertyService.SetProperty("RunStyleCopPlugin", false.ToString());
						}
					}
				}
			}

			if (!runStyleCopPlugin || !isStyleCopAvailable)
				pluginService.AfterAnalyze();
		}

		/// <summary>
		/// Notifies the analyze files panel hosting the solution view
		/// </summary>
		private void InvokeCommandHandler()
		{
			AnalyzeFilesPanel panel = null;
			ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
			if (gridService != null)
			{
				if (gridService.SolutionView() != null)
				{
					try
					{
						// The panel is expected three Parent levels above the solution view; any
						// other ancestor type makes the cast yield null and nothing is refreshed,
						// while a null Parent throws and is logged below.
						panel = gridService.SolutionView().Parent.Parent.Parent as AnalyzeFilesPanel;
						if (panel != null)
							panel.NoOpRefresh();
					}
					catch (Exception ex)
					{
						// Errors are logged only if the handled-exception service is registered;
						// otherwise they are dropped.
						IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
						if (handledExceptionService != null)
							handledExceptionService.LogExceptionHandler(ex);
					}
				}
			}
		}

		#endregion //Public methods

		#endregion //Methods

		internal sealed partial class AnalysisOptions
		{
			#region Fields

			/// <summary>
			/// Snapshot of open project files taken in the constructor when AnalyzeOpenedFiles is
			/// set; files opened later are not seen, and it stays null otherwise.
			/// </summary>
			private List<IProjectFile> openedFiles;

			#endregion

			#region Constructors

			/// <summary>
			/// With every filter off, ShouldSkipFile returns false for any path.
			/// </summary>
			public AnalysisOptions()
			{
				ExcludeViolations = null;

				ExcludeRules = null;

				ExcludeFiles = null;

				ExcludeProjects = null;

				SeverityThresholdValue = 0;

				AnalyzeFileAfter = null;

				AnalyzeFileAfterRelDate = null;

				AnalyzeOpenedFiles = false;

				AnalyzeCheckedOutFiles = false;

				AnalyzeSpecifiedFiles = false;

				FilePatterns = null;
			}

			/// <summary>
			/// Opened and checked-out flags come from the arguments; each date filter comes from
			/// its argument only when its enable flag is true, otherwise from stored properties;
			/// the specified-files filter always comes from properties.
			/// </summary>
			public AnalysisOptions(RulesCollection excludeViolations, RulesCollection excludeRules, FileCollection excludeFiles, ProjectCollection excludeProjects, int severityThresholdValue, bool analyzeOpenedFiles, bool analyzeCheckedOutFiles, bool enableAnalyzeFilesAfter, DateTime? analyzeFileAfter, bool enableAnalyzeFilesAfterRelDate, string analyzeFileAfterRelDate)
			{
				ExcludeViolations = excludeViolations;

				ExcludeRules = excludeRules;

				ExcludeFiles = excludeFiles;

				ExcludeProjects = excludeProjects;

				SeverityThresholdValue = severityThresholdValue;

				AnalyzeOpenedFiles = analyzeOpenedFiles;

				if (AnalyzeOpenedFiles)
					openedFiles = CollectOpenProjectFiles();

				AnalyzeCheckedOutFiles = analyzeCheckedOutFiles;

				PageCacheLoader propertyService = (PageCacheLoader)ServiceManager.Services.GetService(typeof(PageCacheLoader));

				// Example: with the flag false, EnableAnalyzeFilesAfterRelDate true and
				// ModifiedSinceRel "This week", the filter becomes "This week"; a blank stored
				// value turns it off.
				if (!enableAnalyzeFilesAfterRelDate)
				{
					var enabled = propertyService.GetProperty("EnableAnalyzeFilesAfterRelDate", false);
					string modifiedSinceRelValue = (string)propertyService.GetProperty("ModifiedSinceRel", null);
					if (enabled)
						AnalyzeFileAfterRelDate = (!string.IsNullOrWhiteSpace(modifiedSinceRelValue)) ? modifiedSinceRelValue : null;
					else
						AnalyzeFileAfterRelDate = null;
				}
				else
					AnalyzeFileAfterRelDate = analyzeFileAfterRelDate;


				// Same rule for the absolute date: the argument is used only when enabled,
				// otherwise the stored ModifiedSinceDate if EnableAnalyzeFilesAfter is true.
				if (!enableAnalyzeFilesAfter)
				{
					var enabled = propertyService.GetProperty("EnableAnalyzeFilesAfter", false);
					DateTime? modifiedSinceDateValue = (DateTime?)propertyService.GetProperty("ModifiedSinceDate", null);
					if (enabled)
						AnalyzeFileAfter = (modifiedSinceDateValue != null) ? modifiedSinceDateValue : null;
					else
						AnalyzeFileAfter = null;
				}
				else
					AnalyzeFileAfter = analyzeFileAfter;

				AnalyzeSpecifiedFiles = propertyService.GetProperty("SpecifiedFiles", false);
				string specifiedFilesPatternsValue = (string)propertyService.GetProperty("SpecifiedFilesPatterns", null);


				// Patterns are split on '|' with empty entries removed, so "*.cs||*.vb" gives two
				// patterns and "|" gives an empty array.
				if (specifiedFilesPatternsValue != null)
					FilePatterns = specifiedFilesPatternsValue.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
			}

			/// <summary>
			/// When silent, only exclusions and the threshold are set; all filters keep their
			/// defaults, so ShouldSkipFile never skips a file.
			/// </summary>
			public AnalysisOptions(RulesCollection excludeViolations, RulesCollection excludeRules, FileCollection excludeFiles, ProjectCollection excludeProjects, int severityThresholdValue, bool silent)
			{
				ExcludeViolations = excludeViolations;

				ExcludeRules = excludeRules;

				ExcludeFiles = excludeFiles;

				ExcludeProjects = excludeProjects;

				SeverityThresholdValue = severityThresholdValue;

				if (!silent)
				{
					PageCacheLoader propertyService = (PageCacheLoader)ServiceManager.Services.GetService(typeof(PageCacheLoader));
					bool enabled = propertyService.GetProperty("EnableAnalyzeFilesAfterRelDate", false);
					string modifiedSinceRelValue = (string)propertyService.GetProperty("ModifiedSinceRel", null);
					if (enabled)
						AnalyzeFileAfterRelDate = (!string.IsNullOrWhiteSpace(modifiedSinceRelValue)) ? modifiedSinceRelValue : null;
					else
						AnalyzeFileAfterRelDate = null;

					bool enabledDate = propertyService.GetProperty("EnableAnalyzeFilesAfter", false);
					DateTime? modifiedSinceDateValue = (DateTime?)propertyService.GetProperty("ModifiedSinceDate", null);
					if (enabledDate)
						AnalyzeFileAfter = (modifiedSinceDateValue != null) ? modifiedSinceDateValue : null;
					else
						AnalyzeFileAfter = null;


					// Here the opened, checked-out and specified-files settings all come from
					// properties instead of arguments.
					AnalyzeOpenedFiles = propertyService.GetProperty("OpenedFiles", false);

					if (AnalyzeOpenedFiles)
						openedFiles = CollectOpenProjectFiles();

					AnalyzeCheckedOutFiles = propertyService.GetProperty("CheckedOutFiles", false);

					AnalyzeSpecifiedFiles = propertyService.GetProperty("SpecifiedFiles", false);
					string specifiedFilesPatternsValue = (string)propertyService.GetProperty("SpecifiedFilesPatterns", null);
					if (specifiedFilesPatternsValue != null)
						FilePatterns = specifiedFilesPatternsValue.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
				}
			}

			#endregion //Constructors

			#region Properties

			public RulesCollection ExcludeViolations { get; set; }

			public RulesCollection ExcludeRules { get; set; }

			public FileCollection ExcludeFiles { get; set; }

			public ProjectCollection ExcludeProjects { get; set; }

			public int SeverityThresholdValue { get; set; }

			public DateTime? AnalyzeFileAfter { get; set; }

			public string AnalyzeFileAfterRelDate { get; set; }

			public bool AnalyzeOpenedFiles { get; set; }

			public bool AnalyzeCheckedOutFiles { get; set; }

			public bool AnalyzeSpecifiedFiles { get; set; }

			public string[] FilePatterns { get; set; }

			#endregion

			#region Methods

			#region Public

			/// <summary>
			/// Returns true as soon as one active filter rejects the path; filters run as relative
			/// date, absolute date, opened files, checked-out files, then patterns.
			/// </summary>
			public bool ShouldSkipFile(string filePath)
			{
				// A value matching none of the cases below falls through the switch and skips
				// nothing.
				if (!string.IsNullOrWhiteSpace(AnalyzeFileAfterRelDate))
				{
					DateTime modifiedDate = File.GetLastWriteTime(filePath);

					// File.GetLastWriteTime(filePath) returns local DateTime

					switch (AnalyzeFileAfterRelDate)
					{
						case "Today":
							if (modifiedDate < DateTime.Today)
							{
								// file was not modified today
								UnhandledExceptionManager.LogHandler("InternalAnalyzeProjectFile->Analyze after " + AnalyzeFileAfterRelDate + " -> skip file: " + filePath);
								return (true);
							}
							break;
						case "This week":
							// DayOfWeek counts Sunday as 0, so the week starts on Sunday: on a
							// Wednesday (3) the cut-off is three days back, at midnight.
							DateTime thisWeek = DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek);
							if (modifiedDate < thisWeek)
							{
								// file was not modified this week
								UnhandledExceptionManager.LogHandler("InternalAnalyzeProjectFile->Analyze after " + AnalyzeFileAfterRelDate + " -> skip file: " + filePath);
								return (true);
							}
							break;
						case "Last 2 weeks":
							// Cut-off is midnight fourteen days before today.
							DateTime lastTowWeeks = DateTime.Today.AddDays(-14);
							if (modifiedDate < lastTowWeeks)
							{
								// file was not modified in the last 2 weeks
								UnhandledExceptionManager.LogHandler("InternalAnalyzeProjectFile->Analyze after " + AnalyzeFileAfterRelDate + " -> skip file: " + filePath);
								return (true);
							}
							break;
						case "This month":
							// Cut-off is midnight on the first of the month: on day 17, sixteen
							// days are subtracted.
							DateTime thisMonth = DateTime.Today.AddDays(-(DateTime.Today.Day - 1));
							if (modifiedDate < thisMonth)
							{
								// file was not modified this month
								UnhandledExceptionManager.LogHandler("InternalAnalyzeProjectFile->Analyze after " + AnalyzeFileAfterRelDate + " -> skip file: " + filePath);
								return (true);
							}
							break;
					}

				}

				if (AnalyzeFileAfter != null)
				{
					try
					{
						// Unlike the relative check, a failure here is caught and logged, and the
						// file is then not skipped by this filter.
						DateTime lastModificationDate = File.GetLastWriteTime(filePath);

						if (lastModificationDate < AnalyzeFileAfter)
						{
							UnhandledExceptionManager.LogHandler("InternalAnalyzeProjectFile->Analyze after-> skip file: " + filePath);
							return (true);
						}
					}
					catch (Exception ex)
					{
						UnhandledExceptionManager.LogExceptionHandler("InternalAnalyzeProjectFile->Analyze after error: ", ex);
					}
				}

				if (AnalyzeOpenedFiles)
				{
					// With opened-files mode on and nothing open, every file is skipped.
					if ((openedFiles == null) || (openedFiles.Count == 0))
						// no openeded files
						return (true);
					else
					{
						bool found = false;
						foreach (IProjectFile projectFile in openedFiles)
							if (projectFile.FullName.IndexOf(filePath, StringComparison.CurrentCultureIgnoreCase) == 0)
							{
								found = true;
								break;
							}
						if (!found)
							return (true);
					}
				}

				if (AnalyzeCheckedOutFiles)
				{
					// Files that VsWindowHelper does not report as editable are skipped.
					if (!VsWindowHelper.IsEditableFile(filePath))
						return (true);
				}

				if (AnalyzeSpecifiedFiles)
				{
					// Null patterns mean the filter is not applied even when AnalyzeSpecifiedFiles
					// is set.
					if (FilePatterns != null)
					{
						// A file that matches any pattern is analysed; one that matches none is
						// skipped. The patterns use VB Like syntax (*, ?, #, [ ]). If the split
						// produced no patterns, nothing is skipped here.
						bool found = FilePatterns.Length == 0;
						foreach (string pattern in FilePatterns)
						{
							// The pattern is matched against the whole path with text comparison,
							// so "*.cs" matches "C:\src\A.CS" but "A.cs" alone does not.
							if (LikeOperator.LikeString(filePath, pattern, CompareMethod.Text))
							{
								found = true;
								break;
							}
						}
						if (!found)
							return (true);
					}
				}

				// The path passed every active filter, so it is analysed.
				return (false);
			}

			#endregion //Public Methods

			#endregion
		}
	}

}

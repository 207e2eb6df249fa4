/*
 * Spell-checks one source file, either whole or only the lines of given regions, and publishes the
 * misspelled words as text markers, adornments and a report in the spelling tool window. The
 * constructor resolves the file's project files; Run drops any files the spell checker skips and
 * parses each kept file as C#. It then asks the spell checker for misspelled words in the first
 * kept file, capped by a configured maximum, and passes a delegate to BeginInvokeFast that clears
 * the old markers and publishes the new ones. _projectFiles is replaced during Run, and
 * _isInProgress is true while Run executes. RunSafely wraps Run so that failures are logged rather
 * than shown in the UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Text;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Spelling;
using TalreLio.Core.Utils;

namespace DocumentationMaintenance
{
	#region SpellingWorker class

	internal partial class SpellingWorker
	{
		#region Private fields

		/// <summary>Project file name.</summary>
		private string _fileName = null;
		/// <summary>Project file.</summary>
		private ProjectFileCollection _projectFiles = null;
		/// <summary>Controls regions.</summary>
		private RegionCollection _controlRegions = null;
		/// <summary>
		/// Cleared in Run's finally block, which can happen before the delegate passed to
		/// BeginInvokeFast has run, so a false value does not mean the markers are already
		/// published.
		/// </summary>
		private bool _isInProgress = false;

		#endregion Private fields

		#region Constructors and destructor

		public SpellingWorker()
		{
		}

		/// <summary>
		/// Project files are resolved once, at construction; a null fileName leaves _projectFiles
		/// null, and Run then logs and returns without checking anything.
		/// </summary>
		public SpellingWorker(string fileName) : this()
		{
			_fileName = fileName;
			_projectFiles = this.GetProjectFileCollection();
		}

		/// <summary>
		/// A null or empty region collection later means the whole file is checked and cleared.
		/// </summary>
		public SpellingWorker(string fileName, RegionCollection controlRegions) : this(fileName)
		{
			_controlRegions = controlRegions;
		}

		#endregion Constructors and destructor

		#region Run

		public bool IsRunning() { return this._isInProgress; }

		public string FileName { get { return this._fileName; } }

		public RegionCollection Regions { get { return this._controlRegions; } }

		/// <summary>
		/// After Run has filtered the collection, this is the first file that the spell checker did
		/// not skip; it is null when there are no files.
		/// </summary>
		public IProjectFile CurrentFile
		{
			get
			{ 
				if (_projectFiles == null || _projectFiles.Count <= 0)
					return null;
				return _projectFiles[0];
			}
		}

		/// <summary>Runs spelling worker.</summary>
		public void RunSafely()
		{
			// The static flag is saved and restored in finally, so that errors from Run are logged
			// without being shown in the UI, and the caller's setting comes back even when Run
			// throws; the status bar text is cleared either way.
			bool oldIsLogToUI = UnhandledExceptionManager.IsLogToUI;
			try
			{
				UnhandledExceptionManager.IsLogToUI = false;
				Run();
			}
			catch (Exception exc)
			{
				((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(exc);
			}
			finally
			{
				UnhandledExceptionManager.IsLogToUI = oldIsLogToUI;
				((IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService))).Message = string.Empty;
			}
		}

		/// <summary>Runs spelling worker.</summary>
		public void Run()
		{
			if (_projectFiles == null || _projectFiles.Count == 0)
			{
				UnhandledExceptionManager.LogHandler("SpellingWorker->Run _projectFiles not found.");
				return;
			}
			this._isInProgress = true;
			try
			{
				SpellCheckerService sm = (SpellCheckerService)ServiceManager.Services.GetService(typeof(SpellCheckerService));
				IStatusBarService statusBarService = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
				IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
				// Files the spell checker skips are dropped, and each kept file is parsed as C#
				// before any misspelled words are requested.
				if (_projectFiles != null)
				{
					int count = _projectFiles.Count;
					ProjectFileCollection projectFiles = new ProjectFileCollection();
					for (int i = 0; i < count; i++)
					{
						IProjectFile projectFile = _projectFiles[i];
						if (sm.ShouldSkipFile(projectFile.FullName))
							continue;
						projectFiles.Add(projectFile);
						statusBarService.Message = String.Format("GhostDoc spell checker: parsing \"{0}\" file", projectFile.FullName);
						UnhandledExceptionManager.IsLogToOutputWindow = true;
						IParseInformation pi = parserService.ParseFile(projectFile, Languages.CSharp);
					}

					// The filtered collection replaces the original, so CurrentFile now means the
					// first kept file; if every file was skipped, Run returns below and leaves the
					// existing markers in place.
					_projectFiles = projectFiles;
				}
				if (_projectFiles == null || _projectFiles.Count == 0)
					return;

				// Zero-based rows covered by the control regions; null when no regions were given.
				List<uint> nonEmptyRowsArray = GetNonEmptyRowsArray(this._controlRegions);
				IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
				// Falls back to 1000 when the property is not set; the same cap limits both the
				// search and the publishing.
				uint maximumErrorsPerDocument = (uint)propertyService.GetProperty("MaximumErrorsPerDocument", 1000);

				UnhandledExceptionManager.LogHandler(string.Format("GhostDoc spell checker: getting misspelled words for file \"{0}\"", CurrentFile.FullName));
				List<Word> misspelledWordsCol = null;
				// Passing null rows to the spell checker makes it search the whole file; otherwise
				// only the listed rows are searched.
				if (this._controlRegions == null || this._controlRegions.Count <= 0)
				{
					statusBarService.Message = String.Format("GhostDoc spell checker: processing \"{0}\" file", CurrentFile.FullName);
					misspelledWordsCol = sm.FindMisspelledWords(CurrentFile, null, maximumErrorsPerDocument);
				}
				else
				{
					statusBarService.Message = String.Format("GhostDoc spell checker: processing \"{0}\" file", CurrentFile.FullName);
					misspelledWordsCol = sm.FindMisspelledWords(CurrentFile, nonEmptyRowsArray, maximumErrorsPerDocument);
				}
				statusBarService.Message = String.Format("GhostDoc spell checker: publishing misspelled words in \"{0}\" file", CurrentFile.FullName);

				// Clearing and publishing run inside this delegate, with the captured row list and
				// word list. Exceptions there are caught and logged inside the delegate, because
				// they would not reach the catch in RunSafely.
				IAsyncResult rezult = DelegateExtensions.BeginInvokeFast(new FastInvokeDelegate(
					delegate
					{
						try
						{
							ClearSpellingMarkers(nonEmptyRowsArray);
							PublishMisspelledWords(misspelledWordsCol, nonEmptyRowsArray, maximumErrorsPerDocument);
						}
						catch (Exception exc)
						{
							UnhandledExceptionManager.LogExceptionHandler("SpellingWorker->Run->FastInvokeDelegate: ", exc);
						}
					}), null, null);
			}
			finally
			{
				this._isInProgress = false;
			}
		}

		private List<uint> GetNonEmptyRowsArray(RegionCollection rc)
		{
			if (rc != null)
			{
				int count = rc.Count;
				Dictionary<uint, uint> rows = new Dictionary<uint, uint>(count);
				for (int i = 0; i < count; i++)
				{
					IRegion region = rc[i];
					for (uint j = (uint)(region.StartLine - 1); j <= (uint)(region.EndLine - 1); j++)
					{
						if (!rows.ContainsKey(j))
							rows.Add(j, j);
					}
				}
				List<uint> nonEmptyRowsArray = new List<uint>(rows.Count);
				nonEmptyRowsArray.AddRange(rows.Keys);
				return nonEmptyRowsArray;
			}
			return null;
		}

		/// <summary>
		/// With rows given, only markers on those rows are removed; with null or no rows, every
		/// spelling marker in the file is removed. The adornment manager receives the same list
		/// either way.
		/// </summary>
		private void ClearSpellingMarkers(List<uint> nonEmptyRowsArray)
		{
			SpellingMarkerService markerService = (SpellingMarkerService)ServiceManager.Services.GetService(typeof(SpellingMarkerService));
			if (markerService != null)
			{
				if (nonEmptyRowsArray != null && nonEmptyRowsArray.Count > 0)
					markerService.ClearLineMarkers(this._fileName, nonEmptyRowsArray);
				else
					markerService.ClearFileSpellingMarkers(this._fileName);
			}
			SpellingAdornmentManager.Instance().ClearSpellingWordsInFile(this._fileName, nonEmptyRowsArray);
		}

		/// <summary>
		/// Shows the words in the report window and stores them on the spell checker, then creates
		/// a marker and an adornment for each occurrence until the cap is reached, and finally
		/// notifies the adornment manager once.
		/// </summary>
		private void PublishMisspelledWords(List<Word> words, List<uint> nonEmptyRowsArray, uint maximumErrorsPerDocument)
		{
			if (words != null)
			{
				Dictionary<IRegion, Word> ht = new Dictionary<IRegion, Word>(new RegionComparer());

				SpellingMarkerService markerService = (SpellingMarkerService)ServiceManager.Services.GetService(typeof(SpellingMarkerService));
				UserInterfaceInvokerService uiInvokeService = (UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService));
				EnvDTE.TextDocument tdoc = null;

				#region Show misspelled words in task list

				AmbienceAddInService ambAdvice = (AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService));

				if (ambAdvice != null)
					uiInvokeService.InvokeOnUserInterface(delegate { tdoc = ambAdvice.GetTextDocument(this._fileName); });

				// The group spans rows 0 to uint.MaxValue, so it covers the whole file whatever
				// rows were checked.
				WordGroup wordGroup = new WordGroup(words, this._fileName, 0, uint.MaxValue);
				if (nonEmptyRowsArray == null || nonEmptyRowsArray.Count == 0)
					uiInvokeService.InvokeOnUserInterface(delegate { ShowReport(wordGroup); });
				else
					uiInvokeService.InvokeOnUserInterface(delegate { ShowReportLines(wordGroup, nonEmptyRowsArray); });

				SpellCheckerService sts = (SpellCheckerService)ServiceManager.Services.GetService(typeof(SpellCheckerService));
				if (sts != null)
				{
					sts.Storage = wordGroup;
				}
				#endregion Show misspelled words in task list

				uint counter = 0;

				int count = words.Count;
				for (int i = 0; i < count; i++)
				{
					Word word = words[i];
					if (word != null)
					{
						List<WordElement> wordElementList = new List<WordElement>(20);
						if (word.Positions != null)
						{
							int positionsCount = word.Positions.Count;
							for (int j = 0; j < positionsCount; j++)
							{
								WordElement wordElement = word.Positions[j];
								// The counter is raised before the row filter, so skipped
								// occurrences count toward the cap too. Example: with a cap of 2
								// and three occurrences where the first lies outside the rows, the
								// first is skipped, the second is marked and the third stops the
								// loop, leaving one marker.
								if (counter++ >= maximumErrorsPerDocument) break;

								if(nonEmptyRowsArray != null && nonEmptyRowsArray.Count > 0)
									if (nonEmptyRowsArray.IndexOf(wordElement.StartPosition.Line) < 0)
										continue;

								// Without the marker service, occurrences are still counted but
								// nothing is created for them.
								if (markerService != null)
								{
									IVsTextLineMarker marker = markerService.CreateWordMarker(this._fileName, word, wordElement);
									SpellingAdornmentManager.Instance().AddSpellingWord(word, wordElement, marker);

									wordElementList.Add(wordElement);
								}
							}
							// Stops the loop over the remaining words as soon as the cap has been
							// reached inside the positions loop.
							if (counter >= maximumErrorsPerDocument) break;
						}
					}
				}
				// A single notification after all words have been added, rather than one per word.
				SpellingAdornmentManager.Instance().NotifyChanged();
			}
		}

		/// <summary>
		/// Stretches the interval from the first element of path to the last, converting one-based
		/// lines to zero-based. A member uses its own region, and a class-like element uses the
		/// declaration named by type. When the last element is an IClassInterface with inner
		/// members, the end moves to the line of the first inner member with column 0, so only the
		/// declaration header up to that member is covered.
		/// </summary>
		private void SetInterval(string type, object[] path, IRegion interval)
		{
			if (path == null || path.Length == 0)
				return;

			object fo = path[0];
			IMember member = fo as IMember;
			if (member != null)
			{
				if (member.Region != null)
					interval.StartLine = member.Region.StartLine - 1;
			}
			IClassBase cb = fo as IClassBase;
			if (cb != null)
			{
				if (cb.TypeDeclarations != null)
				{
					if (cb.TypeDeclarations.Count > 0)
					{
						if (cb.TypeDeclarations.Contains(type))
						{
							interval.StartLine = cb.TypeDeclarations[type].Region.StartLine - 1;
						}
					}
				}
			}

			fo = path[path.Length - 1];
			member = fo as IMember;
			if (member != null)
			{
				if (member.Region != null)
				{
					interval.EndLine = member.Region.EndLine - 1;
					interval.EndColumn = member.Region.EndColumn;
				}
			}
			cb = fo as IClassBase;
			if (cb != null)
			{
				if (cb.TypeDeclarations != null)
				{
					if (cb.TypeDeclarations.Count > 0)
					{
						if (cb.TypeDeclarations.Contains(type))
						{
							interval.EndLine = cb.TypeDeclarations[type].Region.EndLine - 1;
							interval.EndColumn = cb.TypeDeclarations[type].Region.EndColumn;
							IClassInterface ci = cb as IClassInterface;
							if (ci != null)
							{
								MemberCollection mc = ci.InnerMembers;
								if (mc != null)
								{
									if (mc.Count > 0)
									{
										interval.EndLine = mc[0].Region.StartLine - 1;
										interval.EndColumn = 0;
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Does nothing when the report window has not been created.
		/// </summary>
		private void ShowReport(WordGroup wordGroup)
		{
			SpellingErrorListView view = FindErrorListView();
			if (view != null)
				view.DisplayReport(wordGroup);
		}

		private void ShowReportLines(WordGroup wordGroup, List<uint> nonEmptyRowsArray)
		{
			SpellingErrorListView view = FindErrorListView();
			if (view != null)
				view.DisplayReportLines(wordGroup, nonEmptyRowsArray);
		}

		#endregion Run

		#region Helper methods

		/// <summary>
		/// FindToolWindow is called with create set to false, so only an existing report window is
		/// found; otherwise, or when any service or cast fails, the result is null.
		/// </summary>
		private SpellingErrorListView FindErrorListView()
		{
			IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
			if (packageService != null)
			{
				SpellingReportWindow window = ((Package)packageService.ServiceProvider).FindToolWindow(typeof(SpellingReportWindow), 0, false) as SpellingReportWindow;
				if (window != null)
				{
					SpellingReportControl control = window.Window as SpellingReportControl;
					if (control != null)
						return control.GetErrorListView();
				}
			}
			return null;
		}

		/// <summary>
		/// True only when the project service and rule service exist, the spell checker exists and
		/// is not busy, and checking is enabled in the properties.
		/// </summary>
		private static bool CanSpellCheck()
		{
			if ((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService)) == null)
				return false;
			if ((RuleService)ServiceManager.Services.GetService(typeof(RuleService)) == null)
				return false;
			SpellCheckerService spellChecker = (SpellCheckerService)ServiceManager.Services.GetService(typeof(SpellCheckerService));
			if (spellChecker == null || spellChecker.IsBusy)
				return false;
			if (!IsSpellCheckingEnabled())
				return false;
			return true;
		}

		/// <summary>
		/// Checking counts as disabled when the property service or the setting is missing.
		/// </summary>
		private static bool IsSpellCheckingEnabled()
		{
			IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
			if (propertyService != null)
				return propertyService.GetProperty("EnableSpellChecking", false);
			return false;
		}

		/// <summary>
		/// True for a solution or project file itself: such a file is no source file, so it is not
		/// put into an empty project to be checked.
		/// </summary>
		private static bool IsSprl(string fileName)
		{
			IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
			return projectService != null && (projectService.IsSupportedSolution(fileName) || projectService.IsSupportedProject(fileName));
		}

		/// <summary>
		/// A file that belongs to no project and is not a solution or project file is wrapped in an
		/// empty project so it can still be checked. A solution or project file that matches no
		/// project leaves the collection empty, and Run then logs and returns.
		/// </summary>
		private ProjectFileCollection GetProjectFileCollection()
		{
			ProjectFileCollection projectFiles = null;
			if (this._fileName != null)
			{
				IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
				if (projectService != null)
				{
					projectFiles = projectService.GetProjectFilesByFileName(this._fileName);
					if (!IsSprl(this._fileName))
					{
						if (projectFiles.Count == 0)
						{
							int no = projectFiles.Add(projectService.CreateProjectFileWithEmptyProject(this._fileName));
						}
					}
				}
			}
			return projectFiles;
		}
		#endregion Helper methods

		#region RegionComparer class

		/// <summary>
		/// Regions are equal when all four coordinates match. The hash comes from the joined
		/// coordinates, such as "3;0;5;12", so equal regions always hash alike.
		/// </summary>
		private class RegionComparer : IEqualityComparer<IRegion>
		{
			public RegionComparer()
			{
			}

			bool IEqualityComparer<IRegion>.Equals(IRegion x, IRegion y)
			{
				if (x.StartLine == y.StartLine)
				{
					if (x.StartColumn == y.StartColumn)
					{
						if (x.EndLine == y.EndLine)
						{
							if (x.EndColumn == y.EndColumn)
								return true;
						}
					}
				}
				return false;
			}

			int IEqualityComparer<IRegion>.GetHashCode(IRegion region)
			{
				return string.Concat(new string[]
				{
					region.StartLine.ToString(), ";",
					region.StartColumn.ToString(), ";",
					region.EndLine.ToString(), ";",
					region.EndColumn.ToString()
				}).GetHashCode();
			}
		}

		#endregion RegionComparer class
	}

	#endregion SpellingWorker class
}

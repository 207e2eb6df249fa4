/*
 * Runs rule analysis on one source file open in Visual Studio and shows the results as text
 * markers in that file's editor view. A file name is resolved to its project files at
 * construction, and an optional set of edited regions narrows the analysis to those spots.
 * AnalyzeFiles parses the file, checks that no other analysis or correction is under way, and
 * gathers rule results for either the merged region or the whole file. It then hands the results
 * to the UI thread, which clears old markers and adds one marker per distinct region, keeping the
 * most severe rule for each. Parsing of still-unparsed projects is restarted in the background
 * once the run ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;
using Languages = TalreLio.CodeObjectModel.Reflection.Languages;

namespace Analysis
{
	internal sealed class FileAnalyzer
	{
		/// <summary>
		/// Name of the analyzed file; it is used to look up project files, the editor view and the
		/// document's type declarations.
		/// </summary>
		private string fileName;
		/// <summary>
		/// All project files matching the name; only the first one is used for analysis, and null
		/// or empty makes AnalyzeFiles do nothing.
		/// </summary>
		private ProjectFileCollection projectFiles;
		/// <summary>
		/// Editor view for markers, looked up on the first AddTextMarkers call and then reused for
		/// the life of this instance.
		/// </summary>
		private IVsTextView textView;
		/// <summary>
		/// Edited regions to reanalyze; null or empty means the whole file is analyzed.
		/// </summary>
		private RegionCollection regions;
		/// <summary>
		/// Set only for the span of AnalyzeFilesSafely; a direct AnalyzeFiles call leaves it
		/// unchanged.
		/// </summary>
		private bool isAnalyzing;

		public FileAnalyzer() {}
		/// <summary>
		/// Resolves the project files right away, so the service manager must already hold the
		/// analyze and project services or ProjectFile stays null.
		/// </summary>
		public FileAnalyzer(string file)
		: this()
		{
			fileName = file;
			projectFiles = GetProjectFiles();
		}

		public FileAnalyzer(string file, RegionCollection regionCollection)
		: this(file)
		{
			regions = regionCollection;
		}

		#region Properties

		public bool IsAnalyzing
		{
			get { return isAnalyzing; }
		}

		public string FileName
		{
			get { return fileName; }
		}

		public RegionCollection Regions
		{
			get { return regions; }
		}

		/// <summary>
		/// First matching project file, or null when the name matched none.
		/// </summary>
		public IProjectFile ProjectFile
		{
			get
			{
				if (projectFiles == null || projectFiles.Count <= 0)
					return null;

				return projectFiles[0];
			}
		}

		#endregion

		#region Methods

		#region Public methods

		/// <summary>
		/// Wraps AnalyzeFiles so that no exception escapes: errors are logged with UI logging
		/// turned off, the previous logging setting is restored, and the status bar message is
		/// cleared even on failure.
		/// </summary>
		public void AnalyzeFilesSafely(AnalyzeService analyzer)
		{
			isAnalyzing = true;

			bool oldIsLogToUI = UnhandledExceptionManager.IsLogToUI;

			try
			{
				UnhandledExceptionManager.IsLogToUI = false;

				AnalyzeFiles(analyzer);
			}
			catch (Exception ex) { UnhandledExceptionManager.LogExceptionHandler(ex); }
			finally
			{
				UnhandledExceptionManager.IsLogToUI = oldIsLogToUI;

				IStatusBarService statusBarService = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
				if (statusBarService != null)
				{
					statusBarService.Message = String.Empty;
				}

				isAnalyzing = false;
			}
		}

		/// <summary>
		/// Throws on a null status bar service or analyzer. The early return just below sits
		/// outside the try, so the background reparse in the finally block starts only when there
		/// are project files.
		/// </summary>
		public void AnalyzeFiles(AnalyzeService analyzer)
		{
			if (projectFiles == null || projectFiles.Count == 0)
				return;

			try
			{
				IStatusBarService service = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));

				SolutionParserService parserService = (SolutionParserService)ServiceManager.Services.GetService(typeof(SolutionParserService));
				if (projectFiles != null)
				{
					for (int i = 0, count = projectFiles.Count; i < count; i++)
					{
						IProjectFile pf = projectFiles[i];

						// A project that has not been parsed yet is handed to the parser host
						// before its file is parsed.
						if (pf.Project != null && !pf.Project.WasParsed)
							ParserHostLocator.GetInstance().AddProjects(pf.Project);

						service.Message = String.Format("InstantReview: Parsing \"{0}\" file", pf.FullName);
						if (parserService != null)
						{
							// Parsing is serialized on the parser service object, so concurrent
							// analyzers do not parse at the same moment.
							lock (parserService)
							{
								IParseInformation info = parserService.ParseFile(pf);
							}
						}
					}
				}

				// Stays at the default value when no profile service is registered.
				var languages = default(Languages);
				IProfileService profileService = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
				if (profileService != null)
				{
					languages = profileService.GetProfileLanguages(profileService.CurrentIRProfile);
				}

				// Returning here still runs the finally block, so deferred parsing resumes even
				// when analysis is skipped.
				if (!CanAnalyze())
					return;

				object[] analyzeObjects = null;
				RulesCollection analyzedRules = new RulesCollection();
				// Region path: the edited regions are merged into one span, the code elements
				// inside it are fetched, and only those elements are analyzed.
				if (regions != null && regions.Count > 0)
				{
					IDictionary<IRegion, object[]> regionsToUpdate = new Dictionary<IRegion, object[]>();

					IRegion reg = null;
					// Merges all regions into one span from the earliest start to the latest end.
					ResolveSuperRegion(regions, out reg);

					if (reg != null)
					{
						#region Update banding object

						// try to reparse a part of the file
						bool reparse = false;

						object[] objects = null;
						if (!reparse)
						{
							objects = parserService.GetCodeElementsFromRegion(ProjectFile,
								reg.StartLine, reg.StartColumn, reg.EndLine, reg.EndColumn);
						}

						// Widens the merged region to cover the whole first and last code elements
						// found in it.
						AdjustRegion(fileName, objects, reg);

						// update & add code elements
						if (!regionsToUpdate.ContainsKey(reg))
						{
							regionsToUpdate.Add(reg, objects);
						}
						#endregion
					}

					// Collects every analyzed element so the UI step can clear markers over
					// exactly the span they cover.
					Collection<object> allToAnalyze = new Collection<object>();
					foreach (KeyValuePair<IRegion, object[]> entry in regionsToUpdate)
					{
						IRegion current = entry.Key;
						object[] o = entry.Value;
						if (o != null)
						{
							foreach (object item in o)
								allToAnalyze.Add(item);
						}

						if (current != null)
						{
							string msg = String.Format(
								"InstantReview: Starting analysis for \"{0}\" file, ({1},{2})-({3},{4})",
								ProjectFile.FullName,
								current.StartLine,
								current.StartColumn,
								current.EndLine,
								current.EndColumn);

							service.Message = msg;
							UnhandledExceptionManager.LogHandler(msg);

							// analyze the collected code elements
							analyzedRules.AddRange(analyzer.AnalyzeFile(ProjectFile, current, o, languages));
						}
					}

					analyzeObjects = new object[allToAnalyze.Count];
					allToAnalyze.CopyTo(analyzeObjects, 0);
				}
				else
				{
					service.Message = String.Format(
						"InstantReview: Starting analysis for \"{0}\" file",
						ProjectFile.FullName);

					// analyze the whole file
					analyzedRules = analyzer.AnalyzeFile(ProjectFile, languages);
				}

				// Copies the regions under a lock so the UI callback works on a snapshot while the
				// shared collection may still change.
				RegionCollection analyzeRegions = null;
				if (regions != null)
				{
					if (regions.Count > 0)
					{
						lock (regions)
						{
							if (regions != null && regions.Count > 0)
							{
								analyzeRegions = new RegionCollection(regions.Count);
								analyzeRegions.AddRange(regions);
							}
						}
					}
				}

				UserInterfaceInvokerService uiInvoker = (UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService));
				// Markers are added on the UI thread without waiting; exceptions inside the
				// callback are logged there rather than reaching this method.
				uiInvoker.InvokeOnUserInterfaceAsynch(() =>
				{
					try
					{
						if (analyzeRegions != null && analyzeRegions.Count > 0)
						{
							int count = analyzeRegions.Count;
							for (int i = 0; i < count; i++)
							{
								IRegion region1 = analyzeRegions[i];
								AddNeededResult(analyzedRules, analyzeObjects, region1);
								// Pumps pending UI messages between regions so the editor stays
								// responsive while markers are added.
								Application.DoEvents();
							}
						}
						else
						{
							AddNeededResult(analyzedRules, analyzeObjects, null);
						}
					}
					catch (Exception ex) { UnhandledExceptionManager.LogExceptionHandler(ex); }
				});
			}
			finally
			{
				// Restarts parsing of unparsed projects on a thread-pool thread so this method can
				// return without waiting for it.
				UiInvocationDelegate resumeParsing = delegate { ParserHostLocator.GetInstance().ParseUnparsedProjects(); };
				IAsyncResult asyncResult = resumeParsing.BeginInvoke(null, null);
			}
		}

		#endregion

		#region Services

		/// <summary>
		/// Replaces the file's markers with the results of one analysis. Old markers are cleared
		/// first, for the whole file when textRegion is null or over the span of the analyzed
		/// elements otherwise. Each rule's region is then narrowed to what should be underlined,
		/// and rules are deduplicated by region, keeping the most severe.
		/// </summary>
		private void AddNeededResult(RulesCollection ruleCollection, object[] elements, IRegion textRegion)
		{
			if (ruleCollection == null)
				return;

			// Keyed by coordinates rather than by object identity, so two rules reported at the
			// same line and column span share one entry.
			var foundRegions = new Dictionary<IRegionInfo, TalreLio.CodeObjectModel.Reflection.Tuple<string, IRule>>(new RegionInfoComparer());

			// add results
			IProjectFileInfo analyzedPf = null;
			IRegionInfo analyzedRegion = null;

			AmbienceAddInService ambienceService = (AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService));
			TextDocument document = null;
			if (ambienceService != null)
				document = ambienceService.GetTextDocument(fileName);

			EditPoint textDocEditPoint1 = null;
			EditPoint textDocEditPoint2 = null;

			if (textRegion == null)
			{
				RemoveAllResultsInFile(fileName);
			}
			else
			{
				RemoveTextMarkersBetweenLines(fileName, elements);
			}

			// Addition of rule results.
			for (int i = 0, count = ruleCollection.Count; i < count; ++i)
			{
				IRule rule = ruleCollection[i];
				if (rule == null)
					continue;

				// Rules whose element has no resolvable region are skipped and produce no marker.
				rule.ResolveElementLocation(out analyzedPf, out analyzedRegion);
				if (analyzedRegion == null)
					continue;

				// Checking parent type for method expression mapping.
				IStatementInfo element = rule.Element as IStatementInfo;
				// For a member element, the displayed element is used instead, so a declaration
				// statement can still be found and its region offset.
				if (element == null && rule.Element is IMemberInfo)
					element = rule.GetDisplayedElement() as IStatementInfo;

				if (element != null)
				{
					switch (element.StatementType)
					{
						case StatementType.TypeDeclaration:
						case StatementType.DelegateDeclaration:
						case StatementType.EnumDeclaration:
						case StatementType.InterfaceDeclaration:
						case StatementType.StructDeclaration:
							// Declaration regions are narrowed by OffsetRegion so that only a
							// short span is marked rather than the whole declaration.
							analyzedRegion = OffsetRegion(projectFiles[0], analyzedRegion);
							break;
					}
				}

				// Addition of rule results from comments.
				var comment = rule.Element as ICommentInfo;
				if (comment != null)
				{
					if (comment.Text != null && comment.Text.Length > 0)
					{
						if (comment.InvalidWord != null && comment.InvalidWord.Length > 0)
						{
							// For a comment with an offending word, the marker is moved from the
							// whole comment to the first occurrence of that word.
							analyzedRegion = GetRegionOfToken(comment.Text, analyzedRegion, comment.InvalidWord);
						}
					}
				}

				// Addition of rule results from XML comments.
				var xmlComment = rule.Element as IXmlCommentInfo;
				if (xmlComment != null)
				{
					if (xmlComment.Text != null && xmlComment.Text.Length > 0)
					{
						if (xmlComment.InvalidWord != null && xmlComment.InvalidWord.Length > 0)
						{
							analyzedRegion = GetRegionOfToken(xmlComment.Text, analyzedRegion, xmlComment.InvalidWord);
						}
					}
				}

				// Offsetting expression region.
				var expression = rule.Element as IExpressionInfo;
				if (expression != null)
				{
					switch (expression.ExpressionType)
					{
						case ExpressionType.Parenthesized:
							IExpressionInfo[] innerExpressions = expression.GetInnerExpressions();

							if (innerExpressions != null && innerExpressions.Length > 0)
								analyzedRegion = innerExpressions[0].Region;
							break;
						case ExpressionType.Constructor:
						case ExpressionType.Invocation:
							analyzedRegion = OffsetRegion(projectFiles[0], analyzedRegion);
							break;
					}
				}

				if (foundRegions.ContainsKey(analyzedRegion))
				{
					IRule tmpRule = foundRegions[analyzedRegion].Second;
					// Only a strictly higher severity replaces the stored rule, so on a tie the
					// rule seen first is kept.
					if ((int)rule.Severity > (int)tmpRule.Severity)
					{
						foundRegions[analyzedRegion] = new TalreLio.CodeObjectModel.Reflection.Tuple<string, IRule>(
							(analyzedPf.FullName ?? fileName), rule);
					}
				}
				else
				{
					foundRegions.Add(analyzedRegion, new TalreLio.CodeObjectModel.Reflection.Tuple<string, IRule>(
							(analyzedPf.FullName ?? fileName), rule));
				}
			}

			foreach (var item in foundRegions)
			{
				IRule rule = item.Value.Second;
				IRegionInfo region = item.Key;
				// Marker type is severity plus two; for example, severity 1 gives marker type 3.
				AddTextMarkers(item.Value.First, region.StartLine, region.StartColumn,
					region.EndLine, region.EndColumn, (Int32)rule.Severity + 2, rule);
			}

			if (textDocEditPoint1 != null && textDocEditPoint2 != null)
			{
				MemoryUtil.ReleaseComObject(ref textDocEditPoint1);
				MemoryUtil.ReleaseComObject(ref textDocEditPoint2);
			}
		}

		/// <summary>
		/// Reads the project file's current text with every CRLF pair turned into LF. When a
		/// document is given, the two edit points are set to its start and end.
		/// </summary>
		private string GetCurrentSourceCodeDuringDebug(TextDocument doc, ref EditPoint startPoint, ref EditPoint endPoint)
		{
			string text;
			FileUtilityService.GetProjectItemContent(ProjectFile, out text);
			text = text.Replace("\r\n", "\n");

			if (doc != null)
			{
				startPoint = doc.StartPoint.CreateEditPoint();
				endPoint = doc.EndPoint.CreateEditPoint();
			}

			return text;
		}

		/// <summary>
		/// Widens reg to span the given elements, using the first element for the start and the
		/// last for the end. Member regions are shifted up by one line. For a type, the declaration
		/// keyed by the file name is used. When the last element is a type with inner members, the
		/// end moves to the line before the first member at column 0, so only the type's header is
		/// covered.
		/// </summary>
		private void AdjustRegion(string s, object[] objects, IRegion reg)
		{
			if (objects == null || objects.Length == 0)
				return;

			object obj = objects[0];

			IMember member = obj as IMember;
			if (member != null)
			{
				if (member.Region != null)
				{
					reg.StartLine = member.Region.StartLine - 1;
				}
			}

			IClassBase inter = obj as IClassBase;
			if (inter != null)
			{
				if (inter.TypeDeclarations != null)
				{
					if (inter.TypeDeclarations.Count > 0)
					{
						if (inter.TypeDeclarations.Contains(s))
						{
							reg.StartLine = inter.TypeDeclarations[s].Region.StartLine - 1;
						}
					}
				}
			}

			obj = objects[objects.Length - 1];

			member = obj as IMember;
			if (member != null)
			{
				if (member.Region != null)
				{
					reg.EndLine = member.Region.EndLine - 1;
					reg.EndColumn = member.Region.EndColumn;
				}
			}

			inter = obj as IClassBase;
			if (inter != null)
			{
				if (inter.TypeDeclarations != null)
				{
					if (inter.TypeDeclarations.Count > 0)
					{
						if (inter.TypeDeclarations.Contains(s))
						{
							reg.EndLine = inter.TypeDeclarations[s].Region.EndLine - 1;
							reg.EndColumn = inter.TypeDeclarations[s].Region.EndColumn;

							IClassInterface cls = inter as IClassInterface;
							if (cls != null)
							{
								MemberCollection coll = cls.InnerMembers;


								if (coll != null)

									if (coll.Count > 0)
									{
										reg.EndLine = coll[0].Region.StartLine - 1;
										reg.EndColumn = 0;
									}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Works out the element span in the same way as AdjustRegion, with the start index fixed
		/// at 0, and asks the marker service to collect the markers inside it. Nothing is removed
		/// when no start or end line was found or the end lies before the start.
		/// </summary>
		private static void RemoveTextMarkersBetweenLines(string s, object[] objects)
		{
			if (objects == null || objects.Length == 0)
				return;

			int startLine = -1;
			int startIndex = 0;
			int endLine = -1;
			int endIndex = -1;

			object obj = objects[0];

			IMember member = obj as IMember;
			if (member != null)
			{
				if (member.Region != null)
				{
					startLine = member.Region.StartLine - 1;
				}
			}

			IClassBase inter = obj as IClassBase;
			if (inter != null)
			{
				if (inter.TypeDeclarations != null)
				{
					if (inter.TypeDeclarations.Count > 0)
					{
						if (inter.TypeDeclarations.Contains(s))
						{
							startLine = inter.TypeDeclarations[s].Region.StartLine - 1;
						}
					}
				}
			}

			obj = objects[objects.Length - 1];

			member = obj as IMember;
			if (member != null)
			{
				if (member.Region != null)
				{
					endLine = member.Region.EndLine - 1;
					endIndex = member.Region.EndColumn;
				}
			}

			inter = obj as IClassBase;
			if (inter != null)
			{
				if (inter.TypeDeclarations != null)
				{
					if (inter.TypeDeclarations.Count > 0)
					{
						if (inter.TypeDeclarations.Contains(s))
						{
							endLine = inter.TypeDeclarations[s].Region.EndLine - 1;
							endIndex = inter.TypeDeclarations[s].Region.EndColumn;

							IClassInterface cls = inter as IClassInterface;
							if (cls != null)
							{
								MemberCollection coll = cls.InnerMembers;

								if (coll != null)

									if (coll.Count > 0)
									{
										endLine = coll[0].Region.StartLine - 1;
										endIndex = 0;
									}
							}
						}
					}
				}
			}

			if (startLine >= 0 &&
				endLine >= 0 &&
				endLine >= startLine)
			{
				IVsTextView view = GetViewForFile(s);
				if (view != null)
				{
					InstantReviewMarkerService service = (InstantReviewMarkerService)ServiceManager.Services.GetService(typeof(InstantReviewMarkerService));
					if (service != null)
					{
						service.CollectSpanMarkers(s, view,
							startLine, startIndex, endLine, endIndex);
					}
				}
			}
		}

		private static void RemoveAllResultsInFile(string s)
		{
			IVsTextView view = GetViewForFile(s);
			if (view != null)
			{
				InstantReviewMarkerService service = (InstantReviewMarkerService)ServiceManager.Services.GetService(typeof(InstantReviewMarkerService));
				if (service != null)
				{
					// Clears every marker in the view; the false argument is passed through to the
					// marker service unchanged.
					service.ClearDocumentMarkers(view, false);
				}
			}
		}

		private void AddTextMarkers(string s, int startLine, int startIndex, int endLine, int endIndex, int type, IRule rule)
		{
			if (!RunningDocumentMonitor.CanReview() || !RunningDocumentMonitor.IsInstantReviewEnabled())
				return;

			if (DebuggerModeListener.GetInstance().IsDebugging())
				return;

			if (textView == null)
				textView = GetViewForFile(s);

			if (textView != null)
			{
				// populate startLine endLine, startPos, endPos

				TextSpan ts = new TextSpan();
				ts.iStartLine = startLine - 1;
				ts.iStartIndex = startIndex - 1;
				ts.iEndLine = endLine - 1;
				ts.iEndIndex = endIndex - 1;

				InstantReviewMarkerService service = (InstantReviewMarkerService)ServiceManager.Services.GetService(typeof(InstantReviewMarkerService));
				if (service != null)
				{
					IVsTextLineMarker marker = service.AddTextMarkerWithRule(s, textView, ts, type, rule);
					// A non-null marker means success; a null one is only logged.
					if (marker != null)
						return;

					UnhandledExceptionManager.LogHandler("AddTextMarkers: marker == null");
				}
			}
			else
			{
				UnhandledExceptionManager.LogHandler("AddTextMarkers: _textView == null");
			}
		}

		/// <summary>
		/// Analysis is skipped while the command registered under the first id, the correct-all
		/// command or the analyze service is busy. Otherwise the instant review property decides,
		/// defaulting to true, and the result is false when there is no property service.
		/// </summary>
		private static bool CanAnalyze()
		{
			CommandRegistryService commandRegistry = (CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService));

			uint commandId = 8707u;
			AnalyzeSolutionCommand analyzeSolutionCommand = commandRegistry.FindCommand(commandId) as AnalyzeSolutionCommand;
			if (analyzeSolutionCommand.IsRunning)
				return false;

			commandId = 8738u;
			CorrectAllCommand correctAllCommand = commandRegistry.FindCommand(commandId) as CorrectAllCommand;
			if (correctAllCommand != null)
			{
				if (correctAllCommand.IsCorrecting())
					return false;
			}

			AnalyzeService analyzeService = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
			if (analyzeService != null)
			{
				if (analyzeService.IsAnalyzing)
					return false;
			}

			IPropertyService propService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

			if (propService != null)
			{
				return propService.GetProperty("InstantReview", true);
			}

			return false;
		}

		/// <summary>
		/// Looks the file up in the running document table without locking it. Only a positive item
		/// id is treated as found, and the view comes from the document's window frame, opened by
		/// cookie. Otherwise the result is null.
		/// </summary>
		private static IVsTextView GetViewForFile(string fileName)
		{
			IPackageService service = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
			IVsRunningDocumentTable runningDocTable = (IVsRunningDocumentTable)service.GetService(typeof(SVsRunningDocumentTable));
			IVsHierarchy hierarchy;
			uint id;
			IntPtr docData;
			uint cookie;
			int hr = runningDocTable.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, fileName, out hierarchy, out id, out docData, out cookie);
			if (id > 0)
			{
				IVsWindowFrame frame = VsWindowHelper.OpenDocumentFrame(cookie);
				if (frame != null)
				{
					return VsWindowHelper.GetTextViewFromFrame(frame);
				}
			}

			return null;
		}

		/// <summary>
		/// Returns null when the analyze service, the file name or the project service is missing,
		/// and otherwise whatever the project service matches for the name.
		/// </summary>
		private ProjectFileCollection GetProjectFiles()
		{
			ProjectFileCollection result = null;

			AnalyzeService analyzeService = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
			if (analyzeService != null)
			{
				if (fileName != null)
				{
					IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
					if (projectService != null)
					{
						result = projectService.GetProjectFilesByFileName(fileName);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Counts the leading whitespace of the region's text and, if there is any, reduces the
		/// region in place to that run on its start line. Example: a region starting at (10, 5)
		/// whose text begins with four spaces ends at (10, 9). When there is no leading whitespace
		/// or no text, the region is returned unchanged.
		/// </summary>
		private IRegionInfo OffsetRegion(IProjectFile pf, IRegionInfo region)
		{
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			IRegion reg = parserService.CreateRegion(region.StartLine, region.StartColumn, region.StartOffset,
				region.EndLine, region.EndColumn, region.EndOffset);

			string text = FileUtilityService.GetProjectFileRegionContent(pf, reg);

			if (text != null)
			{
				if (text.Length > 0)
				{
					int counter = 0;

					while (counter < text.Length && Char.IsWhiteSpace(text[counter]))
						counter++;

					if (counter > 0)
					{
						region.EndLine = region.StartLine;
						region.EndColumn = region.StartColumn + counter;
					}
				}
			}

			return region;
		}

		private IRegionInfo GetRegionOfToken(string commentText, IRegionInfo commentRegion, string token)
		{
			try
			{
				var index = commentText.IndexOf(token, StringComparison.CurrentCulture);
				if (index >= 0)
				{
					int line = commentRegion.StartLine;
					int col = commentRegion.StartColumn;
					int offset = commentRegion.StartOffset;

					GetRegionOfPosition(commentText, commentRegion.StartOffset, commentRegion.StartOffset + index,
						ref offset, ref line, ref col);

					commentRegion.StartLine = line;
					commentRegion.StartColumn = col;
					commentRegion.StartOffset = offset;

					// The second walk continues from the start just found, so the end is measured
					// across the token's own characters.
					GetRegionOfPosition(commentText, offset, offset + token.Length, ref offset, ref line, ref col);

					commentRegion.EndLine = line;
					commentRegion.EndColumn = col;
					commentRegion.EndOffset = offset;
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("OffsetRegion: ", ex);
			}
			return commentRegion;
		}

		/// <summary>
		/// Advances textOffset up to end, indexing text relative to its base offset. Each character
		/// adds one column and each line break adds one line.
		/// </summary>
		private void GetRegionOfPosition(string text, int offset, int end, ref int textOffset, ref int lineCount, ref int colCount)
		{
			while (textOffset < end)
			{
				char currentChar = text[textOffset++ - offset];
				colCount++;

				// A line break resets the column and the walk goes on. For "\r\n" both characters are
				// consumed; for any other break the extra character read is given back by
				// decrementing textOffset.
				if (currentChar == '\n' || currentChar == '\r')
				{
					lineCount += 1;
					colCount = 1;
					if (textOffset > end)
						break;

					char checkChar = text[textOffset++ - offset];
					if (currentChar == '\r' && checkChar == '\n')
						continue;

					textOffset--;
				}
			}
		}

		/// <summary>
		/// Produces a copy of the smallest region by CompareTo, with its end taken from the
		/// largest. A single region is returned as is, not cloned. The input regions are not
		/// changed, since only the clone is edited.
		/// </summary>
		private void ResolveSuperRegion(RegionCollection arr, out IRegion region)
		{
			region = null;

			if (arr != null)
			{
				if (arr.Count == 1)
				{
					region = arr[0];
					return;
				}

				IRegion reg1 = arr[0];
				IRegion reg2 = arr[arr.Count - 1];
				for (int i = arr.Count, x = 0; x < i; x++)
				{
					IRegion reg = arr[x];
					if (reg1.CompareTo(reg) > 0)
						reg1 = reg;
					if (reg2.CompareTo(reg) < 0)
						reg2 = reg;
				}

				region = reg1.Clone();
				region.EndLine = reg2.EndLine;
				region.EndColumn = reg2.EndColumn;
				region.EndOffset = reg2.EndOffset;
			}
		}

		#endregion

		#endregion

		/// <summary>
		/// Compares regions by start and end line and column only; offsets are ignored. The hash is
		/// built from the same four values, for example "3;5;3;12", so regions that are equal
		/// always hash alike.
		/// </summary>
		private sealed class RegionInfoComparer : IEqualityComparer<IRegionInfo>
		{
			bool IEqualityComparer<IRegionInfo>.Equals(IRegionInfo x, IRegionInfo y)
			{
				return x.StartLine == y.StartLine &&
					x.StartColumn == y.StartColumn &&
					x.EndLine == y.EndLine &&
					x.EndColumn == y.EndColumn;
			}

			int IEqualityComparer<IRegionInfo>.GetHashCode(IRegionInfo region)
			{
				string key = String.Concat(region.StartLine, ";", region.StartColumn, ";",
					region.EndLine, ";", region.EndColumn);
				return key.GetHashCode();
			}
		}
	}
}

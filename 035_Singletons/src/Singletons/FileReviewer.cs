/*
 * Analyzes one source file, or only the code under the editor selections in it, and shows each
 * rule violation as a text marker in the editor. The constructor looks up the project files that
 * match the file name. Analyze wraps RunAnalysis so that errors are logged instead of shown, and
 * it resets the status bar and the busy flag. RunAnalysis parses the files, checks that analysis
 * is allowed, runs the analyzer and posts AnalyzeComplete to the UI thread. AnalyzeComplete keeps
 * the most severe rule for each region and turns it into a marker through AddTextMarkers.
 * RunAnalysis sets the shared marker store to Closed before the work and back to Idle afterwards,
 * and then queues a parse of all projects on a background thread.
 */
namespace Singletons
{
	using EnvDTE;
	using Microsoft.VisualStudio.Shell.Interop;
	using Microsoft.VisualStudio.TextManager.Interop;
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using System.Windows.Forms;
	using TalreLio.CodeItRight.RulesEngine.Services;
	using TalreLio.CodeItRight.Sdk.Core.Collections;
	using TalreLio.CodeItRight.Sdk.Core.Reflection;
	using TalreLio.CodeItRight.Sdk.Core.Rules;
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.ExceptionHandling;
	using TalreLio.Core.Services;
	using TalreLio.Core.Win32;
	
	
	/// <summary>
	/// Each instance is bound to one file name. An instance made with the parameterless constructor
	/// has no file name and no project files, so RunAnalysis returns at once for it.
	/// </summary>
	internal sealed class FileReviewer
	{
		
		/// <summary>
		/// The same name is used to look up the project files, to find the open editor view and to
		/// pick this file's type declaration in AdjustElements.
		/// </summary>
		private string _fileName;
		
		/// <summary>
		/// RunAnalysis parses every entry in this collection, but only entry 0 (CurrentFile) is
		/// analyzed and used for the statement and expression offsets.
		/// </summary>
		private ProjectFileCollection _projectFiles;
		
		/// <summary>
		/// The view is resolved from the first file name passed to AddTextMarkers and then reused
		/// for every later marker of this instance.
		/// </summary>
		private IVsTextView _textView;
		
		/// <summary>
		/// When this is null or empty, the whole file is analyzed. RunAnalysis locks it while it
		/// copies it for the UI callback.
		/// </summary>
		private RegionCollection _selectedRegions;

		/// <summary>
		/// Only Analyze sets this flag, so a direct call to RunAnalysis leaves IsAnalyzing false.
		/// </summary>
		private bool _review;

		/// <summary>
		/// This delegate is static, so every instance shares it. The first run creates it and later
		/// runs reuse it.
		/// </summary>
		private static VoidCallback _waitCallback;
        
		public FileReviewer()
		{
		}
        
		/// <summary>
		/// The project lookup happens here, at construction time. If the solution analyzer or the
		/// project service is not yet registered, the collection stays null and every later
		/// analysis is a no-op.
		/// </summary>
		public FileReviewer(string fileName)
		{
			this._fileName = fileName;
            
			// search file in projects
			this._projectFiles = this.GetProjectFile();
		}

		/// <summary>
		/// The base constructor runs first, so the project files are already resolved when the
		/// regions are stored.
		/// </summary>
		public FileReviewer(string fileName, RegionCollection selectedRegions)
			: this(fileName)
		{
			this._selectedRegions = selectedRegions;
		}

		public bool IsAnalyzing
		{
			get
			{
				return this._review;
			}
		}

		public string FileName
		{
			get
			{
				return this._fileName;
			}
		}

		public RegionCollection Regions
		{
			get
			{
				return this._selectedRegions;
			}
		}

		/// <summary>
		/// Returns null when the lookup found nothing; otherwise it is always the first match.
		/// </summary>
		public IProjectFile CurrentFile
		{
			get
			{
				if (this._projectFiles == null || this._projectFiles.Count <= 0)
					return null;
				
				return this._projectFiles[0];
			}
		}

		/// <summary>
		/// This is the entry point that callers poll through IsAnalyzing. Failures are logged and
		/// never rethrown, so the caller cannot tell a failed run from a successful one.
		/// </summary>
		public void Analyze(SolutionAnalyzer analyzer)
		{
			this._review = true;
			
			// The previous logging mode is saved so that it can be restored afterwards, instead of
			// being forced to true.
			bool lastIsLogToUI = UnhandledExceptionManager.IsLogToUI;
			try
			{
				UnhandledExceptionManager.IsLogToUI = false;
				this.RunAnalysis(analyzer);
			}
			catch (Exception ex)
			{
				// The exception is logged while IsLogToUI is still false, so it reaches the log
				// but not a dialog.
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
			finally
			{
				// The finally block restores the logging mode, blanks the status bar and clears
				// the busy flag even when RunAnalysis throws.
				UnhandledExceptionManager.IsLogToUI = lastIsLogToUI;

				// set status message
				IStatusBarService statusBarService = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
				if (statusBarService != null)
				{
					statusBarService.Message = string.Empty;
				}

				this._review = false;
			}
		}

		/// <summary>
		/// Parsing runs on the calling thread. Marker creation is posted to the UI thread
		/// afterwards, so the markers can appear after this method returns.
		/// </summary>
		public void RunAnalysis(SolutionAnalyzer analyzer)
		{
			if (this._projectFiles == null || this._projectFiles.Count == 0)
				return;

			// The marker store stays in the Closed state for the whole run. The finally block at
			// the end switches it back to Idle; an early return at the check just above skips both
			// changes.
			MarkerStore.Instance.OnTypeChanged(StatusKind.Closed);
			
			try
			{
				// set status message
				IStatusBarService statusBarService = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
				
				// parse project
				ICompilationUnitService parserService = (ICompilationUnitService)ServiceManager.Services.GetService(typeof(ICompilationUnitService));

				if (this._projectFiles != null)
				{
					for (int i = 0, count = this._projectFiles.Count; i < count; i++)
					{
						IProjectFile projectFile = this._projectFiles[i];
						if (projectFile.Project != null)
						{
							// A project that has not been parsed yet is loaded together with its
							// references before its file is parsed.
							if (!projectFile.Project.WasParsed)
								ProjectLoader2.GetInstance().AddProjectAndReferences(projectFile.Project);
						}

						statusBarService.Message = string.Format("InstantReview: Parsing \"{0}\" file", projectFile.FullName);
						
						// update the parsing information
						if (parserService != null)
						{
							// Monitor.Enter with a ref flag sets the flag only when the lock is
							// taken, so the finally block releases only a lock that this thread
							// holds. The parse result is not kept; the call refreshes the parse
							// information held by the service.
							bool locked = false;
							try
							{
								Monitor.Enter(parserService, ref locked);
								IParseInformation parseInformation = parserService.ParseFile(projectFile);
							}
							finally
							{
								if (locked)
								{
									Monitor.Exit(parserService);
								}
							}
						}
					}
				}

				// get language
				Languages profileLanguages = Languages.None;
				// The languages stay at None when no profile service is registered.
				IProfileService profileService = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
				if (profileService != null)
				{
					profileLanguages = profileService.GetProfileLanguages(profileService.CurrentIRProfile);
				}

				// The check comes after parsing, so the parse information is refreshed even when
				// the analysis itself is skipped.
				if (!CanAnalyze())
					return;

				// create rules collection
				object[] elements = null;
				RulesCollection rules = new RulesCollection();

				if (this._selectedRegions != null && this._selectedRegions.Count > 0)
				{
					IDictionary<IRegion, object[]> regionElements = new Dictionary<IRegion, object[]>();
					
					// get selected code element
					IRegion cumulateRegion;
					// All selections are merged into a single region, so regionElements holds at
					// most one entry.
					this.GetCumulateRegion(this._selectedRegions, out cumulateRegion);
					if (cumulateRegion != null)
					{
						// get selected code element
						elements = parserService.GetCodeElementsFromRegion(
							this.CurrentFile, 
							cumulateRegion.StartLine, 
							cumulateRegion.StartColumn,
							cumulateRegion.EndLine, 
							cumulateRegion.EndColumn);
						// With a single selection, the merged region is the caller's own region
						// object, so AdjustElements changes that selection in place. With several
						// selections it changes a clone.
						this.AdjustElements(this._fileName, elements, cumulateRegion);

						// avoid to duplicate the review
						if (!regionElements.ContainsKey(cumulateRegion))
						{
							// add new element
							regionElements.Add(cumulateRegion, elements);
						}
					}

					// analyize every selected region
					List<object> regions = new List<object>();

					// Every element of a region is collected into one flat list, and the analyzer
					// results for each region are appended to one rule collection.
					foreach (KeyValuePair<IRegion, object[]> selectedRegion in regionElements)
					{
						// get values
                        IRegion region = selectedRegion.Key;
						
						object[] selectedElements = selectedRegion.Value;
						if (selectedElements != null)
						{
							foreach (object element in selectedElements)
							{
								regions.Add(element);
							}
						}

						if (region != null)
						{
							string message = string.Format("InstantReview: Starting analysis for \"{0}\" file, ({1},{2})-({3},{4})", 
								this.CurrentFile.FullName, 
								region.StartLine, 
								region.StartColumn,
								region.EndLine,
								region.EndColumn);
                            
							// set status message
							statusBarService.Message = message;
							
							// write to output
							UnhandledExceptionManager.LogHandler(message);
							
							// analyize the element
							rules.AddRange(analyzer.Analyze(this.CurrentFile, region, selectedElements, profileLanguages));
						}
					}

					// elements now holds the flattened list. AnalyzeComplete uses it to highlight
					// the selected code range.
					elements = new object[regions.Count];
					regions.CopyTo(elements, 0);
				}
				else
				{
					// set status message
					statusBarService.Message = string.Format("InstantReview: Starting analysis for \"{0}\" file", this.CurrentFile.FullName);
					
					// analyize the element
					rules = analyzer.Analyze(this.CurrentFile, profileLanguages);
				}

				// create selected region list
				RegionCollection selectedRegions = null;
				// The selections are copied under a lock so that the UI callback works on a
				// snapshot, not on the live collection.
				if (this._selectedRegions != null && this._selectedRegions.Count > 0)
				{
					lock (this._selectedRegions)
					{
						if (this._selectedRegions != null)
						{
							if (this._selectedRegions.Count > 0)
							{
								selectedRegions = new RegionCollection(this._selectedRegions.Count);
								selectedRegions.AddRange(this._selectedRegions);
							}
						}
					}
				}

				UserInterfaceInvokerService uis = (UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService));
				// The callback captures rules, elements and the snapshot. It runs later on the UI
				// thread, where exceptions are logged instead of propagated.
				uis.InvokeOnUserInterfaceAsynch(delegate
				                                    {
				                                    	try
				                                    	{
				                                    		if (selectedRegions != null)
				                                    		{
				                                    			if (selectedRegions.Count > 0)
				                                    			{
				                                    				// AnalyzeComplete runs once for each selection with
				                                    				// the same rules and elements. The selection only
				                                    				// decides that the range is highlighted instead of
				                                    				// the markers being cleared.
				                                    				for (int i = selectedRegions.Count, j = 0; j < i; j++)
				                                    				{
				                                    					IRegion region = selectedRegions[j];
				                                    					
				                                    					// add markers
				                                    					this.AnalyzeComplete(rules, elements, region);
				                                    					
				                                    					// Pending window messages are processed between
				                                    					// selections so that the editor stays responsive.
				                                    					Application.DoEvents();
				                                    				}
				                                    			}
				                                    			else
				                                    			{
				                                    				// add markers
				                                    				this.AnalyzeComplete(rules, elements, null);
				                                    			}
				                                    		}
				                                    		else
				                                    		{
				                                    			// add markers
				                                    			this.AnalyzeComplete(rules, elements, null);
				                                    		}
				                                    	}
				                                    	catch (Exception ex)
				                                    	{
				                                    		UnhandledExceptionManager.LogExceptionHandler(ex);
				                                    	}
				                                    });
			}
			finally
			{
				// The finally block runs even when CanAnalyze stopped the run, so the state is
				// reset and the background project parse is still queued.
				MarkerStore.Instance.OnTypeChanged(StatusKind.Idle);

				if (_waitCallback == null)
					_waitCallback = new VoidCallback(PostProcesPending);

				VoidCallback waitProcess = _waitCallback;
				// BeginInvoke runs PostProcesPending on a thread-pool thread. The result is not
				// awaited.
				IAsyncResult result = waitProcess.BeginInvoke(null, null);
			}
		}

		/// <summary>
		/// Turns the rules into editor markers. When several rules report the same span, only the
		/// most severe one gets a marker.
		/// </summary>
		private void AnalyzeComplete(RulesCollection rules, object[] elements, IRegion selectedRegion)
		{
			if (rules == null)
				return;

			// The comparer matches keys by start and end line and column, so rules with equal
			// coordinates share one entry even when they are different region objects.
			IDictionary<IRegionInfo, TalreLio.CodeObjectModel.Reflection.Tuple<string, IRule>> oldRegions = new Dictionary<IRegionInfo, TalreLio.CodeObjectModel.Reflection.Tuple<string, IRule>>(new RegionInfoComparer());

			// get text buffer
			AmbienceAddInService ambience = (AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService));
			EnvDTE.TextDocument textDoc = null;
			if (ambience != null)
			{
				textDoc = ambience.GetTextDocument(this._fileName);
			}

			// declare edit point
			EditPoint selectedStartPoint = null;
			EditPoint selectedEndPoint = null;

			// get the selected text
			if (selectedRegion == null)
			{
				// Without a selection, all existing markers of the document are removed. With a
				// selection, the range covered by the elements is highlighted instead, and the
				// markers are not cleared.
				ClearDocumentMarker(this._fileName);
			}
			else
			{
				SelectDocumentRegion(this._fileName, elements);
			}
            
			// process
			for (int i = rules.Count, j = 0; j < i; j++)
			{
				IRule rule = rules[j];
				if (rule != null)
				{
					IProjectFileInfo projectFileInfo;
					IRegionInfo regionInfo;
					// A rule whose location does not resolve to a region is skipped and gets no
					// marker.
					rule.ResolveElementLocation(out projectFileInfo, out regionInfo);

					if (regionInfo != null)
					{
						// update region for this element
						IStatementInfo statement = rule.Element as IStatementInfo;
						// For a member element, the displayed element is used when it is a
						// statement.
						if (statement == null)
						{
							if (rule.Element is IMemberInfo)
							{
								// get the body
								statement = rule.GetDisplayedElement() as IStatementInfo;
							}
						}

						if (statement != null)
						{
							// For block-like statements, the marker is cut down to the run of
							// whitespace at the start of the region. OffsetRegion changes the
							// region in place and returns it.
							switch (statement.StatementType)
							{
								case StatementType.Using:
								case StatementType.Block:
								case StatementType.For:
								case StatementType.While:
								case StatementType.If:
								case StatementType.Switch:
								{
									// select statement
									regionInfo = this.OffsetRegion(this._projectFiles[0], regionInfo);
									break;
								}
							}
						}
						
						// test comments for invalid words
						ICommentInfo commentInfo = rule.Element as ICommentInfo;
						if (commentInfo != null)
						{
							if (commentInfo.Text != null && commentInfo.Text.Length > 0)
							{
								// A comment with a flagged word gets a marker on that word only,
								// not on the whole comment.
								if (commentInfo.InvalidWord != null && commentInfo.InvalidWord.Length > 0)
								{
									// get line information and region
									regionInfo = this.OffsetRegion(commentInfo.Text, regionInfo, commentInfo.InvalidWord);
								}
							}
						}

						IXmlCommentInfo xmlCommentInfo = rule.Element as IXmlCommentInfo;
						if (xmlCommentInfo != null)
						{
							if (xmlCommentInfo.Text != null && xmlCommentInfo.Text.Length > 0)
							{
								if (xmlCommentInfo.InvalidWord != null && xmlCommentInfo.InvalidWord.Length > 0)
								{
									// get line information and region
									regionInfo = this.OffsetRegion(xmlCommentInfo.Text, regionInfo, xmlCommentInfo.InvalidWord);
								}
							}
						}

						// test expression
						IExpressionInfo expressionInfo = rule.Element as IExpressionInfo;
						
						if (expressionInfo != null)
						{
							switch (expressionInfo.ExpressionType)
							{
								case ExpressionType.Method:
								case ExpressionType.Property:
								{
									// select expression
									regionInfo = this.OffsetRegion(this._projectFiles[0], regionInfo);
									break;
								}

								// A parameter expression takes the region of its first inner
								// expression. With no inner expressions, the region is left
								// unchanged.
								case ExpressionType.Parameter:
								{
									IExpressionInfo[] innerExpressions = expressionInfo.GetInnerExpressions();
									if (innerExpressions != null)
									{
										if (innerExpressions.Length > 0)
										{
											regionInfo = innerExpressions[0].Region;
										}
									}
									break;
								}
							}
						}

						// The higher severity replaces the stored rule, and on a tie the first
						// rule stays. When the resolved file name is null, this instance's file
						// name is used.
						if (oldRegions.ContainsKey(regionInfo))
						{
							IRule old = oldRegions[regionInfo].Second;
							if (rule.Severity > old.Severity)
							{
								oldRegions[regionInfo] = new TalreLio.CodeObjectModel.Reflection.Tuple<string, IRule>(projectFileInfo.FullName != null ? projectFileInfo.FullName : this._fileName, rule);
							}
						}
						else
						{
							oldRegions.Add(regionInfo, new TalreLio.CodeObjectModel.Reflection.Tuple<string, IRule>(projectFileInfo.FullName != null ? projectFileInfo.FullName : this._fileName, rule));
						}
					}
				}
			}

			foreach (KeyValuePair<IRegionInfo, TalreLio.CodeObjectModel.Reflection.Tuple<string, IRule>> oldRegion in oldRegions)
			{
				IRule rule = oldRegion.Value.Second;
				IRegionInfo oldRegionInfo = oldRegion.Key;
				
				// The marker type is 2 plus the numeric severity; for example, severity 1 gives
				// type 3. AddTextMarkers then shifts every coordinate down by one.
				this.AddTextMarkers(oldRegion.Value.First, oldRegionInfo.StartLine, oldRegionInfo.StartColumn, oldRegionInfo.EndLine, oldRegionInfo.EndColumn, 2 + (int)rule.Severity, rule);
			}

			// The adornment manager is notified once, after all markers are added, not once per
			// marker.
			MarkerAdornmentManager.Instance.OnStateChanged();

			MarkerStore.Instance.ActivateDocumentWindow(this._fileName);

			if (selectedEndPoint != null && selectedStartPoint != null)
			{
				MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref selectedStartPoint);
				MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref selectedEndPoint);
			}
		}

		/// <summary>
		/// Reads the current file content and turns every CRLF into LF. When a document is given,
		/// both edit points are placed at its start.
		/// </summary>
		private string GetSelectedText(EnvDTE.TextDocument textDocument, ref EditPoint start, ref EditPoint end)
		{
			// get the buffer content
			string fileContent;
			FileUtilityService.GetProjectItemContent(this.CurrentFile, out fileContent);

			fileContent = fileContent.Replace("\r\n", "\n");
			
			if (textDocument != null)
			{
				start = textDocument.StartPoint.CreateEditPoint();
                end = textDocument.StartPoint.CreateEditPoint();
			}
			
			return fileContent;
		}

		private void AdjustElements(string fileName, object[] elements, IRegion selectedRegion)
		{
			if (elements == null || elements.Length == 0)
				return;
            
			// first element should be class declarations?
			object element = elements[0];
			IMember memberInfo = element as IMember;
			if (memberInfo != null)
			{
				if (memberInfo.Region != null)
				{
					selectedRegion.StartLine = memberInfo.Region.StartLine - 1;
				}
			}

			IClassBase classInfo = element as IClassBase;
			if (classInfo != null)
			{
				if (classInfo.TypeDeclarations != null)
				{
					if (classInfo.TypeDeclarations.Count > 0)
					{
						if (classInfo.TypeDeclarations.Contains(fileName))
						{
							selectedRegion.StartLine = classInfo.TypeDeclarations[fileName].Region.StartLine - 1;
						}
					}
				}
			}

			// last element should be class declarations?
			object last = elements[elements.Length - 1];
			memberInfo = last as IMember;
			if (memberInfo != null)
			{
				if (memberInfo.Region != null)
				{
					selectedRegion.EndLine = memberInfo.Region.EndLine - 1;
					selectedRegion.EndColumn = memberInfo.Region.EndColumn;
				}
			}

			// adjust end column
			classInfo = last as IClassBase;
			if (classInfo != null)
			{
				if (classInfo.TypeDeclarations != null)
				{
					if (classInfo.TypeDeclarations.Count > 0)
					{
						if (classInfo.TypeDeclarations.Contains(fileName))
						{
							// only this file region
							selectedRegion.EndLine = classInfo.TypeDeclarations[fileName].Region.EndLine - 1;
							selectedRegion.EndColumn = classInfo.TypeDeclarations[fileName].Region.EndColumn;

							// When the last element is a type with members, the end moves to
							// column 0 of the line before its first member, so only the type
							// header is covered.
							IClassInterface classInterface = classInfo as IClassInterface;
							if (classInterface != null)
							{
								MemberCollection innerMembers = classInterface.InnerMembers;
								if (innerMembers != null)
								{
									if (innerMembers.Count > 0)
									{
										// first line of first member
										selectedRegion.EndLine = innerMembers[0].Region.StartLine - 1;
										selectedRegion.EndColumn = 0;
									}
								}
							}
						}
					}
				}
			}
		}


		private static void SelectDocumentRegion(string fileName, object[] elements)
		{
			if (elements == null || elements.Length == 0)
				return;
            
			int startLine = -1;
			int startColumn = 0;
			int endLine = -1;
			int endColumn = -1;
            
			// first element should be class declarations?
			object element = elements[0];
			IMember memberInfo = element as IMember;
			if (memberInfo != null)
			{
				if (memberInfo.Region != null)
				{
					startLine = memberInfo.Region.StartLine - 1;
				}
			}

			IClassBase classInfo = element as IClassBase;
			if (classInfo != null)
			{
				if (classInfo.TypeDeclarations != null)
				{
					if (classInfo.TypeDeclarations.Count > 0)
					{
						if (classInfo.TypeDeclarations.Contains(fileName))
						{
							startLine = classInfo.TypeDeclarations[fileName].Region.StartLine - 1;
						}
					}
				}
			}

			// last element should be class declarations?
			object last = elements[elements.Length - 1];
			memberInfo = last as IMember;
			if (memberInfo != null)
			{
				if (memberInfo.Region != null)
				{
					endLine = memberInfo.Region.EndLine - 1;
					endColumn = memberInfo.Region.EndColumn;
				}
			}

			// adjust end column
			classInfo = last as IClassBase;
			if (classInfo != null)
			{
				if (classInfo.TypeDeclarations != null)
				{
					if (classInfo.TypeDeclarations.Count > 0)
					{
						if (classInfo.TypeDeclarations.Contains(fileName))
						{
							// only this file region
							endLine = classInfo.TypeDeclarations[fileName].Region.EndLine - 1;
							endColumn = classInfo.TypeDeclarations[fileName].Region.EndColumn;

							IClassInterface classInterface = classInfo as IClassInterface;
							if (classInterface != null)
							{
								MemberCollection innerMembers = classInterface.InnerMembers;
								if (innerMembers != null)
								{
									if (innerMembers.Count > 0)
									{
										// first line of first member
										endLine = innerMembers[0].Region.StartLine - 1;
										endColumn = 0;
									}
								}
							}
						}
					}
				}
			}
			
			// Nothing is highlighted unless both lines were found and the end does not come before
			// the start. The file must also be open in a view.
			if (startLine >= 0 && endLine >= 0 && endLine >= startLine)
			{
				// get text view
				IVsTextView textView = GetViewFromFileName(fileName);
				if (textView != null)
				{
					DocumentMarkerService textViewService = (DocumentMarkerService)ServiceManager.Services.GetService(typeof(DocumentMarkerService));
					if (textViewService != null)
					{
						textViewService.RefreshRegion(fileName, textView, startLine, startColumn, endLine, endColumn);

						IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
						// The region recorded for the adornment manager carries -1 for both
						// offsets.
						IRegion r = parserService.CreateRegion(startLine, startColumn, -1, endLine, endColumn, -1);
						MarkerAdornmentManager.Instance.SetLastSelectedDocument(fileName, r);
					}
				}
			}
		}

		/// <summary>
		/// Does nothing when the file has no open text view or when the marker service is missing.
		/// Otherwise it clears the view markers, the adornment selection and the stored markers, in
		/// that order.
		/// </summary>
		private static void ClearDocumentMarker(string fileName)
		{
			// get text view
			IVsTextView textView = GetViewFromFileName(fileName);
			if (textView != null)
			{
				DocumentMarkerService textViewService = (DocumentMarkerService)ServiceManager.Services.GetService(typeof(DocumentMarkerService));
				if (textViewService != null)
				{
					textViewService.ClearDocumentMarkers(textView, false);
					MarkerAdornmentManager.Instance.SetLastSelectedDocument(fileName);
					MarkerStore.Instance.ClearMarkers(fileName);
				}
			}
		}
        
		/// <summary>
		/// Skips the marker when reviewing is not possible, when instant review is off or while
		/// debugging.
		/// </summary>
		private void AddTextMarkers(string fileName, int startLine, int startColumn, int endLine, int endColumn, int type, IRule rule)
		{
			if (!RunningDocumentWatcher.CanReview())
				return;

			if (!RunningDocumentWatcher.IsInstantReviewEnabled())
				return;

			if (DebuggerModeListener.Instance.IsInDebugMode())
				return;

			if (this._textView == null)
			{
				// get text view
				this._textView = GetViewFromFileName(fileName);
			}

			if (this._textView != null)
			{
				// create a span
				TextSpan span = new TextSpan();
				span.iStartLine = startLine - 1;
				span.iStartIndex =  startColumn - 1;
				span.iEndLine = endLine - 1;
				span.iEndIndex = endColumn - 1;
                
				// edit a document
				DocumentMarkerService textViewService = (DocumentMarkerService)ServiceManager.Services.GetService(typeof(DocumentMarkerService));
				if (textViewService != null)
				{
					// add a marker
					IVsTextLineMarker marker = textViewService.CreateTextMarker(fileName, this._textView, span, type, rule);
					if (marker != null)
					{
                        if (!rule.IsStyleCopRule)
						{
							// Adornment violations are recorded only for rules that fail the check
							// above. The marker store receives every created marker.
							MarkerAdornmentManager.Instance.AddMarkerViolation(rule, fileName, startLine, startColumn, endLine, endColumn, marker);
						}

						MarkerStore.Instance.SetLastSelectedDocument(fileName, marker, rule);
					}
					else
					{
						UnhandledExceptionManager.LogHandler("AddTextMarkers: marker == null");
					}
				}
			}
			else
			{
				UnhandledExceptionManager.LogHandler("AddTextMarkers: _textView == null");
			}
		}
        
		/// <summary>
		/// Returns false while either analysis command, each looked up by a fixed numeric id,
		/// reports that it is analyzing, or while the solution analyzer is dirty. Otherwise the
		/// result is the InstantReview property, and it is false when no property service is
		/// registered.
		/// </summary>
		private static bool CanAnalyze()
		{
			CommandHostService commandHost = (CommandHostService)ServiceManager.Services.GetService(typeof(CommandHostService));
			uint commandId = 8707u;
			AnalyzeSolutionCommand analyzeSolutionCommand = commandHost.GetCommand(commandId) as AnalyzeSolutionCommand;
			if (analyzeSolutionCommand.IsAnalyzing)
				return false;

			commandId = 8738u;
			AnalyzeCommand analyzeCommand = commandHost.GetCommand(commandId) as AnalyzeCommand;
			if (analyzeCommand != null)
			{
				if (analyzeCommand.IsAnalyzing)
					return false;
			}

			SolutionAnalyzer analyzer = (SolutionAnalyzer)ServiceManager.Services.GetService(typeof(SolutionAnalyzer));
			if (analyzer != null)
			{
				if (analyzer.GetIsDirty())
					return false;
			}

			IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
			if (propertyService != null)
			{
				return propertyService.GetProperty("InstantReview", true);
			}

			return false;
		}
        
		/// <summary>
		/// RDT_NoLock finds the document in the running document table without holding a lock on
		/// it. The method returns null when the item is not found or has no window frame.
		/// </summary>
		private static IVsTextView GetViewFromFileName(string fileName)
		{
			IPackageService packageService = (IPackageService) ServiceManager.Services.GetService(typeof (IPackageService));
			IVsRunningDocumentTable documentTable = (IVsRunningDocumentTable) packageService.GetService(typeof (SVsRunningDocumentTable));

			// get view
			IVsHierarchy hier;
			uint itemID;
			IntPtr docData;
			uint cookie;

			int hr = documentTable.FindAndLockDocument((uint) _VSRDTFLAGS.RDT_NoLock, fileName, out hier, out itemID, out docData, out cookie);
			if (itemID > 0)
			{
				IVsWindowFrame windowFrame = DocumentWindowResolver.GetFrame(cookie);
				if (windowFrame != null)
				{
					return DocumentWindowResolver.GetTextView(windowFrame);
				}
			}

			return null;
		}
        
		/// <summary>
		/// The solution analyzer must be registered even though only the project service is used.
		/// If either is missing, or the file name is null, the result is null.
		/// </summary>
		private ProjectFileCollection GetProjectFile()
		{
			ProjectFileCollection projectFiles = null;
			
			SolutionAnalyzer analyzer = (SolutionAnalyzer)ServiceManager.Services.GetService(typeof(SolutionAnalyzer));
			if (analyzer != null)
			{
				if (this._fileName != null)
				{
					IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
					if (projectService != null)
					{
						projectFiles = projectService.GetProjectFilesByFileName(this._fileName);
					}
				}
			}

			return projectFiles;
		}
        
		/// <summary>
		/// Counts the whitespace at the start of the region's text. If there is any, the region
		/// shrinks to that run on its start line; for example, three leading spaces at column 5
		/// give an end column of 8. Without leading whitespace, the region is returned unchanged.
		/// </summary>
		private IRegionInfo OffsetRegion(IProjectFile projectFile, IRegionInfo selectedRegion)
		{
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			IRegion region = parserService.CreateRegion(selectedRegion.StartLine, selectedRegion.StartColumn, selectedRegion.StartOffset, selectedRegion.EndLine, selectedRegion.EndColumn, selectedRegion.EndOffset);
			string content = FileUtilityService.GetProjectFileRegionContent(projectFile, region);
			
			if (content != null)
			{
				if (content.Length > 0)
				{
					int count = 0;
					while (count < content.Length && Char.IsWhiteSpace(content[count]))
						count++;

					if (count > 0)
					{
						selectedRegion.EndLine = selectedRegion.StartLine;
						selectedRegion.EndColumn = selectedRegion.StartColumn + count;
					}
				}
			}
			
			return selectedRegion;
		}

		private IRegionInfo OffsetRegion(string text, IRegionInfo selectedRegion, string word)
		{
			try
			{
				// search word in spelling
				int index = text.IndexOf(word, StringComparison.CurrentCulture);
				if (index >= 0)
				{
					#region Get Region for the selected text
					int startLine = selectedRegion.StartLine;
					int startColumn = selectedRegion.StartColumn;
					int startOffset = selectedRegion.StartOffset;

					// The first walk moves from the region start to the word, and the second walk
					// continues from there across the word's length.
					this.AdjustRegion(
						text, 
						selectedRegion.StartOffset, 
						selectedRegion.StartOffset + index,
						ref startOffset,
						ref startLine,
						ref startColumn);
					
					// set region
					selectedRegion.StartLine = startLine;
					selectedRegion.StartColumn = startColumn;
					selectedRegion.StartOffset = startOffset;

					this.AdjustRegion(
						text, 
						startOffset, 
						startOffset + word.Length,
						ref startOffset,
						ref startLine,
						ref startColumn);

					selectedRegion.EndLine = startLine;
					selectedRegion.EndColumn = startColumn;
					selectedRegion.EndOffset = startOffset;
					#endregion
				}
			}
			catch (Exception ex)
			{
				// The exception is logged, and the region is returned as it stands at that point.
				UnhandledExceptionManager.LogExceptionHandler("OffsetRegion: ", ex);
			}

			return selectedRegion;
		}

		private void AdjustRegion(string text, int startOffset, int endOffset, ref int textOffset, ref int lineOffset, ref int columnOffset)
		{
			while (textOffset < endOffset)
			{
				char ch = text[textOffset++ - startOffset];
				columnOffset++;

				// A line break moves to the next line with column 1; a "\r\n" pair is consumed as
				// one break and the walk goes on, and any other break leaves the following character
				// unread.
				if (ch == '\r' || ch == '\n')
				{
					lineOffset++;
					columnOffset = 1;

					if (textOffset > endOffset)
						break;
					
					char ch2 = text[textOffset++ - startOffset];
					if (ch == '\r' && ch2 == '\n')
					{
						continue;
					}

					// The character after a lone '\r' or '\n' belongs to the next step, so it is
					// un-read.
					textOffset--;
				}
				else
				{
					continue;
				}
			}
		}

		/// <summary>
		/// A single selection is returned as the same object. Otherwise the selections that
		/// EditorUtil.CompareRegions ranks first and last are found; the first is cloned and given
		/// the end line, end column and end offset of the last. RunAnalysis calls this only with a
		/// non-empty collection.
		/// </summary>
		private void GetCumulateRegion(RegionCollection selectedRegions, out IRegion cumulateRegion)
		{
			cumulateRegion = null;
			if (selectedRegions != null)
			{
				if (selectedRegions.Count == 1)
				{
					cumulateRegion = selectedRegions[0];
				}
				else
				{
					IRegion startRegion = selectedRegions[0];
					IRegion endRegion = selectedRegions[selectedRegions.Count - 1];
					int count = selectedRegions.Count;

					for (int i = 0; i < count; i++)
					{
						IRegion region = selectedRegions[i];
						
						// get start region
						if (EditorUtil.CompareRegions(startRegion, region) > 0)
						{
							startRegion = region;
						}
						
						// get end region
						if (EditorUtil.CompareRegions(endRegion, region) < 0)
						{
							endRegion = region;
						}
					}

					cumulateRegion = startRegion.Clone();
					cumulateRegion.EndLine = endRegion.EndLine;
					cumulateRegion.EndColumn = endRegion.EndColumn;
					cumulateRegion.EndOffset = endRegion.EndOffset;
					return;
				}
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread after each analysis and reparses every project through the
		/// loader singleton.
		/// </summary>
		private static void PostProcesPending()
		{
			ProjectLoader2.GetInstance().ParseAllProjects();
		}
        
		#region Nested types declarations

		/// <summary>
		/// Two regions are equal when their start and end lines and columns match; offsets are
		/// ignored. The hash uses the same four numbers, so a region (3,5)-(3,9) hashes the text
		/// "3;5;3;9", and equal regions always hash alike.
		/// </summary>
		private sealed class RegionInfoComparer : IEqualityComparer<IRegionInfo>
		{
			public RegionInfoComparer()
			{
			}

			bool IEqualityComparer<IRegionInfo>.Equals(IRegionInfo x, IRegionInfo y)
			{
				if (x.StartLine == y.StartLine)
				{
					if (x.StartColumn == y.StartColumn)
					{
						if (x.EndLine == y.EndLine)
						{
							if (x.EndColumn == y.EndColumn)
							{
								return true;
							}
						}
					}
				}

				return false;
			}

			int IEqualityComparer<IRegionInfo>.GetHashCode(IRegionInfo region)
			{
				return string.Concat(new object[] { region.StartLine, ";", region.StartColumn, ";", region.EndLine, ";", region.EndColumn }).GetHashCode();
			}
		}

		#endregion
	}
}

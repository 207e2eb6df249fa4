/*
 * Watches an editor text buffer for line edits, gathers them while the user is still typing, and
 * then hands the changed areas to the instant review worker pool. AdviseTextView connects this
 * handler to the buffer's event connection point and creates a one-shot timer. Each
 * OnChangeLineText call queues the raw change array and restarts that timer. When the timer fires
 * on a pool thread, ChangedCodeTimer_Elapsed drains the queue through AddChangedRegions and
 * MergeRegion into changedRegions, collects span markers, and enqueues the regions for processing.
 * UnadviseTextView disconnects the handler, raises RegionsFlushed and drops the timer.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.TextManager.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

namespace Analysis
{
	internal sealed class TextLinesEventHandler : IVsTextLinesEvents
	{
		/// <summary>
		/// Zero marks that no advise is active; UnadviseTextView only disconnects when the cookie
		/// differs from it.
		/// </summary>
		private const uint invalidCookie = 0;

		/// <summary>
		/// Holds the first project file matching the file name, or null when the project service or
		/// a match is missing.
		/// </summary>
		private IProjectFile projectFile;
		private string fileName;
		private IVsTextView lastTextView;
		private uint docTableCookie;

		private InstantReviewMarkerService fileRegionService;
		private IPropertyService propertyService;
		private IParserService parserService;

		/// <summary>
		/// One-shot debounce timer that is restarted on every edit, so the review runs only after a
		/// quiet interval.
		/// </summary>
		private Timer changedCodeTimer;
		/// <summary>
		/// Regions are 1-based in lines and columns; they are converted back to zero-based only
		/// when markers are collected.
		/// </summary>
		private RegionCollection changedRegions;
		/// <summary>
		/// Shared between the editor's event thread and the timer thread, so every access is made
		/// under a lock on this list.
		/// </summary>
		private LinkedList<TextLineChange[]> changedLineTextEvents;

		public TextLinesEventHandler(string fileName)
		{
			changedRegions = new RegionCollection(50);
			changedLineTextEvents = new LinkedList<TextLineChange[]>();

			this.fileName = fileName;
			IProjectService projectService =
				(IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
			if (projectService != null)
			{
				ProjectFileCollection projectFiles =
					projectService.GetProjectFilesByFileName(this.fileName);
				if (projectFiles != null)
				{
					if (projectFiles.Count > 0)
					{
						this.projectFile = projectFiles[0];
					}
				}
			}
		}

		/// <summary>
		/// Raised from UnadviseTextView after a successful unadvise, passing the view that was last
		/// advised.
		/// </summary>
		public event TextViewHandler RegionsFlushed;

		public string FileName
		{
			get { return fileName; }
		}

		/// <summary>
		/// Looked up lazily; a null lookup result is not cached, so the next access tries again.
		/// </summary>
		public IPropertyService PropertyService
		{
			get
			{
				if (propertyService == null)
				{
					propertyService =
						(IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
				}
				return propertyService;
			}
		}
		public IParserService ParserService
		{
			get
			{
				if (parserService == null)
				{
					parserService =
						(IParserService)ServiceManager.Services.GetService(typeof(IParserService));
				}
				return parserService;
			}
		}
		public InstantReviewMarkerService FileRegionService
		{
			get
			{
				if (fileRegionService == null)
				{
					fileRegionService =
						(InstantReviewMarkerService)ServiceManager.Services.GetService(
							typeof(InstantReviewMarkerService));
				}
				return fileRegionService;
			}
		}

		/// <summary>
		/// Becomes true once a view with a buffer is advised, even if no connection point was
		/// found, and false after UnadviseTextView clears it.
		/// </summary>
		public bool IsTextViewOpen
		{
			get { return lastTextView != null; }
		}

		public void AdviseTextView(IVsTextView textView)
		{
			if (textView != null)
			{
				IVsTextLines textLines;
				int result = textView.GetBuffer(out textLines);
				if (textLines != null)
				{
					lastTextView = textView;
					try
					{
						// Reset first, so when no connection point is found the cookie stays
						// invalid and UnadviseTextView skips the disconnect.
						docTableCookie = invalidCookie;

						IConnectionPointContainer connectionPointContainer = (IConnectionPointContainer)textLines;
						Guid textLinesEventsGuid = typeof(IVsTextLinesEvents).GUID;
						IConnectionPoint connectionPoint;
						connectionPointContainer.FindConnectionPoint(ref textLinesEventsGuid, out connectionPoint);

						if (connectionPoint != null)
						{
							connectionPoint.Advise(this, out docTableCookie);
							
							changedCodeTimer = new Timer();
							// With AutoReset off, each Start fires Elapsed at most once, which is
							// what lets ResetChangedCodeTimer act as a debounce.
							changedCodeTimer.AutoReset = false;
							changedCodeTimer.Interval = RunningDocumentMonitor.GetInstance().codeChangeInterval;
							changedCodeTimer.Elapsed += ChangedCodeTimer_Elapsed;
						}
					}
					catch (Exception ex)
					{
						UnhandledExceptionManager.GenericExceptionHandler(ex);
					}
				}
			}
		}

		/// <summary>
		/// The buffer passed here must be the one that was advised, because the cookie only
		/// identifies the advise on that buffer's connection point; with a null buffer or an
		/// invalid cookie nothing is cleared.
		/// </summary>
		public void UnadviseTextView(IVsTextLines obsoleteParameter)
		{
			try
			{
				if (lastTextView != null)
				{
					if (docTableCookie != invalidCookie && obsoleteParameter != null)
					{
						IConnectionPointContainer connectionPointContainer =
							(IConnectionPointContainer)obsoleteParameter;
						Guid textLinesEventsGuid = typeof(IVsTextLinesEvents).GUID;
						IConnectionPoint connectionPoint;
						connectionPointContainer.FindConnectionPoint(ref textLinesEventsGuid, out connectionPoint);

						if (connectionPoint != null)
						{
							connectionPoint.Unadvise(docTableCookie);

							if (RegionsFlushed != null)
							{
								RegionsFlushed(this, lastTextView);
							}
						}

						if (changedCodeTimer != null)
						{
							// Locks the same timer object that ChangedCodeTimer_Elapsed locks
							// around Stop.
							lock (changedCodeTimer)
							{
								if (changedCodeTimer != null)
								{
									changedCodeTimer.Elapsed -= ChangedCodeTimer_Elapsed;
								}
							}

							// Once this is null, a pending Elapsed call skips all its work because
							// it checks the field first.
							changedCodeTimer = null;
						}
					
						docTableCookie = invalidCookie;
						lastTextView = null;
					}
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.GenericExceptionHandler(ex);
			}
		}

		public void OnChangeLineAttributes(int iFirstLine, int iLastLine)
		{
		}

		/// <summary>
		/// When the InstantReview property reads false, the change is dropped and the timer is not
		/// restarted; fLast is not used.
		/// </summary>
		public void OnChangeLineText(TextLineChange[] pTextLineChange, int fLast)
		{
			if (pTextLineChange != null)
			{
				IPropertyService propService =
					(IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
				if (propService != null)
				{
					if (!propService.GetProperty("InstantReview", true))
					{
						return;
					}
				}

				lock (changedLineTextEvents)
				{
					changedLineTextEvents.AddLast(pTextLineChange);
				}

				// Every edit pushes the timer's firing back by a full interval.
				ResetChangedCodeTimer();
			}
		}

		private void AddChangedRegions()
		{
			if (changedLineTextEvents != null)
			{
				TextLineChange[][] textFileChanges = null;
				TextLineChange textFileChange;

				lock (changedLineTextEvents)
				{
					// The list is copied and cleared inside the lock so that edits arriving during
					// region building go to a fresh queue.
					textFileChanges = new TextLineChange[changedLineTextEvents.Count][];

					changedLineTextEvents.CopyTo(textFileChanges, 0);
					changedLineTextEvents.Clear();
				}

				foreach (TextLineChange[] textChange in textFileChanges)
				{
					// Only the first change of each array is turned into a region.
					textFileChange = textChange[0];
					try
					{
						if (IsNotCompleteTextLineChange(textFileChange))
						{
							if (ParserService != null)
							{
								MergeRegion(ParserService.CreateRegion(
									textFileChange.iStartLine + 1, textFileChange.iStartIndex + 1, -1,
									textFileChange.iNewEndLine + 1, textFileChange.iNewEndIndex + 1, -1));
							}
						}
						else
						{
							if (ParserService != null)
							{
								// For a pure deletion the new end equals the start, so the old end
								// is used to cover the removed span.
								MergeRegion(ParserService.CreateRegion(
									textFileChange.iStartLine + 1, textFileChange.iStartIndex + 1, -1,
									textFileChange.iOldEndLine + 1, textFileChange.iOldEndIndex + 1, -1));
							}
						}
					}
					catch (Exception ex)
					{
						UnhandledExceptionManager.LogExceptionHandler(ex);
					}
				}
			}
		}

		private void MergeRegion(IRegion newRegion)
		{
			UnhandledExceptionManager.LogHandler(
				string.Format("MergeRegions: ({0},{1}) - ({2},{3})",
					newRegion.StartLine, newRegion.StartColumn, newRegion.EndLine, newRegion.EndColumn));

			if (changedRegions.Count == 0)
			{
				changedRegions.Add(newRegion);
			}
			else
			{
				IRegion lastRegion = changedRegions[changedRegions.Count - 1];

				if (Math.Abs(lastRegion.StartLine - newRegion.StartLine) <= 3 ||
				    Math.Abs(lastRegion.EndLine - newRegion.EndLine) <= 3)
				{
					if (lastRegion.StartLine > newRegion.StartLine)
					{
						lastRegion.StartLine = newRegion.StartLine;
						lastRegion.StartColumn = newRegion.StartColumn;
					}
					else if (lastRegion.StartLine == newRegion.StartLine)
					{
						lastRegion.StartColumn = Math.Min(lastRegion.StartColumn, newRegion.StartColumn);
					}

					if (newRegion.EndLine > lastRegion.EndLine)
					{
						lastRegion.EndLine = newRegion.EndLine;
						lastRegion.EndColumn = newRegion.EndColumn;
					}
					else if (lastRegion.EndLine == newRegion.EndLine)
					{
						lastRegion.EndColumn = Math.Max(lastRegion.EndColumn, newRegion.EndColumn);
					}
				}
				else
				{
					changedRegions.Add(newRegion);
				}
			}

			UnhandledExceptionManager.LogHandler("MergeRegions: finished");
		}

		private void ChangedCodeTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			try
			{
				// While the pool is busy, nothing is done and the timer is not restarted, so
				// queued changes wait until a later edit fires the timer again.
				if (InstantReviewWorkersPool.Instance.IsRunning)
				{
					return;
				}

				if (changedCodeTimer != null)
				{
					lock (changedCodeTimer)
					{
						if (changedCodeTimer != null)
						{
							changedCodeTimer.Stop();
						}
					}
					
					if (PropertyService != null)
					{
						if (!PropertyService.GetProperty("InstantReview", true))
						{
							RunningDocumentMonitor.GetInstance().StopTimers(true);
							return;
						}
						else
						{
							if (!RunningDocumentMonitor.CanReview())
							{
								return;
							}
						}
					}

					AddChangedRegions();
					
					if (changedRegions != null)
					{
						lock (changedRegions)
						{
							if (changedRegions != null)
							{
								if (FileRegionService != null)
								{
									if (!InstantReviewWorkersPool.Instance.IsFileUnchanged(fileName))
									{
										// Subtracting 1 converts the 1-based region back to the
										// zero-based positions used by the editor.
										for (int i = 0, regionsCount = changedRegions.Count; i < regionsCount; i++)
										{
											IRegion region = changedRegions[i];
											UnhandledExceptionManager.LogHandler(
												String.Format("TextLinesEventHandler: AddFileRegion ({0},{1}) - ({2},{3})",
													region.StartLine, region.StartColumn, region.EndLine, region.EndColumn));
											FileRegionService.CollectSpanMarkers(fileName, lastTextView,
												region.StartLine - 1, region.StartColumn - 1,
												region.EndLine - 1, region.EndColumn - 1);
										}
									}
								}
								
								// When the pool is already running, the regions stay in
								// changedRegions and later changes are merged into them before the
								// next enqueue.
								if (!InstantReviewWorkersPool.Instance.IsRunning)
								{
									if (changedRegions != null)
									{
										if (changedRegions.Count > 0)
										{
											UnhandledExceptionManager.LogHandler(
												"TextLinesEventHandler: AddFileRegion and start...");

											InstantReviewWorkersPool.Instance.EnqueueRegions(
												fileName, changedRegions);
											InstantReviewWorkersPool.Instance.ProcessQueue();

											changedRegions.Clear();
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				IHandledExceptionService handledExceptionService =
					(IHandledExceptionService)ServiceManager.Services.GetService(
					typeof(IHandledExceptionService));
				if (handledExceptionService != null)
				{
					handledExceptionService.LogExceptionHandler(ex);
				}
			}
			
			UnhandledExceptionManager.LogHandler(
				"TextLinesEventHandler: ChangedCodeTimer_Elapsed finished.");
		}

		private void ResetChangedCodeTimer()
		{
			try
			{
				// Stopping before starting restarts the countdown from a full interval, instead of
				// leaving the remaining time of the earlier Start.
				if (changedCodeTimer.Enabled)
				{
					changedCodeTimer.Stop();
					changedCodeTimer.Start();
				}
				else
				{
					changedCodeTimer.Start();
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Returns false only when the new end position equals the start, meaning the edit left no
		/// new text behind.
		/// </summary>
		private bool IsNotCompleteTextLineChange(TextLineChange textFileChange)
		{
			if (textFileChange.iNewEndLine == textFileChange.iStartLine &&
				textFileChange.iNewEndIndex == textFileChange.iStartIndex)
			{
				return false;
			}
			return true;
		}
	}
}

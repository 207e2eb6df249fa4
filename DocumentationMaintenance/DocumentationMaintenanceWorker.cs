/*
 * Finds the project files that contain one source file, refreshes their parse, and asks the
 * documentation maintenance service to collect items for the first of them. The collection can be
 * limited to a single region that spans the whole editor selection. The collected items go to a
 * delegate started with BeginInvokeFast. That delegate clears old markers, either for the whole
 * file or for the span the items cover, then creates a documentation marker and location info for
 * each item in the file's text view and registers them with the adornment manager. Run wraps
 * RunAnalysis so failures are logged instead of shown and the status bar is reset. Cancel only
 * sets a flag that RunAnalysis checks between its phases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.TextManager.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc.DocumentationMaintenance;
using GhostDocIdentifier = TalreLio.GhostDoc.DocumentationMaintenance.DocumentationMaintenanceItem;

namespace DocumentationMaintenance
{
	/// <summary>
	/// Holds the state of one maintenance pass over one file; the two-argument constructor adds a
	/// selection that narrows the pass.
	/// </summary>
	internal class DocumentationMaintenanceWorker
	{
		private string _fileName;
		/// <summary>
		/// Project entries found for _fileName; entry 0 is the one analyzed and colorized, and the
		/// others are only reparsed.
		/// </summary>
		private ProjectFileCollection _projectFiles;
		/// <summary>
		/// Editor selection; when null or empty, the whole file is analyzed and all of its markers
		/// are cleared.
		/// </summary>
		private RegionCollection _selectionRegions;
		/// <summary>
		/// Set only inside RunAnalysis after the project-file check, and reset in its finally
		/// block.
		/// </summary>
		private bool _isRunning;
		/// <summary>
		/// Never reset, so once Cancel is called this instance skips analysis and colorization on
		/// every later run.
		/// </summary>
		private bool _isCancellation;

		public DocumentationMaintenanceWorker()
		{
		}

		public DocumentationMaintenanceWorker(string fileName)
			: this()
		{
			_fileName = fileName;
			// GetProjectFiles reads _fileName, so the field must be assigned before this call.
			_projectFiles = GetProjectFiles();
		}

		public DocumentationMaintenanceWorker(string fileName, RegionCollection selectionRegions)
			: this(fileName)
		{
			_selectionRegions = selectionRegions;
		}

		public bool IsRunning
		{
			get { return _isRunning; }
		}

		public string FileName
		{
			get { return _fileName; }
		}

		public RegionCollection Regions
		{
			get { return _selectionRegions; }
		}

		public IProjectFile CurrentProjectFile
		{
			// Returns the first project entry, or null when the lookup found nothing.
			get { return _projectFiles == null || _projectFiles.Count <= 0 ? null : _projectFiles[0]; }
		}

		public void Cancel()
		{
			// Work already in progress is not interrupted; the flag is read only after parsing and
			// after collection.
			_isCancellation = true;
		}

		public void Run(DocumentationMaintenanceService service)
		{
			// Saved so the finally block can restore the caller's setting even when RunAnalysis
			// throws.
			bool isLogToUI = UnhandledExceptionManager.IsLogToUI;

			try
			{
				// Errors during the pass go to the log and the handled-exception service rather
				// than to a UI prompt.
				UnhandledExceptionManager.IsLogToUI = false;

				RunAnalysis(service);
			}
			catch (Exception ex)
			{
				((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
			}
			finally
			{
				UnhandledExceptionManager.IsLogToUI = isLogToUI;

				((IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService))).Message = string.Empty;
			}
		}

		public void RunAnalysis(DocumentationMaintenanceService service)
		{
			UnhandledExceptionManager.LogHandler("DocumentationMaintenanceWorker start...");

			// Returning here happens before _isRunning is set, so IsRunning stays false for files
			// outside any project.
			if (_projectFiles == null || _projectFiles.Count == 0)
			{
				UnhandledExceptionManager.LogHandler("DocumentationMaintenanceWorker->Run _projectFiles not found.");
				
				return;
			}

			_isRunning = true;

			try
			{
				RegionCollection selectedRegions = null;

				// Several selected regions are collapsed into one summary region, so the service
				// receives at most one region.
				if (_selectionRegions != null && _selectionRegions.Count > 0)
				{
					IRegion summaryRegion;
					GetRegionSummary(_selectionRegions, out summaryRegion);
					selectedRegions = new RegionCollection();
					selectedRegions.Add(summaryRegion);
				}

				IStatusBarService sbs = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
				IParserService ps = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

				if (_projectFiles != null)
				{
					int count = _projectFiles.Count;

					for (int i = 0; i < count; i++)
					{
						IProjectFile pf = _projectFiles[i];

						// Only files that the adornment manager already tracks are reparsed.
						if (AdornmentManager.Instance().AdornmentsByFile.ContainsKey(pf.FullName))
						{
							sbs.Message = string.Format("Documentation Maintenance: parsing \"{0}\" file", pf.FullName);
							UnhandledExceptionManager.LogHandler("Documentation Maintenance->Run parsing...");
							UnhandledExceptionManager.IsLogToOutputWindow = true;

							IParseInformation parseInformation = ps.ParseFile(pf, Languages.CSharp);
						}
					}
				}

				if (_isCancellation)
				{
					return;
				}

				// When maintenance is not allowed, nothing is collected and existing markers are
				// left untouched.
				if (!DocumentationMaintenanceService.CanRunMaintenance())
				{
					return;
				}

				IList<TalreLio.GhostDoc.DocumentationMaintenance.DocumentationMaintenanceItem> items = null;

				// Built outside the try so the finally block can show the same text again.
				string msg = string.Format("Documentation Maintenance: analyzing \"{0}\"...", CurrentProjectFile.FullName);

				try
				{
					sbs.Animate(true, EnvDTE.vsStatusAnimation.vsStatusAnimationFind);
					sbs.Message = msg;
					UnhandledExceptionManager.LogHandler(msg);
					IProjectFile projectFile = CurrentProjectFile;
					IProject project = (projectFile != null) ? projectFile.Project : null;

					if (project != null)
					{
						// Returning here still runs both finally blocks, so the animation stops
						// and _isRunning is reset.
						if (project.Language == ProjectLanguage.Unknown)
						{
							return;
						}
					}

					// selectedRegions is null when there was no selection, so the service is given
					// no region limit.
					items = service.CollectFromFile(CurrentProjectFile, selectedRegions,
						HolderFlags.AllFlags, sbs.ProgressMonitor);

					UnhandledExceptionManager.LogHandler("Documentation Maintenance->finish analysis: " +
						((items != null) ? items.Count.ToString() : "0") + " items.");
				}
				finally
				{
					// Runs on success, on return and on exception, so the find animation never
					// keeps spinning.
					sbs.Animate(false, EnvDTE.vsStatusAnimation.vsStatusAnimationFind);
					sbs.Message = msg;
				}

				RegionCollection regionSummaries = null;

				if (selectedRegions != null && selectedRegions.Count > 0)
				{
					// The colorizing delegate receives its own copy of the regions, taken under a
					// lock on the collection.
					lock (selectedRegions)
					{
						if (selectedRegions != null &&
							selectedRegions.Count > 0)
						{
							regionSummaries = new RegionCollection(selectedRegions.Count);
							regionSummaries.AddRange(selectedRegions);
						}
					}
				}

				if (_isCancellation)
				{
					return;
				}

				// Exceptions are caught inside the delegate because it is started by
				// BeginInvokeFast and is not awaited here, so Run's catch would not see them.
				FastInvokeDelegate fd = delegate
				{
					try
					{
						ColorizeItems(items, regionSummaries);
					}
					catch (Exception ex)
					{
						UnhandledExceptionManager.LogExceptionHandler("DocumentationMaintenanceWorker->Run->FastInvokeDelegate: ", ex);
					}
				};
				// No callback is given, and _isRunning is reset without waiting for colorization
				// to finish.
				fd.BeginInvokeFast(null, null);
			}
			finally
			{
				_isRunning = false;
			}
		}

		/// <summary>
		/// Runs from the delegate created in RunAnalysis; a null items list means collection did
		/// not complete, so existing markers are kept.
		/// </summary>
		private void ColorizeItems(IList<GhostDocIdentifier> items, RegionCollection selectedRegions)
		{
			if (items == null)
			{
				return;
			}

			SpellingMarkerService markerService = (SpellingMarkerService)ServiceManager.Services.GetService(typeof(SpellingMarkerService));

			IVsTextView textView = null;

			// The text view lookup is run through the UI invoker; textView stays null if no open
			// view matches the path.
			UserInvocationHandler ih = delegate
			{
				textView = DocumentLocator.FindTextViewByPath(_fileName);
			};

			((UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService))).InvokeOnUserInterface(ih);

			// Without a selection, every marker and adornment in the file is cleared; with one,
			// only the span between the first and last items' code elements is cleared.
			if (selectedRegions == null || selectedRegions.Count == 0)
			{
				DoColorization(_fileName, textView);
			}
			else
			{
				DoColorization(_fileName, textView, items);
			}

			int count = items.Count;
			var tuples = new List<Tuple<DocumentationMaintenanceItem, IVsTextLineMarker, DocumentationMarkerInfo>>(count);

			for (int i = 0; i < count; i++)
			{
				// Checked before each item; if hints are turned off partway, the method returns
				// before registering anything with the adornment manager, and markers already
				// created remain.
				if (!DocumentationMaintenanceService.IsEditorHintEnabled())
				{
					return;
				}

				DocumentationMaintenanceItem item = items[i];
				IVsTextLineMarker textMarker = markerService.CreateDocumentationMarker(_fileName, textView, item);

				MaintenanceItemLocation itemLocation =
					new MaintenanceItemLocation(item, _fileName, item.Line, item.Column, item.Line, item.Column + (item.Name != null ? item.Name.Length : 1));

				DocumentationMarkerInfo x = new DocumentationMarkerInfo(item, itemLocation, textMarker);
				tuples.Add(new Tuple<DocumentationMaintenanceItem, IVsTextLineMarker, DocumentationMarkerInfo>(item, textMarker, x));
			}

			// All tuples are registered in one call, then the file's adornments are rescheduled if
			// the file is tracked.
			AdornmentManager.Instance().AddRange(_fileName, tuples);

			if (AdornmentManager.Instance().AdornmentsByFile.ContainsKey(_fileName))
			{
				AdornmentManager.Instance().AdornmentsByFile[_fileName].ScheduleUpdate();
			}
		}

		/// <summary>
		/// Clears everything for the file, but only when the marker service is available.
		/// </summary>
		private static void DoColorization(string fileName, IVsTextView textView)
		{
			SpellingMarkerService tms = (SpellingMarkerService)ServiceManager.Services.GetService(typeof(SpellingMarkerService));

			if (tms != null)
			{
				tms.ClearMarkersInView(fileName, textView);
				AdornmentManager.Instance().ClearItemsInFile(fileName);
			}
		}

		/// <summary>
		/// Derives one span from the start of the first item's code element to the end of the last
		/// one's, so the items are taken to be ordered by position.
		/// </summary>
		private static void DoColorization(string fileName, IVsTextView textView, IList<DocumentationMaintenanceItem> items)
		{
			if (items == null || items.Count == 0)
			{
				return;
			}

			int startLine = -1;
			int startColumn = 0;
			int endLine = -1;
			int endColumn = -1;

			#region start position

			object element = items[0].GetCodeElement();
			IMember member = element as IMember;

			// Tried in order: the declaration region, then the identifiers (line of the last,
			// column of the first), then the full region starting at column 0.
			if (member != null)
			{
				if (member.DeclarationRegion != null)
				{
					startLine = member.DeclarationRegion.StartLine;
					startColumn = member.DeclarationRegion.StartColumn;
				}
				else if (member.Identifiers != null && member.Identifiers.Count > 0)
				{
					startLine = member.Identifiers.LastItem.Region.StartLine;
					startColumn = member.Identifiers.FirstItem.Region.StartColumn;
				}
				else if (member.Region != null)
				{
					startColumn = 0;
					startLine = member.Region.StartLine;
				}
			}

			// A type that has a declaration in this file overrides any member-based start found
			// above.
			IClassBase classBase = element as IClassBase;

			if (classBase != null)
			{
				if (classBase.TypeDeclarations != null && classBase.TypeDeclarations.Count > 0)
				{
					if (classBase.TypeDeclarations.Contains(fileName))
					{
						ITypeDeclaration typeDeclaration = classBase.TypeDeclarations[fileName];
						startColumn = typeDeclaration.DeclarationIdentifier == null || typeDeclaration.DeclarationIdentifier.Region == null
							? 0 : typeDeclaration.DeclarationIdentifier.Region.StartColumn;
						startLine = typeDeclaration.DeclarationIdentifier == null || typeDeclaration.DeclarationIdentifier.Region == null
							? typeDeclaration.Region.StartLine : typeDeclaration.DeclarationIdentifier.Region.StartLine;
					}
				}
			}

			#endregion

			#region end position

			element = items[items.Count - 1].GetCodeElement();
			member = element as IMember;

			if (member != null)
			{
				if (member.DeclarationRegion != null)
				{
					endColumn = member.DeclarationRegion.EndColumn;
					endLine = member.DeclarationRegion.EndLine;
				}
				else if (member.Identifiers != null && member.Identifiers.Count > 0)
				{
					endColumn = member.Identifiers.LastItem.Region.EndColumn;
					endLine = member.Identifiers.LastItem.Region.EndLine;
				}
				else if (member.Region != null)
				{
					endColumn = member.Region.EndColumn;
					// One line is subtracted only in the region fallbacks, not when a declaration
					// or identifier region is used.
					endLine = member.Region.EndLine - 1;
				}
			}

			classBase = element as IClassBase;

			if (classBase != null)
			{
				if (classBase.TypeDeclarations != null && classBase.TypeDeclarations.Count > 0)
				{
					if (classBase.TypeDeclarations.Contains(fileName))
					{
						ITypeDeclaration typeDeclaration = classBase.TypeDeclarations[fileName];
						endLine = typeDeclaration.DeclarationIdentifier == null || typeDeclaration.DeclarationIdentifier.Region == null
							? typeDeclaration.Region.EndLine - 1
							: typeDeclaration.DeclarationIdentifier.Region.EndLine;
						endColumn = typeDeclaration.DeclarationIdentifier == null || typeDeclaration.DeclarationIdentifier.Region == null
							? typeDeclaration.Region.EndColumn
							: typeDeclaration.DeclarationIdentifier.Region.EndColumn;
					}
				}
			}

			#endregion

			// Nothing is cleared unless both ends were found and the end line is not before the
			// start line; for example, start 12 with end 10 is skipped. Columns are not compared.
			if (startLine >= 0 && endLine >= 0 && endLine >= startLine && textView != null)
			{
				SpellingMarkerService tms = (SpellingMarkerService)ServiceManager.Services.GetService(typeof(SpellingMarkerService));

				if (tms != null)
				{
					tms.ClearSpanMarkers(fileName, textView, startLine, startColumn, endLine, endColumn);

					IParserService ps = ((IParserService)ServiceManager.Services.GetService(typeof(IParserService)));
					// Offsets are passed as -1, so the region carries only lines and columns.
					IRegion rg = ps.CreateRegion(startLine, startColumn, -1, endLine, endColumn, -1);

					UnhandledExceptionManager.LogHandler(
						string.Format("ClearTextMarkersInRegions: ({0},{1}) - ({2},{3})", rg.StartLine, rg.StartColumn, rg.EndLine, rg.EndColumn));

					AdornmentManager.Instance().ClearItemsInRegion(fileName, rg);
				}
			}
		}

		/// <summary>
		/// Clears each region's span in turn, walking the collection from the last entry to the
		/// first.
		/// </summary>
		private void DoColorization(string fileName, IVsTextView textView, RegionCollection items)
		{
			if (textView != null)
			{
				IParserService ps = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
				SpellingMarkerService tms = (SpellingMarkerService)ServiceManager.Services.GetService(typeof(SpellingMarkerService));

				if (tms != null)
				{
					for (int i = items.Count - 1; i >= 0; i--)
					{
						IRegion region = items[i];
						tms.ClearSpanMarkers(fileName, textView, region.StartLine, region.StartColumn, region.EndLine, region.EndColumn);
					}
				}
			}
		}

		/// <summary>
		/// Like the list overload but takes code elements directly and works only from their full
		/// regions, shifting each line number down by one.
		/// </summary>
		private static void ClearTextMarkersInRegions(SpellingMarkerService tms, string fileName, IVsTextView textView, object[] regions)
		{
			if (regions == null || regions.Length == 0)
			{
				return;
			}

			int startLine = -1;
			int startColumn = 0;
			int endLine = -1;
			int endColumn = -1;

			#region start position

			object element = regions[0];
			IMember member = element as IMember;

			if (member != null)
			{
				if (member.Region != null)
				{
					startLine = member.Region.StartLine - 1;
				}
			}

			IClassBase classBase = element as IClassBase;

			if (classBase != null)
			{
				if (classBase.TypeDeclarations != null && classBase.TypeDeclarations.Count > 0)
				{
					if (classBase.TypeDeclarations.Contains(fileName))
					{
						startLine = classBase.TypeDeclarations[fileName].Region.StartLine - 1;
					}
				}
			}

			#endregion

			#region end position

			element = regions[regions.Length - 1];
			member = element as IMember;

			if (member != null)
			{
				if (member.Region != null)
				{
					endLine = member.Region.EndLine - 1;
					endColumn = member.Region.EndColumn;
				}
			}

			classBase = element as IClassBase;

			if (classBase != null)
			{
				if (classBase.TypeDeclarations != null && classBase.TypeDeclarations.Count > 0)
				{
					if (classBase.TypeDeclarations.Contains(fileName))
					{
						endLine = classBase.TypeDeclarations[fileName].Region.EndLine - 1;
						endColumn = classBase.TypeDeclarations[fileName].Region.EndColumn;

						IClassInterface classInterface = classBase as IClassInterface;

						if (classInterface != null)
						{
							// For a type with inner members, the span stops at the line before the
							// first inner member, column 0, so only the type's header part is
							// cleared.
							MemberCollection innerMembers = classInterface.InnerMembers;

							if (innerMembers != null && innerMembers.Count > 0)
							{
								endLine = innerMembers[0].Region.StartLine - 1;
								endColumn = 0;
							}
						}
					}
				}
			}

			#endregion

			// Uses the same ordering check as the item-based overload; startColumn stays 0.
			if (startLine >= 0 && endLine >= 0 && endLine >= startLine)
			{
				tms.ClearSpanMarkers(fileName, textView, startLine, startColumn, endLine, endColumn);
			}
		}

		/// <summary>
		/// Returns null when there is no file name or no project service.
		/// </summary>
		private ProjectFileCollection GetProjectFiles()
		{
			ProjectFileCollection projectFiles = null;

			if (_fileName != null)
			{
				IProjectService ps = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

				if (ps != null)
				{
					projectFiles = ps.GetProjectFilesByFileName(_fileName);
				}
			}

			return projectFiles;
		}

		/// <summary>
		/// Produces one region running from the start of the smallest region to the end of the
		/// largest, as ordered by CompareTo; callers pass a non-empty collection, because
		/// regions[0] is read unconditionally.
		/// </summary>
		private void GetRegionSummary(RegionCollection regions, out IRegion summaryRegion)
		{
			summaryRegion = null;

			if (regions != null)
			{
				if (regions.Count == 1)
				{
					// A single region is returned as the same instance, not a clone.
					summaryRegion = regions[0];
					return;
				}

				IRegion selectedRegion = regions[0];
				IRegion endRegion = regions[regions.Count - 1];
				int count = regions.Count;

				for (int i = 0; i < count; i++)
				{
					IRegion tempRegion = regions[i];

					if (selectedRegion.CompareTo(tempRegion) > 0)
					{
						selectedRegion = tempRegion;
					}

					if (endRegion.CompareTo(tempRegion) < 0)
					{
						endRegion = tempRegion;
					}
				}

				// Cloning keeps the end values written below from changing the caller's region.
				summaryRegion = selectedRegion.Clone();

				summaryRegion.EndLine = endRegion.EndLine;
				summaryRegion.EndColumn = endRegion.EndColumn;
				summaryRegion.EndOffset = endRegion.EndOffset;
			}
		}

		/// <summary>
		/// Treats regions as equal when their start and end lines and columns match; offsets are
		/// ignored.
		/// </summary>
		private class RegionEqualityComparer : IEqualityComparer<IRegion>
		{
			public RegionEqualityComparer()
			{
			}

			bool IEqualityComparer<IRegion>.Equals(IRegion x, IRegion y)
			{
				return x.StartLine == y.StartLine &&
					x.StartColumn == y.StartColumn &&
					x.EndLine == y.EndLine &&
					x.EndColumn == y.EndColumn;
			}

			int IEqualityComparer<IRegion>.GetHashCode(IRegion region)
			{
				// Builds a key such as "3;4;5;6" from the same four fields Equals uses, so equal
				// regions get equal hashes.
				string key = string.Concat(new string[]
				{
					region.StartLine.ToString(), ";",
					region.StartColumn.ToString(), ";",
					region.EndLine.ToString(), ";",
					region.EndColumn.ToString()
				});

				return key.GetHashCode();
			}
		}
	}
}

/*
 * Applies a rename by writing one new identifier name over every recorded text region, grouped per
 * project file, either in the IDE's open documents or in a preview editor document. Run backs up
 * all affected files first, edits each file's regions from last to first, re-parses edited files,
 * and logs each replacement. If an exception occurs, Run rolls the edits back through the backup
 * service. RunForPreview performs the same replacement on a single editor document and updates the
 * caller's region list.
 */
#region System

using System;
using System.Collections.Specialized;
using System.Globalization;

#endregion

#region

using EnvDTE;

#endregion

#region TalreLio

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Commands;
using TalreLio.Core.Services;
using TalreLio.Refactoring.Utils;

#endregion

namespace TalreLio.Refactoring.Commands
{
	public sealed class SaveIdentifiersCommand : AbstractCommand
	{
		#region ctor

		/// <summary>
		/// Resolves the ambience and output services once here. Run and Dispose rely on these
		/// fields, and the other services are looked up on each call.
		/// </summary>
		public SaveIdentifiersCommand(ProjectFileSortedRegionsDictionary projectFileIdentifierList, string newName)
		{
			this.listFileIdentifiersRename = projectFileIdentifierList;
			this.newIdentifierName = newName;
			this.ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
			this.output = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Reports progress to the output view. Success and failure each end with a closing banner
		/// and a call to ActivateOutputPanes with true or false.
		/// </summary>
		public override void Run()
		{
			this.output.Clear();
			this.output.AddRow("\n  ------ Renaming operation started: ------\n\n");

			// The backup is taken before the try block, so a failing backup ends Run without any
			// rename and without the failure banner.
			var backupService = (IBackupService)ServiceManager.Services.GetService(typeof(IBackupService));
			backupService.Backup(this.listFileIdentifiersRename, HistoryItemOperation.Rename);

			// Set through ref by ReplaceTextInRegion once a document has actually been changed.
			// The catch blocks read it to decide whether to undo.
			var tmpModified = false;

			try
			{
				if (this.listFileIdentifiersRename != null)
				{
					if (this.listFileIdentifiersRename.Count > 0)
					{
						TextDocument document = null;

						var fileFilterService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
						var fileUtilityService = (FileUtilityService)ServiceManager.Services.GetService(typeof(FileUtilityService));
						var parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
						var undoContextService = (IUndoContextService)ServiceManager.Services.GetService(typeof(IUndoContextService));

						// Files are visited in dictionary index order. A file with a null or empty
						// region collection, or one whose document cannot be obtained, is skipped
						// silently.
						for (int pIndex = 0, pCount = this.listFileIdentifiersRename.Count, pLength = pCount; pIndex < pLength; pIndex++)
						{
							var projectFileList = this.listFileIdentifiersRename[pIndex];
							var projectFile = projectFileList.ProjectFile;
							var sortedRegions = projectFileList.SortedRegions;

							if (sortedRegions != null)
							{
								if (sortedRegions.Count > 0)
								{
									// open file
									document = SaveDocumentIDEHelperDecorator.GetOpenedTextDocument(projectFile);

									var modifiedDocument = false;

									if (document != null)
									{
										// The regions are rewritten in reverse order inside
										// SaveIdentifiers. tmpModified accumulates across all
										// files, so it stays true once any file has changed.
										SaveIdentifiers(projectFile, document, sortedRegions, ref tmpModified);

										if (modifiedDocument)
										{
											// save and close document. if the file is not opened
											// then re-parse and save
											if (!this.ambienceService.SaveAndCloseDocument(document))
											{
												// after the file is saved, the member list has changed
												// so we need to update the member list by re-parsing
												// the file
												// reparse
												try
												{
													undoContextService.AddFile(projectFile);
													IParseInformation parseInformation = parserService.ParseFile(projectFile);
												}
												catch (ParserException pEx)
												{
													((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(pEx);
												}
											}
										}
										else
										{
											// Registers the file with the undo context and
											// re-parses it, so parsed member data matches the
											// renamed text. A ParserException is only logged, and
											// the loop moves on to the next file.
											try
											{
												undoContextService.AddFile(projectFile);
												IParseInformation parseInformation = parserService.ParseFile(projectFile);
											}
											catch (ParserException pEx)
											{
												((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(pEx);
											}
										}
									}
								}
							}
						}
					}
				}

				// The per-region rows gathered in outputText are written only on this success
				// path.
				this.output.FlushOutputText(this.outputText);
				this.output.AddRow("\n  ---------------------- Done ----------------------\n  " + "Renaming operation was done successfully." + "\n");
				this.output.ActivateOutputPanes(true);
			}
			catch (SaveCanceledException sEx)
			{
				((IMessageService)ServiceManager.Services.GetService(typeof(IMessageService))).ShowExclamation(sEx.Message, Core.Constants.ApplicationName);
				this.output.AddRow(string.Format(CultureInfo.CurrentCulture, "  warning: {0}\n", sEx.Message));
				// A cancelled save always triggers UndoAndPop, passing tmpModified on, even when
				// nothing was edited yet.
				backupService.UndoAndPop(tmpModified);
				this.output.AddRow("\n  ---------------------- Done ----------------------\n  " + "Renaming operation failed" + "\n\n");
				this.output.ActivateOutputPanes(false);
			}
			catch (Exception ex)
			{
				((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
				this.output.AddRow(string.Format(CultureInfo.CurrentCulture, "  error: {0}\n", ex.Message));

				// Other failures undo only when at least one replacement has been applied.
				if (tmpModified) backupService.UndoAndPop(tmpModified);

				this.output.AddRow("\n  ---------------------- Done ----------------------\n  " + "Renaming operation failed" + "\n\n");
				this.output.ActivateOutputPanes(false);
			}
		}

		/// <summary>
		/// Changes only the given editor document, using the regions recorded for the matching
		/// project file. Any exception is logged and swallowed, so the preview may be left partly
		/// updated.
		/// </summary>
		public void RunForPreview(ActiproSoftware.SyntaxEditor.Document document, IProjectFile projectFile, RegionListDictionary regionList)
		{
			try
			{
				RegionCollection regionsForPreview = null;

				if (this.listFileIdentifiersRename != null)
				{
					if (this.listFileIdentifiersRename.Count > 0)
					{
						for (int pIndex = 0, pCount = this.listFileIdentifiersRename.Count, pLength = pCount; pIndex < pLength; pIndex++)
						{
							var projectFileList = this.listFileIdentifiersRename[pIndex];

							// Files are matched with ==, which compares interface references, and
							// the first match wins.
							if (projectFile == projectFileList.ProjectFile)
							{
								regionsForPreview = projectFileList.SortedRegions;
								break;
							}
						}
					}
				}

				if (regionsForPreview != null)
				{
					if (regionsForPreview.Count > 0)
					{
						// Walking from the last region back to the first means each replacement
						// changes only text after the regions still pending, provided the
						// collection is in ascending position order.
						for (var rIndex = regionsForPreview.Count - 1; rIndex >= 0; rIndex--)
						{
							var region = regionsForPreview[rIndex];

							if (region != null)
							{
								SaveDocumentSyntaxEditorHelper.ReplaceTextInRegion(document, this.newIdentifierName, region.StartLine, region.StartColumn, region.EndLine, region.EndColumn);

								// Passes the new name, the region and its index, so the caller's
								// regionList can be adjusted for the change in text length.
								SaveDocumentSyntaxEditorHelper.ShiftRegionsAfterInsert(this.newIdentifierName, region, rIndex, regionList);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Replaces the regions from the end of the document toward its start. Each replacement is
		/// logged twice: once immediately as a task-list row, and once as text held back until Run
		/// succeeds.
		/// </summary>
		private void SaveIdentifiers(IProjectFile projectFile, TextDocument document, RegionCollection sortedRegions, ref bool tmpModified)
		{
			for (var rIndex = sortedRegions.Count - 1; rIndex >= 0; rIndex--)
			{
				var region = sortedRegions[rIndex];

				if (region != null)
				{
					var logText = string.Format(CultureInfo.CurrentCulture, "  Replaced identifier in file '{0}' at line {1}, col {2} ...", projectFile.FullName, region.StartLine, region.StartColumn);

					this.outputText.Add(OutputViewService.PrepareOutputText("  Replaced identifier ...\n", projectFile.FullName, region.StartLine, region.StartColumn));
					this.output.AddRowWithForceTaskList(logText, projectFile.FullName, region.StartLine);

					SaveDocumentIDEHelperDecorator.ReplaceTextInRegion(document, this.newIdentifierName, region.StartLine, region.StartColumn, region.EndLine, region.EndColumn, ref tmpModified);
				}
			}
		}

		/// <summary>
		/// References are cleared only on the disposing path. Run called after this would fail on
		/// the null output field.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				base.Dispose(disposing);
				this.ambienceService = null;
				this.output = null;
				this.listFileIdentifiersRename = null;
				this.outputText = null;
			}
		}

		#endregion

		#region Private Fields

		private string newIdentifierName = string.Empty;
		private ProjectFileSortedRegionsDictionary listFileIdentifiersRename;
		private IAmbienceAddInService ambienceService;
		private OutputViewService output;
		/// <summary>
		/// Created with the instance and filled by SaveIdentifiers.
		/// </summary>
		private StringCollection outputText = new StringCollection();

		#endregion
	}
}

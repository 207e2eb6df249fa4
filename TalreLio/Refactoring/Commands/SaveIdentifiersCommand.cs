/*
 * Replaces every identifier region recorded for a set of project files with one new name, either
 * in documents opened in the IDE or in a syntax-editor preview. Run backs up the files first, then
 * walks each file's regions, edits its opened text document, registers the file for undo and
 * reparses it, buffering progress messages for the output view. A ref flag passed down to the edit
 * helper records whether undo information was added, and the catch blocks use it when rolling back
 * the backup. RunForPreview applies the same replacement to a single preview document.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;

using EnvDTE;

using ActiproSoftware.SyntaxEditor;

using TalreLio.Core;
using TalreLio.Core.Commands;
using TalreLio.Core.Services;

using TalreLio.CodeObjectModel.Reflection;

using TalreLio.Refactoring.Utils;

namespace TalreLio.Refactoring.Commands
{
	public sealed class SaveIdentifiersCommand : AbstractCommand
	{
		/// <summary>
		/// Each entry pairs a project file with the regions to rename in it; the list is read by
		/// both Run and RunForPreview.
		/// </summary>
		private ProjectFileSortedRegionsDictionary pfiLst;
		private IAmbienceAddInService ambience;
		private OutputViewService outputView;
		/// <summary>
		/// Text written into every region, whatever the region's original length.
		/// </summary>
		private string newName = String.Empty;
		private StringCollection outputString = new StringCollection(); //put output messages temporarily in string collection to improve performance

		/// <summary>
		/// Run calls outputView before its try block, so OutputViewService must already be
		/// registered when the command is constructed.
		/// </summary>
		public SaveIdentifiersCommand(ProjectFileSortedRegionsDictionary projectFileIdentifierList, string newName)
		{
			pfiLst = projectFileIdentifierList;
			this.newName = newName;
			
			ambience = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
			outputView = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
		}

		public override void Run()
		{
			outputView.Clear();
			outputView.AddRow("\n" + @"  ------ Renaming operation started: ------" + "\n" + "\n");
            
			IBackupService backupService = (IBackupService)ServiceManager.Services.GetService(typeof(IBackupService));
            // The backup is taken before any edit so that a failure later in the loop can be
            // rolled back through UndoAndPop.
            backupService.Backup(pfiLst, HistoryItemOperation.Rename);
			
			// Set through the ref parameter by the edit helper once undo information has been
			// recorded; the catch blocks read it to decide on rollback.
			bool addForUndo = false;

			try
			{
				if (pfiLst != null)
				{
					if (pfiLst.Count > 0)
					{
						TextDocument txtDoc = null;
                        IAmbienceAddInService ambience = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
						FileUtilityService fileUtilityService = (FileUtilityService)ServiceManager.Services.GetService(typeof(FileUtilityService));
						IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
						IUndoContextService undoService = (IUndoContextService)ServiceManager.Services.GetService(typeof(IUndoContextService));

						for (int i = 0, j = pfiLst.Count; i < j; ++i)
						{
							ProjectFileSortedRegions projFileRegions = pfiLst[i];
							IProjectFile projectFile = projFileRegions.ProjectFile;
							RegionCollection regionLst = projFileRegions.SortedRegions;

							if (regionLst != null)
							{
								if (regionLst.Count > 0)
								{
									// Files with no opened text document get a null here and are
									// skipped without being edited.
									txtDoc = SaveDocumentIDEHelperDecorator.GetOpenedTextDocument(projectFile);

									bool isOpenedInIDE = false;
									if (txtDoc != null)
									{
										ReplacePosInRegion(projectFile, txtDoc, regionLst, ref addForUndo);
										if (isOpenedInIDE)
										{
											if (!ambience.SaveAndCloseDocument(txtDoc))
											{
												try
												{
													undoService.AddFile(projectFile);

													IParseInformation parseInfo = parserService.ParseFile(projectFile);
												}
												catch (ParserException ex)
												{
                                                    IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
													exceptionService.LogExceptionHandler(ex);
												}
											}
										}
										else
										{
											// After the edits the file is registered with the undo
											// context and reparsed; a ParserException is only
											// logged, and the loop continues with the next file.
											try
											{
												undoService.AddFile(projectFile);

												IParseInformation parseInfo = parserService.ParseFile(projectFile);
											}
											catch (ParserException ex)
											{
                                                IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
												exceptionService.LogExceptionHandler(ex);
											}
										}
									}
								}
							}
						}
					}
				}

				// Messages collected by ReplacePosInRegion are flushed in one call rather than per
				// region.
				outputView.FlushOutputText(outputString);
				outputView.AddRow("\n" + @"  ---------------------- Done ----------------------" + "\n" + @"  Renaming operation was done successfully." + "\n");
				outputView.ActivateOutputPanes(true);
			}
			catch (SaveCanceledException ex)
			{
                IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
				messageService.ShowExclamation(ex.Message, TalreLio.Core.Constants.ApplicationName);
				
				outputView.AddRow(string.Format(CultureInfo.CurrentCulture, "  warning: {0}" + "\n", ex.Message));
				backupService.UndoAndPop(addForUndo);
				
				outputView.AddRow("\n" + @"  ---------------------- Done ----------------------" + "\n" + @"  Renaming operation failed" + "\n" + "\n");
				outputView.ActivateOutputPanes(false);
			}
			catch (Exception ex)
			{
                IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				exceptionService.LogExceptionHandler(ex);
				
				outputView.AddRow(string.Format(CultureInfo.CurrentCulture, "  error: {0}" + "\n", ex.Message));
				
				if (addForUndo)	backupService.UndoAndPop(addForUndo);
				
				outputView.AddRow("\n" + @"  ---------------------- Done ----------------------" + "\n" + @"  Renaming operation failed" + "\n" + "\n");
				outputView.ActivateOutputPanes(false);
			}
		}

		/// <summary>
		/// Writes one task-list row and one buffered message per region, then replaces its text.
		/// Going from last to first keeps earlier positions valid when regions are in ascending
		/// order: with regions at columns 5 and 20 of one line and a two-character name replaced by
		/// four characters, editing column 20 first leaves column 5 untouched, while the opposite
		/// order would move the second region to column 22.
		/// </summary>
		private void ReplacePosInRegion(IProjectFile projectFile, TextDocument txtDoc, RegionCollection regions, ref bool addedForUndo)
		{
			for (int j = regions.Count - 1; j >= 0; --j)
			{
				IRegion region = regions[j];
				if (region != null)
				{
					string output = string.Format(CultureInfo.CurrentCulture, "  Replaced identifier in file '{0}' at line {1}, col {2} ...", projectFile.FullName, region.StartLine, region.StartColumn);

					outputString.Add(OutputViewService.PrepareOutputText("  Replaced identifier ..." + "\n", projectFile.FullName, region.StartLine, region.StartColumn));
					outputView.AddRowWithForceTaskList(output, projectFile.FullName, region.StartLine);

					SaveDocumentIDEHelperDecorator.ReplaceTextInRegion(txtDoc, newName, region.StartLine, region.StartColumn, region.EndLine, region.EndColumn, ref addedForUndo);
				}
			} //end for j
		}
		
		/// <summary>
		/// Finds the regions for projectFile by reference comparison and stops at the first match;
		/// when none match, the document is left unchanged. Exceptions are logged, not rethrown.
		/// </summary>
		public void RunForPreview(ActiproSoftware.SyntaxEditor.Document document, IProjectFile projectFile, RegionListDictionary regionList)
		{
			try
			{
				RegionCollection regions = null;

				if (pfiLst != null)
				{
					if (pfiLst.Count > 0)
					{
						for (int i = 0, j = pfiLst.Count; i < j; ++i)
						{
							ProjectFileSortedRegions projFileRegions = pfiLst[i];
							if (projectFile == projFileRegions.ProjectFile)
							{
								regions = projFileRegions.SortedRegions;
								break;
							}
						}
					}
				}

				if (regions != null)
				{
					if (regions.Count > 0)
					{
						for (int j = regions.Count - 1; j >= 0; --j)
						{
							IRegion region = regions[j];
							if (region != null)
							{
								SaveDocumentSyntaxEditorHelper.ReplaceTextInRegion(document, newName, region.StartLine, region.StartColumn, region.EndLine, region.EndColumn);
								// The replaced region and its index are handed on with regionList
								// so the helper can adjust the preview's region list after the
								// insertion.
								SaveDocumentSyntaxEditorHelper.ShiftRegionsAfterInsert(newName, region, j, regionList);
							}
						} //end for j
					}
				}
			}
			catch (Exception ex)
			{
                IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				exceptionService.LogExceptionHandler(ex);
			}
		}
		
		/// <summary>
		/// References are cleared only on an explicit dispose, after the base class has disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				base.Dispose(disposing);
				
				ambience = null;
				outputView = null;
				pfiLst = null;
				outputString = null;
			}
		}
	} //end Class
} //end Namespace

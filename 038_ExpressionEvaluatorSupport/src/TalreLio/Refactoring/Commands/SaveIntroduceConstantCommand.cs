/*
 * Replaces selected literals in one or more project files with the name of a constant and inserts
 * that constant's declaration into a destination type, either in the live IDE documents or in a
 * preview editor. The constructor first works out where the declaration will go by collapsing a
 * region to a single point inside the destination type. Run and RunForPreview then walk each
 * file's sorted regions from last to first, so edits never move the positions of regions still
 * waiting. The shared constantInserted flag makes sure the declaration is written once, either
 * mid-walk or after it, and a backup taken before editing lets failures be undone.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using ActiproSoftware.SyntaxEditor;
using EnvDTE;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Commands;
using TalreLio.Core.Services;
using TalreLio.Refactoring.Utils;

namespace TalreLio.Refactoring.Commands
{
	/// <summary>
	/// Replaces literals with their constant representation (Save).
	/// </summary>
    public sealed class SaveIntroduceConstantCommand : AbstractCommand
    {
        /// <summary>
        /// Per-file sorted regions to replace; null or empty means only the constant declaration is
        /// inserted.
        /// </summary>
        private ProjectFileSortedRegionsDictionary projectFileRegions;
        /// <summary>
        /// Constant being introduced; its Region is overwritten by the constructor to become the
        /// insertion point, and its first literal feeds the generated declaration text.
        /// </summary>
        private IConstant constant;
        private IType destinationType;
        private IProjectFile destinationProjectFile;
        /// <summary>
        /// Set once the declaration has been written, by Run's edit path or by the preview path,
        /// and checked by both so a second insertion is skipped.
        /// </summary>
        private bool constantInserted;

        private IAmbienceAddInService ambienceService;

        private OutputViewService outputConsole;

        /// <summary>
        /// Collects per-edit messages during Run; they reach the output console only on success,
        /// through FlushOutputText.
        /// </summary>
        private OutputViewItemCollection outputViewItems = new OutputViewItemCollection();

        /// <summary>
        /// Initializes a new instance of the <see cref="SaveIntroduceConstantCommand"/> class using the
        /// regions from the project files, a constant, 
        /// the destination type and the destination project file.
        /// </summary>
        /// <param name="projectFileRegions">The regions of the project files which should be replaced.</param>
        /// <param name="constant">The constant to insert.</param>
        /// <param name="destinationType">The destination type.</param>
        /// <param name="destinationProjectFile">The destination project file.</param> 
        public SaveIntroduceConstantCommand(
            ProjectFileSortedRegionsDictionary projectFileRegions,
            IConstant constant, 
            IType destinationType, 
            IProjectFile destinationProjectFile)
        {
            this.projectFileRegions = projectFileRegions;

            this.constant = constant;
            this.destinationType = destinationType;
            this.destinationProjectFile = destinationProjectFile;

            this.ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

            this.outputConsole = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));

            // Must run here, before Run or RunForPreview, because both compare each region against
            // constant.Region to decide when the declaration goes in.
            this.FindConstantRegionInDestinationType();
        }

		/// <summary> 
		/// Replaces all selected regions inside the project file(s) with a constant.
		/// </summary> 
		public override void Run()
        {
			// Clears the console before logging this run, so failure output only describes the
			// current attempt.
			outputConsole.Clear();
			outputConsole.AddRow("\n  ------ Introduce Constant operation started: ------\n\n");

			IBackupService backupService = (IBackupService)ServiceManager.Services.GetService(typeof(IBackupService));
			// Snapshots the destination file and every file with regions before any edit; both
			// catch blocks roll back to this snapshot through UndoAndPop.
			backupService.Backup(destinationProjectFile, projectFileRegions, HistoryItemOperation.CreateConstant);
			IAmbienceAddInService ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
			IParserService parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            IUndoContextService undoContextService = (IUndoContextService)ServiceManager.Services.GetService(typeof(IUndoContextService));
			// Handed by reference to every edit helper; the general catch undoes only when it is
			// true.
			bool operationStarted = false;
            TextDocument textDocument = null;

			try
			{
				if(this.projectFileRegions != null)
                {
                    if (this.projectFileRegions.Count > 0)
					{
                        // i holds the file count fixed at loop start and j walks the files in
                        // dictionary order.
                        for (int i = this.projectFileRegions.Count, j = 0; j < i; j++)
						{
                            ProjectFileSortedRegions currProjectFileRegion = this.projectFileRegions[j];
                            IProjectFile pf = currProjectFileRegion.ProjectFile;
                            RegionCollection regions = currProjectFileRegion.SortedRegions;

							if(regions != null)
							{
								if(regions.Count > 0)
								{
									try
									{
                                        // Only documents already open in the IDE are edited; a
                                        // file with no open document is skipped without error.
                                        textDocument = Utils.SaveDocumentIDEHelperDecorator.GetOpenedTextDocument(pf);
                                        
										if(textDocument != null)
										{
											this.ReplaceLiterals(pf, textDocument, regions, ref operationStarted);

											try
											{
												// Registers the edited file for undo and re-parses
												// it; a parser failure is logged and does not abort
												// the operation.
												undoContextService.AddFile(pf);
                                                IParseInformation parseInfo = parser.ParseFile(pf);
											}
											catch (ParserException pex)
											{
												((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(pex);
											}
										}
									}
									finally
									{
                                        // Released per file in the finally block, so a failure in
                                        // one file still frees that file's COM document before the
                                        // outer catch runs.
                                        Core.Win32.MemoryUtil.ReleaseComObject(ref textDocument);
									}
								}
							}
						}
					}
				}

                // Reached when no region in the destination file lay at or before the insertion
                // point, for example when the destination file had no regions at all; the
                // declaration is then inserted on its own.
                if (!this.constantInserted)
                {
                    textDocument = ambienceService.GetTextDocument(this.destinationProjectFile);
                    this.PrepareToInsertConstant(textDocument, ref operationStarted);

                    try
                    {
                        undoContextService.AddFile(this.destinationProjectFile);
                        IParseInformation parseInfo = parser.ParseFile(this.destinationProjectFile);
                    }
                    catch (ParserException pex)
                    {
                        ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(pex);
                    }
                }
                
				// Success path only: the collected replace/insert messages are written, then the
				// done banner.
				outputConsole.FlushOutputText(outputViewItems);
				outputConsole.AddRow("\n  ---------------------- Done ----------------------\n" +
					"  Introduce Constant operation was done successfully.\n");
				outputConsole.ActivateOutputPanes(true);
			}
			catch(Core.Services.SaveCanceledException Ex)
			{
				((IMessageService)ServiceManager.Services.GetService(typeof(IMessageService))).ShowExclamation(Ex.Message, Core.Constants.ApplicationName);
				// A canceled save is shown to the user as a warning and the backup is restored
				// with the current operationStarted value.
				outputConsole.AddRow(string.Format(CultureInfo.CurrentCulture, "  warning: {0}\n", Ex.Message));
				backupService.UndoAndPop(operationStarted);
				outputConsole.AddRow("\n  ---------------------- Done ----------------------\n" +
					"  Introduce Constant operation failed\n");
				outputConsole.ActivateOutputPanes(false);
			}
			catch(System.Exception Ex)
			{
				((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(Ex);
				
				outputConsole.AddRow(string.Format(CultureInfo.CurrentCulture, "  error: {0}\n", Ex.Message));
				
				// An unexpected error is logged, and the backup is restored only if an edit had
				// actually started.
				if(operationStarted == true)
				{
					backupService.UndoAndPop(operationStarted);
				}

				outputConsole.AddRow("\n  ---------------------- Done ----------------------\n" +
					"  Introduce Constant operation failed\n");
				outputConsole.ActivateOutputPanes(false);
			}
		}

		/// <summary>
		/// Creates the preview of 'Introduce Constant' command visualizing the toked that would be replaced.
		/// </summary>
		/// <param name="editor">The editor showing the preview.</param>
		/// <param name="projectFile">The project file shown in the editor.</param>
		/// <param name="regionList">The regions of the previewed files.</param>
		/// <param name="memberCheckedStates">The checked state of each region.</param>
        public void RunForPreview(SyntaxEditor editor, IProjectFile projectFile, RegionListDictionary regionList, Hashtable memberCheckedStates)
        {
			try
			{
                // Stays null when projectFile has no entry in projectFileRegions, in which case
                // only the declaration may be inserted.
                RegionCollection regions = null;   // current regions list
                bool isDestPFile;
                Document document;

                if (this.projectFileRegions != null)
                {
                    if (this.projectFileRegions.Count > 0)
                    {
                        for (int i = this.projectFileRegions.Count, j = 0; j < i; j++)
                        {
                            ProjectFileSortedRegions currProjectFileRegion = this.projectFileRegions[j];
                            // Matches the preview file by reference equality against each entry's
                            // ProjectFile and stops at the first match.
                            if (projectFile == currProjectFileRegion.ProjectFile)
                            {
                                regions = currProjectFileRegion.SortedRegions;
                                break;
                            }
                        }
                    }
                }

                isDestPFile = projectFile == this.destinationProjectFile;
                document = editor.Document;
                
				if (regions != null) 
				{
					if(regions.Count > 0) 
					{
						// Walks backwards so replacing a later literal does not move the line and
						// column of earlier regions in the preview document.
						for(int i = regions.Count - 1; i >= 0; i--)
						{
                            IRegion currentRegion = regions[i];
							// A region is replaced only if memberCheckedStates maps it to true; a
							// null table, a missing entry or false all skip it.
							if(currentRegion != null && memberCheckedStates != null && 
								memberCheckedStates[currentRegion] != null && 
								(bool)memberCheckedStates[currentRegion])
							{
                                if (isDestPFile && !this.constantInserted)
                                {
                                    // The first checked region at or before the insertion point
                                    // triggers the declaration insert, so the insert happens after
                                    // every later region is replaced and before any earlier one.
                                    if (currentRegion.CompareTo(this.constant.Region) <= 00)
                                    {
                                        int regionFileIndex = 0;
                                        this.FindRole(editor, projectFile, ref regionFileIndex);
                                        // regionFileIndex now holds the newline count FindRole
                                        // computed; it is passed with the current index so
                                        // regionList accounts for the inserted lines.
                                        SaveDocumentSyntaxEditorHelper.ShiftRegionLines(regionFileIndex, i, regionList);
                                    }
                                }

                                string constName = this.constant.Name;
                                // When the constant's parent is not the destination type, the name
                                // is qualified; e.g. destination type A.B and constant Max give
                                // "A.B.Max".
                                if (this.destinationType != ((IMember)this.constant).Parent)
                                {
                                    constName = this.destinationType.FullyQualifiedName + "." +
                                                    this.constant.Name;
                                }

                                SaveDocumentSyntaxEditorHelper.ReplaceTextInRegion(document, constName, currentRegion.StartLine, currentRegion.StartColumn,
                                    currentRegion.EndLine, currentRegion.EndColumn);

                                // Updates regionList entries to account for the length change
                                // between the literal and constName.
                                SaveDocumentSyntaxEditorHelper.ShiftRegionsAfterInsert(constName, currentRegion, i, regionList);
							}
						}
					}
				}

                // Fallback when no checked region triggered the insert in the destination file; -1
                // is passed instead of a region index.
                if (!this.constantInserted && isDestPFile)
                {
                    int regionFileIndex = 0;
                    this.FindRole(editor, this.destinationProjectFile, ref regionFileIndex);
                    SaveDocumentSyntaxEditorHelper.ShiftRegionLines(regionFileIndex, -1, regionList);
                }
            }
			catch(System.Exception Ex)
			{
				((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(Ex);
			}
		}

        /// <summary>
        /// Finds the new constant region (needed for shifting REGISTER regions).
        /// </summary>
        private void FindConstantRegionInDestinationType()
        {
            // Only IClassInterface destinations are handled; for any other type constant.Region is
            // left unchanged.
            IClassInterface classIntf = this.destinationType as IClassInterface;
            if (classIntf != null)
            {
                ConstantCollection constants = classIntf.Constants;
                // Scans from the last constant backwards, so the last constant declared in the
                // destination file wins.
                for (int i = constants.Count - 1; i >= 0; i--)
                {
                    IConstant constant = constants[i];
                    if (constant.ProjectFile == this.destinationProjectFile)
                    {
                        // Clones before editing so the existing constant's own region is not
                        // altered, then collapses the copy to its end point; e.g. an existing
                        // constant ending at 12:40 gives the insertion point 12:40–12:40.
                        this.constant.Region = constant.Region.Clone();
                        this.constant.Region.StartColumn = this.constant.Region.EndColumn;
                        this.constant.Region.StartLine = this.constant.Region.EndLine;
                        break;
                    }
                }

                // Runs only while the constant still has no region, i.e. when no constant of the
                // type lives in the destination file.
                if (this.constant.Region == null)
                {
                    // Falls back to the type body's start region for the declaration in this file,
                    // collapsed to its end point.
                    ITypeDeclaration typeDecl = this.destinationType.TypeDeclarations[destinationProjectFile.FullName];
                    this.constant.Region = typeDecl.TypeBodyStartRegion.Clone();
                    this.constant.Region.StartColumn = this.constant.Region.EndColumn;
                    this.constant.Region.StartLine = this.constant.Region.EndLine;
                }
            }
        } 

		/// <summary> 
		/// Replaces all regions with the name of the constant. 
		/// </summary> 
		/// <param name="projectFile">Current project file that is being edited.</param> 
        /// <param name="textDocument">The current TextDocument.</param>
		/// <param name="regions">List of regions to be replaced.</param> 
		private void ReplaceLiterals(IProjectFile projectFile, TextDocument textDocument, RegionCollection regions, ref bool operationStarted)
		{
            // Only the destination file can receive the declaration during literal replacement.
            bool isDestPFile = projectFile == this.destinationProjectFile;
			TextPoint startPoint = null;
			
			try
			{
				startPoint = textDocument.StartPoint;

				// Iterates from the last sorted region to the first so earlier regions keep valid
				// coordinates after each replacement.
				for(int i = regions.Count - 1; i >= 0; i--)
				{
                    IRegion region = regions[i];
                    
                    if (region != null)
					{
                        if (isDestPFile && !this.constantInserted)
                        {
                            // Inserting the declaration just before handling the first region at
                            // or before it means no region still waiting lies after the insertion
                            // point.
                            if (region.CompareTo(this.constant.Region) <= 00)
                            {
                                PrepareToInsertConstant(textDocument, ref operationStarted);
                            }
                        }
                        
						EditPoint editPoint = startPoint.CreateEditPoint();
						// The edit point is placed at the literal's start for the output message
						// before the text there is replaced.
						editPoint.MoveToLineAndOffset(region.StartLine, region.StartColumn);
						outputViewItems.Add(new OutputViewItem("  Replaced literal ...\n", projectFile,
							"  Replaced literal in file '{0}' at line {1}, col {2} ...", editPoint));

                        string constName = this.constant.Name;
                        if (this.destinationType != ((IMember)this.constant).Parent)
                        {
                            constName = this.destinationType.FullyQualifiedName + "." +
                                            this.constant.Name;
                        }

                        // The new text is derived exactly as in the preview path, so preview and
                        // real edits produce the same identifiers.
                        SaveDocumentIDEHelperDecorator.ReplaceTextInRegion(textDocument, constName, region.StartLine,
							region.StartColumn, region.EndLine, region.EndColumn, ref operationStarted);
					}
				}
			}
			finally
			{
                Core.Win32.MemoryUtil.ReleaseComObject(ref startPoint);
			}		
		}

        private void PrepareToInsertConstant(TextDocument textDocument, ref bool operationStarted)
        {
            // The declaration text is leading comments and attributes plus the ambience conversion
            // of the constant using its first literal.
            IAmbience ambience = AmbienceService.CurrentAmbience(this.constant.ProjectFile);
            string constantText = CommandUtilities.GetCommentsAndAttributesFormattedText() +
                        ambience.Convert(this.constant, this.constant.Literals[0]);

            // Inserts at the collapsed point computed by the constructor.
            SaveDocumentIDEHelperDecorator.InsertTextInRegion(textDocument, constantText,
                this.constant.Region.StartLine, this.constant.Region.StartColumn, ref operationStarted);
            
            // positions of constant
            this.SetCursorPositionInTextDoc((TextDocument)textDocument, this.constant.Region.StartLine + 1, 1);

            TextPoint startPoint = null;
            try
            {
                startPoint = textDocument.StartPoint;
                EditPoint createdPositionPoint = startPoint.CreateEditPoint();
                // Positions the output entry at the same line and column that were formatted.
                createdPositionPoint.MoveToLineAndOffset(this.constant.Region.StartLine + 1, 1);
                outputViewItems.Add(new OutputViewItem("  Added new constant ...\n", this.destinationProjectFile,
                    "  Added new constant in file '{0}' at line {1}, col {2} ...", createdPositionPoint));
            }
            finally
            {
                Core.Win32.MemoryUtil.ReleaseComObject(ref startPoint);
            }

            // Set last, after insertion and logging, so an exception before this leaves the flag
            // false.
            this.constantInserted = true;
        }
        
        /// <summary>
        /// Inserts the constant into the preview document.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="projectFile">The project file shown in the editor.</param>
        /// <param name="newRegionTextLength">The number of lines of the inserted constant text.</param>
        private void FindRole(SyntaxEditor editor, IProjectFile projectFile, ref int newRegionTextLength)
        {
            Document document = editor.Document;
            #region get the member info for the first literal
            // The declaration is built only when the first literal's parent is a member; otherwise
            // nothing is inserted and the flag stays false.
            IMember parentOfFirstLiteral = this.constant.Literals[0].Parent as IMember;
            if (parentOfFirstLiteral != null)
            {
                IRegion memberRegion = parentOfFirstLiteral.Region;

                // SyntaxEditor positions here are zero-based, hence StartLine - 1 and column 0 for
                // the start of the member's first line.
                Position indexPosition = new Position(memberRegion.StartLine - 1, 0);
                
                int memberStartIndex = document.ConvertPositionToOffset(indexPosition);

                string memberText = document.GetText(memberStartIndex, -1 + memberRegion.StartColumn);

                IAmbience ambience = AmbienceService.CurrentAmbience(this.constant.ProjectFile);

                string constantText = CommandUtilities.GetCommentsAndAttributesFormattedText() + memberText +
                    ambience.Convert(this.constant, this.constant.Literals[0]);

                // The newline count is returned through the ref parameter for the caller's region
                // shifting.
                newRegionTextLength = SaveDocumentSyntaxEditorHelper.CountNewLines(constantText);

                SaveDocumentSyntaxEditorHelper.InsertTextAtPosition(editor.Document, constantText,
                    this.constant.Region.StartLine, this.constant.Region.StartColumn);

                // Sets the same flag Run uses, so after a preview run the Run path treats the
                // declaration as already inserted.
                this.constantInserted = true;
            }
            #endregion
        }

        /// <summary>
        /// Formats the line at the given position in the text document.
        /// </summary>
        /// <param name="textDoc">The text document.</param>
        /// <param name="line">The line to format.</param>
        /// <param name="charPos">The character position in the line.</param>
        private void SetCursorPositionInTextDoc(TextDocument textDoc, int line, int charPos)
        {
            // Formats from (line, charPos) to the end of that same line; the cursor itself is not
            // moved.
            TextPoint startPoint = null;
            EditPoint lastCreatedPoint = null;
            EditPoint editPoint = null;
            try
            {
                startPoint = textDoc.StartPoint;
                lastCreatedPoint = startPoint.CreateEditPoint();
                editPoint = startPoint.CreateEditPoint();
                lastCreatedPoint.MoveToLineAndOffset(line, charPos);
                // editPoint starts at the target position and is then pushed to end of line,
                // giving the range that is formatted.
                editPoint.MoveToPoint(lastCreatedPoint);
                editPoint.EndOfLine();
                ((IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService))).FormatRegionInTextDocument(lastCreatedPoint, editPoint);
            }
            finally
            {
                // All three COM points are released in the finally block, even if moving or
                // formatting throws.
                Core.Win32.MemoryUtil.ReleaseComObject(ref lastCreatedPoint);
                Core.Win32.MemoryUtil.ReleaseComObject(ref editPoint);
                Core.Win32.MemoryUtil.ReleaseComObject(ref startPoint);
            }
        }

		/// <summary>
		/// Cleans all references needed during command.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			// Nothing is released when called from a finalizer; the base call also happens only on
			// the disposing path.
			if(disposing)
			{
				base.Dispose(disposing);

				// Only the service references and the region dictionary are cleared; constant and
				// destination fields keep their values.
				this.ambienceService = null;
                this.outputConsole = null;

				this.projectFileRegions = null;
			}
        }
	} 
}

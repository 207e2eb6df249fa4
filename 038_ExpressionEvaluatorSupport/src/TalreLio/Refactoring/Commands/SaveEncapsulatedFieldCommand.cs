/*
 * Performs Encapsulate Field: it replaces each selected reference to a field with a property name,
 * inserts the generated property after the field's declaration, and rewrites the field itself as
 * private. Run does this in open Visual Studio text documents through EnvDTE edit points, with a
 * backup, undo registration, reparsing and output-pane and task-list messages. RunForPreview
 * applies the same edits to a SyntaxEditor control and keeps a caller-supplied region list in
 * step. The constructor computes which span of the field declaration to rewrite, and
 * GenerateProperty builds the property text. Both paths walk references from last to first so
 * earlier positions stay valid, and insert the property once, when the walk first reaches a
 * reference above the field or after the walk ends.
 */
using System;
using System.Globalization;

using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;

using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Commands;

using EnvDTE;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Commands;
using TalreLio.Core.Controls;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;
using TalreLio.Refactoring.Utils;

using Constants = TalreLio.Core.Constants;
using Document = ActiproSoftware.SyntaxEditor.Document;

namespace TalreLio.Refactoring.Commands
{
	
	
	public sealed class SaveEncapsulatedFieldCommand : AbstractCommand
	{
		/// <summary>
		/// Fixed suffix appended after the rewritten private field and the ambience's comment token
		/// by both insertion paths.
		/// </summary>
		private const string RequiredPostfix = " ENCAPSULATE FIELD BY CODEIT.ONCE";
		/// <summary>
		/// Modification kind passed to every Document.ReplaceText call in the preview path.
		/// </summary>
		private const DocumentModificationType InsertModificationType = (DocumentModificationType)9;
		#region Private members and vars

		private ProjectFileSortedRegionsDictionary projectFileIdentifierList;
		private IField projectField;
		private IProperty projectProperty;
		private bool hasLocalUpdate = false;
		/// <summary>
		/// Set once the property has been inserted into the field's file; both paths test it so the
		/// property is inserted only once per command.
		/// </summary>
		private bool projectFileInserted = false;
		/// <summary>
		/// Row count the property insertion adds, computed by CountPropertyDeclarationRows; added
		/// to the line numbers reported for references that sit below the field while the property
		/// is still pending.
		/// </summary>
		private int hasLocalPropertyIndex = 0;
		/// <summary>
		/// True when the field shares a declaration with a neighbouring field, so only its own part
		/// of the declaration is cut out and the private copy goes on a new line.
		/// </summary>
		private bool containsPropertyRegion = false;
		/// <summary>
		/// Span of source removed when rewriting the field; stays null for private fields, which
		/// makes both field-rewrite methods do nothing.
		/// </summary>
		private IRegion fieldPropertyRegion;
		private IAmbienceAddInService ambienceAddInService;
		private OutputViewService outputViewService;
		/// <summary>
		/// Generated property text, which always starts with two line breaks; empty until
		/// GenerateProperty runs.
		/// </summary>
		private string replacePropertyText = String.Empty;
		/// <summary>
		/// Index of the field within its parent's field list, or -1 until
		/// GetLocalFieldPropertyRegion finds it.
		/// </summary>
		private int localUpdateFieldIndex = -1;
		/// <summary>
		/// Formatted output lines gathered while editing and flushed to the output view once all
		/// files are done.
		/// </summary>
		private StringCollection processedFiles = new StringCollection();
		#endregion
		
		#region Constructor Destructors
		public SaveEncapsulatedFieldCommand(
					IField field, IProperty property, 
					bool updateLocalReferences, ProjectFileSortedRegionsDictionary projectFileIdentifierList)
		{
			this.projectField = field;
			this.projectProperty = property;
			this.hasLocalUpdate = updateLocalReferences;
			this.projectFileIdentifierList = projectFileIdentifierList;
			this.ambienceAddInService = 
				(IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
			

			this.outputViewService = 
				(OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
				
			// Needs projectField already stored, because the region calculation reads the field's
			// position and its sibling fields.
			this.GetLocalFieldPropertyRegion();
		}
		#endregion
		
		#region Override function(s)
		#region Public function(s)
		
		public override void Run()
		{
			// Each run starts with a cleared output pane, so messages from earlier operations are
			// dropped.
			this.outputViewService.Clear();
			this.outputViewService.AddRow(
							"  ------ Encapsulate Field operation started: ------\n\n");
			
			IParserService parserService = 
									(IParserService) 
									ServiceManager.Services.GetService(typeof (IParserService));
			IProjectFile projectFile = this.projectField.ProjectFile;
			IBackupService backupService = 
									(IBackupService) 
									ServiceManager.Services.GetService(typeof (IBackupService));
			// The backup is taken before any edit so that either catch block can roll the
			// documents back with UndoAndPop.
			backupService.Backup(
						projectFile, 
						this.projectFileIdentifierList, 
						HistoryItemOperation.EncapsulateField);
			
			IAmbienceAddInService ambienceAddInService = 
									(IAmbienceAddInService) 
									ServiceManager.Services.GetService(typeof (IAmbienceAddInService));
			TextDocument textDocument = null;
			IUndoContextService undoContextService = 
									(IUndoContextService) 
									ServiceManager.Services.GetService(typeof (IUndoContextService));
			bool fileWasModified = false;
			
			try
			{
				// Builds the property text with no indentation prefix before the loop, because
				// CountPropertyDeclarationRows and the insertion routines read
				// replacePropertyText.
				this.GenerateProperty(String.Empty);
				if(this.projectFileIdentifierList != null)
				{
					int projectFileCount = this.projectFileIdentifierList.Count;
					if(projectFileCount > 0)
					{
						// Each entry pairs a project file with its sorted reference regions;
						// entries with a null or empty region list are skipped.
						for(int i = 0; i < projectFileCount; i++)
						{
							ProjectFileSortedRegions projectFileSortedRegions = 
															this.projectFileIdentifierList[i];
							IProjectFile projectFile2 = projectFileSortedRegions.ProjectFile;
							RegionCollection regionCollection = 
													projectFileSortedRegions.SortedRegions;
							if(regionCollection != null)
							{
								if(regionCollection.Count > 0)
								{
									// Only files currently open as text documents are edited; when
									// this returns null, that file's references are left
									// unchanged.
									textDocument = 
										SaveDocumentIDEHelperDecorator.GetOpenedTextDocument(
																projectFile2);
									if(textDocument != null)
									{
										this.IterateUpdateLocalReferences(
												projectFile2, textDocument, regionCollection, 
												ref fileWasModified);
										// The flag is shared across all files and never reset
										// here, so once any file was edited it stays true, and the
										// final UndoAndPop receives whether anything changed.
										if(fileWasModified)
										{
											try
											{
												// The edited file is registered for undo and then
												// reparsed; a parse failure is only logged and does
												// not abort the operation.
												undoContextService.AddFile(projectFile2);
												IParseInformation parseInformation = 
													parserService.ParseFile(projectFile2);
											}
											catch (ParserException exc)
											{
												IHandledExceptionService handledExceptionService = 
													(IHandledExceptionService)
													ServiceManager.Services.GetService(typeof (IHandledExceptionService));
												handledExceptionService.LogExceptionHandler(exc);
											}
										}
										// Releases the COM text document after each file.
										MemoryUtil.ReleaseComObject<EnvDTE.TextDocument>(ref textDocument);
									}
								}
							}
						}
					}
				}
				// Still false when the field's file had no reference above the field, or was not
				// among the listed files; the property and field rewrite are then applied to the
				// field's own file here.
				if(!this.projectFileInserted)
				{
					textDocument = ambienceAddInService.GetTextDocument(projectFile);
					this.InserProjectFileDeclarationCommentHeader(
						projectFile, textDocument, ref fileWasModified);
					this.InsertTextInEditor(
						projectFile, textDocument, ref fileWasModified);
					MemoryUtil.ReleaseComObject<EnvDTE.TextDocument>(ref textDocument);
					if(fileWasModified)
					{
						try
						{
							undoContextService.AddFile(projectFile);
							IParseInformation parseInformation = 
								parserService.ParseFile(projectFile);
						}
						catch (ParserException exc)
						{
							IHandledExceptionService handledExceptionService = 
								(IHandledExceptionService)
								ServiceManager.Services.GetService(typeof (IHandledExceptionService));
							handledExceptionService.LogExceptionHandler(exc);
						}
					}
				}
				
				// Processed entries go to the output view only after every file succeeded; on an
				// exception control jumps to a catch block and they are never flushed.
				this.outputViewService.FlushOutputText(this.processedFiles);
				this.outputViewService.AddRow(
						"\n  ---------------------- Done ----------------------\n" + 
						"  Encapsulate Field operation was done successfully.\n");
				this.outputViewService.ActivateOutputPanes(true);
			}
			catch(SaveCanceledException exception)
			{
				// A canceled save is shown to the user as a warning, unlike other failures, which
				// are only logged.
				IMessageService messageService = 
										(IMessageService) 
										ServiceManager.Services.GetService(typeof(IMessageService));
				messageService.ShowExclamation(exception.Message, Constants.ApplicationName);
				this.outputViewService.AddRow(
					String.Format(CultureInfo.CurrentCulture, 
					"  warning: {0}\n",
					exception.Message));
					
				// Rolls back to the backup taken at the start; the flag tells the backup service
				// whether any document was actually modified.
				backupService.UndoAndPop(fileWasModified);
				
				this.outputViewService.AddRow("\n  ---------------------- Done ----------------------\n" + 
					"  Encapsulate Field operation failed\n");
				this.outputViewService.ActivateOutputPanes(false);
			}
			catch(Exception exception)
			{
				// Any other failure is logged, reported in the output pane, and rolled back the
				// same way as a cancel.
				IHandledExceptionService handledExceptionService = 
						(IHandledExceptionService) 
						ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.LogExceptionHandler(exception);
				
				this.outputViewService.AddRow(
					String.Format(CultureInfo.CurrentCulture,
					"  error: {0}\n",
					exception.Message));
				backupService.UndoAndPop(fileWasModified);

				this.outputViewService.AddRow("\n  ---------------------- Done ----------------------\n" + 
					"  Encapsulate Field operation failed\n");
				this.outputViewService.ActivateOutputPanes(false);
			}
		}
		
		/// <summary>
		/// Applies Encapsulate Field to a project file directly in the editor control
		/// </summary> 
		public void RunForPreview(SyntaxEditor editor, IProjectFile projectFile, 
			RegionListDictionary regionList, Hashtable memberCheckedStates)
		{
			// Exceptions are logged and swallowed, so the editor may be left partly edited when
			// something fails.
			try
			{
				RegionCollection regionCollection = null;
				if(this.projectFileIdentifierList != null)
				{
					if(this.projectFileIdentifierList.Count > 0)
					{
						// Linear search for the sorted regions belonging to this file;
						// regionCollection stays null when the file is not listed.
						for(int i = 0; i < this.projectFileIdentifierList.Count; i++)
						{
							ProjectFileSortedRegions projectFileSortedRegions = 
								this.projectFileIdentifierList[i];
							if(projectFile.Equals(projectFileSortedRegions.ProjectFile))
							{
								regionCollection = projectFileSortedRegions.SortedRegions;
								break;
							}
						}
					}
				}
				
				// Only the file that declares the field gets the property inserted and the field
				// rewritten.
				bool containsFieldFile = projectFile.Equals(this.projectField.ProjectFile);
				if(containsFieldFile)
				{
					// Fills hasLocalPropertyIndex from whatever replacePropertyText holds at this
					// point; with the initial empty text it yields 0 or 1.
					this.CountPropertyDeclarationRows();
				}
				
				if(regionCollection != null)
				{
					if(regionCollection.Count > 0)
					{
						IRegion fieldRegion = this.projectField.DeclarationIdentifier.Region;
						// Walks from the last region to the first so each replacement leaves the
						// positions of earlier, not yet processed regions unchanged.
						for(int i = regionCollection.Count - 1; i >= 0; i--)
						{
							IRegion region = regionCollection[i];
							if(region != null)
							{
								// The field's own declaration identifier is never renamed, and
								// only regions marked true in memberCheckedStates are replaced;
								// regions without an entry are skipped.
								if(!region.Equals(fieldRegion) && memberCheckedStates != null)
								{
									if(memberCheckedStates[region] != null)
									{
										if((bool) memberCheckedStates[region])
										{
											if(containsFieldFile && !this.projectFileInserted)
											{
												// The first region met in this backward walk that
												// lies before the field triggers the property
												// insertion, which then lands below this region and
												// above the regions already replaced.
												if(region.CompareTo(this.projectField.Region) < 0)
												{
													int totalInsertedRow = 0;
													this.InserProjectFileDeclarationCommentHeader(
														editor, projectFile, ref totalInsertedRow);
													
													// The rows just inserted are passed, together with
													// the current index, so the helper can adjust the
													// positions recorded in regionList.
													SaveDocumentSyntaxEditorHelper.
														ShiftRegionLines(
														totalInsertedRow, i, regionList);
												}
											}

											SaveDocumentSyntaxEditorHelper.
												ReplaceTextInRegion(editor.Document, 
													this.projectProperty.Name, region.StartLine,
													region.StartColumn, region.EndLine, 
													region.EndColumn);
											
											// Column shift caused by the rename; for example a
											// field spanning columns 10 to 15 (5 characters)
											// renamed to a 9-character property gives 9 - 5 = 4.
											int columnMoveFrom =  
												this.projectProperty.Name.Length - 
												(region.EndColumn - region.StartColumn);
											
											// Only the recorded end column of the replaced region
											// grows by the shift; its start column is unchanged.
											regionList[region].EndColumn += columnMoveFrom;
											
											// Lets the helper move the recorded columns of other
											// identifiers on the same line by the same shift.
											SaveDocumentSyntaxEditorHelper.
												UpdateIdentifierColumn(
													region.StartLine, columnMoveFrom, region, 
													i, regionList);
										}
									}
								}
							}
						}
					}
				}

				// Covers a field file in which no checked reference lay above the field: the
				// property is inserted after the loop, and the rows are shifted starting from
				// index 0.
				if(!this.projectFileInserted & containsFieldFile)
				{
					int totalInsertedRow = 0;
					this.InserProjectFileDeclarationCommentHeader(
						editor, this.projectField.ProjectFile, ref totalInsertedRow);
					
					SaveDocumentSyntaxEditorHelper.
						ShiftRegionLines(
						totalInsertedRow, 0, regionList);
				}
			}
			catch(Exception exception)
			{
				IHandledExceptionService handledExceptionService = 
						(IHandledExceptionService) 
						ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.LogExceptionHandler(exception);
			}
		}
		#endregion
		
		#region private function(s)

		/// <summary>
		/// Preview-path insertion: reads the indentation before the field's declaration line,
		/// builds the property with that prefix, inserts it after the field, then rewrites the
		/// field, and returns how many rows were added.
		/// </summary>
		private void InserProjectFileDeclarationCommentHeader(SyntaxEditor editor, 
			IProjectFile projectFile, ref int totalRowInsertedInEditor)
		{
			Document doc = editor.Document;
			IRegion firstFieldLine = this.GetFirstFieldLineRegion();
			Position pos = new Position();
			pos.Set(firstFieldLine.StartLine - 1, 0);
			int newLineOffset = doc.GetOffsetFromPosition(pos);
			string propertyDup = doc.GetText(newLineOffset, firstFieldLine.StartColumn - 1);
			// Rebuilds replacePropertyText with the indentation prefix, replacing the text made in
			// Run or earlier calls.
			this.GenerateProperty(propertyDup);

			int line = 0;
			int col = 1;
			this.GetLineAndColumnPositionForField(ref line, ref col);
			
			// Counted before inserting, from the line breaks in the generated text, so the caller
			// can shift the regions that follow.
			totalRowInsertedInEditor = 
				SaveDocumentSyntaxEditorHelper.CountNewLines(
					this.replacePropertyText);
			SaveDocumentSyntaxEditorHelper.
				InsertTextAtPosition(editor.Document, this.replacePropertyText,
					line, col);

			// Marked before the field rewrite so later references are not handled as if the
			// property were still pending.
			projectFileInserted = true;
			bool topRowInserted = false;
			this.InsertTextInSyntaxEditor(editor, projectFile, propertyDup, 
				ref topRowInserted);
			// The field rewrite adds one more row only when it had to break the field out of a
			// shared declaration onto a new line.
			if(topRowInserted)
			{
				totalRowInsertedInEditor++;
			}
		}
		
		/// <summary>
		/// Live-document counterpart of the preview loop: replaces each reference with the property
		/// name, and inserts the property when the backward walk first reaches a reference above
		/// the field.
		/// </summary>
		private void IterateUpdateLocalReferences(
			IProjectFile projectFile, TextDocument doc, 
			RegionCollection regionCollection, ref bool fileWasModified)
		{
			IRegion fieldRegion = this.projectField.DeclarationIdentifier.Region;
			bool containsFieldFile = 
							projectFile.Equals(this.projectField.ProjectFile);
			if(containsFieldFile)
			{
				this.CountPropertyDeclarationRows();
			}
			
			TextPoint tp = null;
			EditPoint ep = null;
			EditPoint ep2 = null;
			try
			{
				tp = doc.StartPoint;
				ep = tp.CreateEditPoint();
				ep2 = tp.CreateEditPoint();
				// Regions are visited from last to first, for the same reason as in the preview
				// path: an edit never moves a region that has not been processed yet.
				for(int i = regionCollection.Count - 1; i >= 0; i--)
				{
					IRegion region = regionCollection[i];
					if(region != null)
					{
						if(!region.Equals(fieldRegion))
						{
							if(containsFieldFile & !this.projectFileInserted)
							{
								if(region.CompareTo(this.projectField.Region) < 0)
								{
									this.InserProjectFileDeclarationCommentHeader(
											projectFile, doc, ref fileWasModified);
									this.InsertTextInEditor(
											projectFile, doc, ref fileWasModified);
								}
							}

							int totalRowInsertedInEditor = 0;
							
							// References below the field are handled while the property is still
							// pending; its later insertion above them pushes them down by
							// hasLocalPropertyIndex rows, so that offset is added to the reported
							// line.
							if(containsFieldFile & !this.projectFileInserted)
							{
								totalRowInsertedInEditor = hasLocalPropertyIndex;
							}
							
							string outputText = String.Format(CultureInfo.CurrentCulture, 
								"  Replaced field identifier '{0}' with property name '{1}' ...\n",
								this.projectField.Name, this.projectProperty.Name);
							
							string taskListText = String.Format(CultureInfo.CurrentCulture, 
								"  Replaced field identifier '{0}' with property name '{1}' in file '{2}' at line {3}, col {4} ...",
								this.projectField.Name, this.projectProperty.Name,
								projectFile.FullName, (region.StartLine + totalRowInsertedInEditor).ToString(),
								region.StartColumn.ToString());
								
							this.processedFiles.Add(OutputViewService.PrepareOutputText(outputText, 
								projectFile.FullName, 
								region.StartLine + totalRowInsertedInEditor, region.StartColumn));
							
							this.outputViewService.AddRowWithForceTaskList(
								taskListText, projectFile.FullName, 
								region.StartLine + totalRowInsertedInEditor);
								
							// Edit points take 1-based line and character offsets, matching the
							// region coordinates.
							ep.MoveToLineAndOffset(region.StartLine, region.StartColumn);
							ep2.MoveToLineAndOffset(region.EndLine, region.EndColumn);
							
							// The identifier span is deleted and the property name inserted at the
							// start point, which performs the rename in place.
							this.ambienceAddInService.DeleteRegionInTextDocument(ep, ep2);

							if(!fileWasModified)
							{
								fileWasModified = true;
							}
							
							this.ambienceAddInService.InsertTextInTextDocument(ep, 
									this.projectProperty.Name);
						}
					}
				}
			}
			finally
			{
				MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref ep);
				MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref ep2);
				MemoryUtil.ReleaseComObject<EnvDTE.TextPoint>(ref tp);
			}
		}
		
		/// <summary>
		/// Live-document property insertion: reports it, inserts replacePropertyText at the end of
		/// the field's declaration group, then indents and formats the inserted span.
		/// </summary>
		private void InserProjectFileDeclarationCommentHeader(
			IProjectFile projectFile, TextDocument textDocument, 
			ref bool fileWasModified)
		{
			EnvDTE.TextPoint tp = null;
			EnvDTE.EditPoint ep = null;
			EnvDTE.EditPoint ep2 = null;
			
			try
			{
				tp = textDocument.StartPoint;
				ep = tp.CreateEditPoint();
				ep2 = tp.CreateEditPoint();
				
				int line = 0;
				int col = 1;
				this.GetLineAndColumnPositionForField(ref line, ref col);
				
				string outputText = String.Format(CultureInfo.CurrentCulture, 
					"  Inserted new property '{0}' ...\n", 
					this.projectProperty.Name);
				
				string taskListText = String.Format(CultureInfo.CurrentCulture, 
					"  Inserted new property '{0}' in file '{1}' at line {2} ...", 
					this.projectProperty.Name, projectFile.FullName, (line + 2).ToString());
					
				this.processedFiles.Add(OutputViewService.PrepareOutputText(outputText, 
					projectFile.FullName, line + 2, 1));
				
				this.outputViewService.AddRowWithForceTaskList(
					taskListText, projectFile.FullName, line + 2);
						
				// Both points start at the insertion position; ep2 is used for the insertion and
				// ep marks the start of the span formatted afterwards.
				ep.MoveToLineAndOffset(line, col);
				ep2.MoveToLineAndOffset(line, col);

				if(!fileWasModified)
				{
					fileWasModified = true;
				}
				
				this.ambienceAddInService.InsertTextInTextDocument(
					ep2, this.replacePropertyText);
				ep.Indent();
				ep.StartOfLine();
				this.ambienceAddInService.FormatRegionInTextDocument(ep, ep2);
			}
			finally
			{
				// Set in finally, so even a failed insertion counts as done and no second
				// insertion is attempted.
				this.projectFileInserted = true;
				MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref ep);
				MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref ep2);
				MemoryUtil.ReleaseComObject<EnvDTE.TextPoint>(ref tp);
			}
		}
		
		/// <summary>
		/// Produces source text for a private copy of the field: a virtual field is built from the
		/// original's data, its access modifiers are cleared and Private is set, then the ambience
		/// turns it into text.
		/// </summary>
		private string GetLocalFieldValue(IAmbience ambience)
		{
			IField field = 
					((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).
					CreateVirtualField(this.projectField.Region.Clone(), 
						this.projectField.ProjectFile, this.projectField.Parent,
						this.projectField.Modifiers, this.projectField.ReturnType, 
						this.projectField.FullyQualifiedName, this.projectField.InitExpression);

			// XOR clears a bit only because each check confirms it is set; the protected-internal
			// case comes before the single Internal and Protected checks so both bits are cleared
			// together.
			if(field.IsPublic)
			{
				field.Modifiers ^= MemberModifiers.Public;
			}
			else if(field.IsProtectedInternal)
			{
				field.Modifiers ^= 
					MemberModifiers.Protected | MemberModifiers.Internal;
			}
			else if(field.IsInternal)
			{
				field.Modifiers ^= MemberModifiers.Internal;
			}
			else if(field.IsProtected)
			{
				field.Modifiers ^= MemberModifiers.Protected;
			}
			
			// For example a public static field leaves this block as private static, keeping its
			// type, name and initializer.
			field.Modifiers |= MemberModifiers.Private;
			
			return ambience.Convert(field);
		}
		
		/// <summary>
		/// Preview-path field rewrite: removes the field's span, picks where the private copy goes,
		/// and inserts the indentation, the private declaration, the comment token and the fixed
		/// suffix.
		/// </summary>
		private void InsertTextInSyntaxEditor(SyntaxEditor editor, IProjectFile projectFile,
			string fieldData, ref bool fileWasModified)
		{
			if(this.fieldPropertyRegion != null)
			{
				FieldCollection localUpdateFieldList = 
					((IClassInterface)this.projectField.Parent).Fields;
				int localFieldCount = localUpdateFieldList.Count;
				IAmbience ambience = AmbienceService.CurrentAmbience(projectFile);
					
				string localProjectFieldValue = GetLocalFieldValue(ambience);
				
				Document document = editor.Document;
				
				SaveDocumentSyntaxEditorHelper.
					DeleteTextInRegion(document, this.fieldPropertyRegion.StartLine, 
						this.fieldPropertyRegion.StartColumn, this.fieldPropertyRegion.EndLine, 
						this.fieldPropertyRegion.EndColumn);
					
				// Advances over following fields that start on the line where the field ends; i
				// stays at the field's index when there are none.
				int i = this.localUpdateFieldIndex;
				for(; i < localFieldCount - 1; i++)
				{
					if(localUpdateFieldList[i + 1].Region.StartLine !=
						this.projectField.Region.EndLine)
					{
						break;
					}
				}
				
				int startLine = this.fieldPropertyRegion.StartLine;
				int startColumn = this.fieldPropertyRegion.StartColumn;
				// When such fields exist and the last one ends on another line, the private copy
				// is placed at that field's end instead of at the removed span.
				if(i != this.localUpdateFieldIndex)
				{
					if(localUpdateFieldList[i].
						Region.EndLine != this.projectField.Region.EndLine)
					{
						startLine = localUpdateFieldList[i].Region.EndLine;
						startColumn =localUpdateFieldList[i].Region.EndColumn;
					}
				}
				// Converts the 1-based region start to a 0-based offset for the selection before
				// moving the caret.
				editor.SelectedView.Selection.StartOffset = 
					document.ConvertPositionToOffset(new Position(startLine - 1, startColumn - 1));
					
				// A field cut from a shared declaration gets a fresh line after the current line;
				// otherwise the copy goes at the start of the current line.
				if(this.containsPropertyRegion)
				{
					editor.SelectedView.RaiseEditCommand(new MoveToLineEndCommand());
					document.ReplaceText(InsertModificationType, 
						editor.SelectedView.Selection.StartOffset, 0, Environment.NewLine);
					
					fileWasModified = true;
				}
				else
				{
					editor.SelectedView.RaiseEditCommand(new MoveToLineStartCommand());
				}
				
				document.ReplaceText(InsertModificationType, 
					editor.SelectedView.Selection.StartOffset, 0,
					string.Concat(fieldData, localProjectFieldValue, " ", 
						ambience.ConvertToComment(), RequiredPostfix));
			}
		}
		
		/// <summary>
		/// Live-document field rewrite; like the preview version, but following fields are grouped
		/// with IsFieldDependent, and the inserted text is indented and formatted.
		/// </summary>
		private void InsertTextInEditor(IProjectFile projectFile, 
			TextDocument textDocument, ref bool fileWasModified)
		{
			if(this.fieldPropertyRegion != null)
			{
				FieldCollection localUpdateFieldList =
					((IClassInterface)this.projectField.Parent).Fields;
				int localFieldCount = localUpdateFieldList.Count;
				
				IAmbience ambience = AmbienceService.CurrentAmbience(projectFile);
					
				string localProjectFieldValue = this.GetLocalFieldValue(ambience);
				
				EnvDTE.TextPoint tp = null;
				EnvDTE.EditPoint ep = null;
				EnvDTE.EditPoint ep2 = null;
				EnvDTE.EditPoint ep3 = null;
				
				try
				{
					tp = textDocument.StartPoint;
					ep = tp.CreateEditPoint();
					ep2 = tp.CreateEditPoint();
					ep3 = tp.CreateEditPoint();
				
					// ep and ep2 bound the span to delete, and ep3 starts at its end as the
					// insertion anchor.
					ep.MoveToLineAndOffset(this.fieldPropertyRegion.StartLine,
						this.fieldPropertyRegion.StartColumn);
					ep2.MoveToLineAndOffset(this.fieldPropertyRegion.EndLine,
						this.fieldPropertyRegion.EndColumn);
					ep3.MoveToPoint(ep2);
					
					// Extends over following fields that share the field's declaration; i ends on
					// the last one, or stays at the field's own index.
					int i = this.localUpdateFieldIndex;
					for(; i < localFieldCount - 1; i++)
					{
						IField nextField = localUpdateFieldList[i + 1];
						if(!this.IsFieldDependent(this.projectField, nextField))
						{
							break;
						}
					}
					
					if(i != this.localUpdateFieldIndex)
					{
						if(localUpdateFieldList[i].Region.EndLine !=
							this.projectField.Region.EndLine)
						{
							ep3.MoveToLineAndOffset(localUpdateFieldList[i].Region.EndLine,
								localUpdateFieldList[i].Region.EndColumn);
						}
					}
				
					// The span is deleted first, then ep2 moves to the anchor in ep3, where the
					// private copy is written.
					this.ambienceAddInService.DeleteRegionInTextDocument(ep, ep2);
					ep2.MoveToPoint(ep3);
					
					// A field split out of a shared declaration is written on a new indented line;
					// otherwise it goes at the start of the anchor's line.
					if(this.containsPropertyRegion)
					{
						ep2.Indent();
						this.ambienceAddInService.InsertTextInTextDocument(ep2, 
							Environment.NewLine);
					}
					else
					{
						ep2.StartOfLine();
					}
					
					// ep keeps the start of the new text so the whole inserted declaration can be
					// formatted afterwards.
					ep.MoveToPoint(ep2);

					this.ambienceAddInService.InsertTextInTextDocument(ep2, 
						localProjectFieldValue);
					this.ambienceAddInService.InsertTextInTextDocument(ep2, " ");
					this.ambienceAddInService.InsertTextInTextDocument(ep2, 
						ambience.ConvertToComment());
					this.ambienceAddInService.InsertTextInTextDocument(ep2, 
						RequiredPostfix);
					this.ambienceAddInService.FormatRegionInTextDocument(ep, ep2);
				}
				finally
				{
					MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref ep);
					MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref ep2);
					MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref ep3);
					MemoryUtil.ReleaseComObject<EnvDTE.TextPoint>(ref tp);
				}
			}
		}

		/// <summary>
		/// Returns the region of the earliest field starting on the same line as this field; for
		/// int a, b, c; on one line, c's call returns a's region, and a field with no such
		/// predecessor returns its own declaration region.
		/// </summary>
		private IRegion GetFirstFieldLineRegion()
		{
			IRegion field = this.projectField.DeclarationRegion;
			FieldCollection fieldRegionCollection = 
				((IClassInterface)this.projectField.Parent).Fields;
			
			int localFieldIndex = fieldRegionCollection.IndexOf(this.projectField);
			
			if(localFieldIndex > 0)
			{
				IField prevField = fieldRegionCollection[--localFieldIndex];
				while(prevField.Region.StartLine == this.projectField.Region.StartLine)
				{
					field = prevField.Region;
					
					if(localFieldIndex > 0)
					{
						prevField = fieldRegionCollection[--localFieldIndex];
					}
					else
					{
						break;
					}
				}
			}
			
			return field;
		}
		
		/// <summary>
		/// Finds where the property goes: the end of the field, moved on to the end of each
		/// following field that shares its declaration.
		/// </summary>
		private void GetLineAndColumnPositionForField(ref int line, ref int col)
		{
			IRegion fieldRegion = this.projectField.Region;
			
			FieldCollection fieldRegionCollection = 
				((IClassInterface)this.projectField.Parent).Fields;
			
			int localFieldIndex = fieldRegionCollection.IndexOf(this.projectField);
			
			line = this.projectField.Region.EndLine;
			col = this.projectField.Region.EndColumn;
			
			// A field missing from its parent's list keeps its own end position.
			if(localFieldIndex == -1)
			{
				return;
			}
			
			if(localFieldIndex < fieldRegionCollection.Count - 1)
			{
				IField nextField = fieldRegionCollection[++localFieldIndex];
				while(this.IsFieldDependent(this.projectField, nextField))
				{
					line = nextField.Region.EndLine;
					col = nextField.Region.EndColumn;
					
					if(localFieldIndex < fieldRegionCollection.Count - 1)
					{
						nextField = fieldRegionCollection[++localFieldIndex];
					}
					else
					{
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Treats two fields as one declaration group when the first declaration identifier of each
		/// field's type has the same region; if either has no such identifier, they are not
		/// grouped.
		/// </summary>
		private bool IsFieldDependent(IField srcParent, IField dstSib)
		{
			IRegion returnType = null;
			
			IReturnType returnType1 = srcParent.ReturnType;
			IReturnType returnType2 = dstSib.ReturnType;
			
			if(returnType1.DeclarationIdentifiers != null)
			{
				if(returnType1.DeclarationIdentifiers.Count > 0)
				{
					returnType = returnType1.DeclarationIdentifiers.FirstItem.Region;
				}
			}
			
			if(returnType != null)
			{
				if(returnType2.DeclarationIdentifiers != null)
				{
					if(returnType2.DeclarationIdentifiers.Count > 0)
					{
						if(returnType.CompareTo(
							returnType2.DeclarationIdentifiers.FirstItem.Region) == 0)
						{
							return true;
						}
					}
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Counts line breaks in replacePropertyText and adds one more when a shared declaration
		/// forces an extra line, storing the total as hasLocalPropertyIndex.
		/// </summary>
		private void CountPropertyDeclarationRows()
		{
			int rowCount = 0;
			int startIndex = 0;
			int index = this.replacePropertyText.IndexOf(Environment.NewLine, startIndex);
			while(index >= 0)
			{
				// Moving one character past the match start keeps the search from finding the same
				// line break again.
				index++;
				index = this.replacePropertyText.IndexOf(Environment.NewLine, index);
				rowCount++;
			}
			
			// For example, generated text with two leading line breaks and seven more inside the
			// property gives 9, or 10 when the field is split from a shared declaration.
			this.hasLocalPropertyIndex = rowCount + (this.containsPropertyRegion ? 1 : 0);
		}
		
		/// <summary>
		/// Computes fieldPropertyRegion and containsPropertyRegion from the field's position among
		/// its siblings; private fields are skipped and keep a null region.
		/// </summary>
		private void GetLocalFieldPropertyRegion()
		{
			if(!this.projectField.IsPrivate)
			{
				// Default span runs from column 1 of the identifier's line to the end of the
				// field, so the whole declaration is removed.
				this.fieldPropertyRegion = this.projectField.DeclarationIdentifier.Region.Clone();
				this.fieldPropertyRegion.StartColumn = 1;
				this.fieldPropertyRegion.EndLine = this.projectField.Region.EndLine;
				this.fieldPropertyRegion.EndColumn = this.projectField.Region.EndColumn;
				
				FieldCollection localUpdateFieldList = 
					((IClassInterface)this.projectField.Parent).Fields;
				int localFieldCount = localUpdateFieldList.Count;
				
				this.localUpdateFieldIndex = 
					localUpdateFieldList.IndexOf(this.projectField);
				
				// If it is the first field of a list
				if(this.localUpdateFieldIndex == 0 && localFieldCount > 1)
				{
					// First field sharing a declaration with the next one: the span runs from this
					// identifier up to the next identifier, cutting out only this field's part.
					if(this.IsFieldDependent(this.projectField, 
						localUpdateFieldList[this.localUpdateFieldIndex + 1]))
					{
						this.containsPropertyRegion = true;
						
						this.fieldPropertyRegion.StartLine = 
							this.projectField.DeclarationIdentifier.Region.StartLine;
						this.fieldPropertyRegion.StartColumn = 
							this.projectField.DeclarationIdentifier.Region.StartColumn;
						this.fieldPropertyRegion.EndLine = 
							localUpdateFieldList[this.localUpdateFieldIndex + 1].
							DeclarationIdentifier.Region.StartLine;
						this.fieldPropertyRegion.EndColumn = 
							localUpdateFieldList[this.localUpdateFieldIndex + 1].
							DeclarationIdentifier.Region.StartColumn;
						
						return;
					}
				}
				// If it is somewhere in the middle
				else if(this.localUpdateFieldIndex > 0 && 
					this.localUpdateFieldIndex < localFieldCount - 1)
				{
					// Check with previous field
					if(this.IsFieldDependent(this.projectField, 
						localUpdateFieldList[this.localUpdateFieldIndex - 1]))
					{
						// Grouped with the previous field: the span runs from the previous field's
						// end to this field's end.
						this.containsPropertyRegion = true;
						
						this.fieldPropertyRegion.StartLine = 
							localUpdateFieldList[this.localUpdateFieldIndex - 1].
							Region.EndLine;
						this.fieldPropertyRegion.StartColumn = 
							localUpdateFieldList[this.localUpdateFieldIndex - 1].
							Region.EndColumn;
						this.fieldPropertyRegion.EndLine = 
							this.projectField.Region.EndLine;
						this.fieldPropertyRegion.EndColumn = 
							this.projectField.Region.EndColumn;
					}
					
					// Check with next field
					if(this.IsFieldDependent(this.projectField, 
						localUpdateFieldList[this.localUpdateFieldIndex + 1]))
					{
						// Grouped with the next field as well: that overrides the span above so it
						// runs from this identifier to the next identifier.
						this.containsPropertyRegion = true;
						this.fieldPropertyRegion.StartLine = 
							this.projectField.DeclarationIdentifier.Region.StartLine;

						this.fieldPropertyRegion.StartColumn = 
							this.projectField.DeclarationIdentifier.Region.StartColumn;
						this.fieldPropertyRegion.EndLine = 
							localUpdateFieldList[this.localUpdateFieldIndex + 1].
							DeclarationIdentifier.Region.StartLine;
						this.fieldPropertyRegion.EndColumn = 
							localUpdateFieldList[this.localUpdateFieldIndex + 1].
							DeclarationIdentifier.Region.StartColumn;
						return;
					}
					else if(this.containsPropertyRegion)
					{
						// When grouped only with the previous field and the project is C#, the
						// span ends at the initializer, or at the identifier when there is none.
						if(this.projectField.ProjectFile.Project.Language.
							Equals(ProjectLanguage.CSharp))
						{
							if(this.projectField.InitExpression != null)
							{
								this.fieldPropertyRegion.EndColumn =
									this.projectField.InitExpression.Region.EndColumn;
							}
							else
							{
								this.fieldPropertyRegion.EndColumn =
									this.projectField.DeclarationIdentifier.Region.EndColumn;
							}
							
							return;
						}
					}
				}
				// If it is the last field of a list and we have more 
				//than 1 member in the list
				else if(this.localUpdateFieldIndex == localFieldCount - 1
					&& localFieldCount > 1)
				{
					// Check with previous field
					if(this.IsFieldDependent(this.projectField, 
						localUpdateFieldList[this.localUpdateFieldIndex - 1]))
					{
						// Last field grouped with the previous one: the span starts at the
						// previous field's end.
						this.containsPropertyRegion = true;
						
						this.fieldPropertyRegion.StartLine = 
							localUpdateFieldList[this.localUpdateFieldIndex - 1].
							Region.EndLine;
						this.fieldPropertyRegion.StartColumn = 
							localUpdateFieldList[this.localUpdateFieldIndex - 1].
							Region.EndColumn;
					}
					
					// The span is then cut back to end at the initializer, or at the identifier
					// when there is none.
					if(this.containsPropertyRegion)
					{
						if(this.projectField.InitExpression != null)
						{
							this.fieldPropertyRegion.EndLine =
								this.projectField.InitExpression.Region.EndLine;
							this.fieldPropertyRegion.EndColumn =
								this.projectField.InitExpression.Region.EndColumn;
						}
						else
						{
							this.fieldPropertyRegion.EndLine =
								this.projectField.DeclarationIdentifier.
								Region.EndLine;
							this.fieldPropertyRegion.EndColumn =
								this.projectField.DeclarationIdentifier.
								Region.EndColumn;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Asks the file's ambience to turn the field into property source, using dupText as the
		/// prefix, and prepends two line breaks so the property follows the field after a blank
		/// line.
		/// </summary>
		private void GenerateProperty(string dupText)
		{
			AmbienceReflectionDecorator ambience = AmbienceService.CurrentAmbience(
								this.projectField.ProjectFile);
			string membersModifierPrefix;
			membersModifierPrefix =
				ambience.ConvertFieldToProperty(
				this.projectField.Name, this.projectField,
				this.projectProperty, dupText);

			this.replacePropertyText = 
				string.Concat(Environment.NewLine, Environment.NewLine, 
				membersModifierPrefix);
		}
		#endregion
		

		/// <summary>
		/// References are cleared only on explicit disposal, after the base class has disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				base.Dispose(disposing);

				this.projectField = null;
				this.projectFileIdentifierList = null;
				this.ambienceAddInService = null;
				this.outputViewService = null;
				this.processedFiles = null;
			}
		}
		#endregion
	}
}

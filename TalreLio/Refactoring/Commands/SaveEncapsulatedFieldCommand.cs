/*
 * Encapsulates a field as a property by rewriting source text. It builds the property text,
 * replaces each usage region with the property name, inserts the property after the field (or
 * after the run of fields sharing its declaration), and re-emits the field as a private
 * declaration ending in a comment marker. Run edits open IDE text documents through EnvDTE edit
 * points, then reparses and logs each change. RunForPreview applies the same edits to a
 * SyntaxEditor document. Both rely on state that PreProcessRun fixes at construction, and on
 * fieldMovedAlready, which makes the property insertion and field move happen only once per
 * command.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;

using ActiproSoftware.SyntaxEditor;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Commands;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;
using TalreLio.Refactoring.Utils;

namespace TalreLio.Refactoring.Commands
{
	public sealed class SaveEncapsulatedFieldCommand : AbstractCommand
	{
		#region Fields

		#region Constants

		/// <summary>
		/// Appended after the ambience's comment-start text on the re-emitted field line, so the
		/// moved declaration carries a recognisable trailing line comment.
		/// </summary>
		private const string END_OF_LINE_IDENTIFIER = " ENCAPSULATE FIELD BY CODEIT.ONCE";

		#endregion

		#region Variables

		/// <summary>
		/// Sorted usage regions for each project file. When null or empty, only the property
		/// insertion and field move in the field's own file are performed.
		/// </summary>
		private ProjectFileSortedRegionsDictionary projectFileIdentifierList = null;

		private IField field = null;
		private IProperty property = null;
		private bool updateLocalReferences = false;

		/// <summary>
		/// Becomes true once the property has been inserted and the field pushed. The usage loops
		/// and the final step of Run or RunForPreview check it so the move is not repeated.
		/// </summary>
		private bool fieldMovedAlready = false;

		/// <summary>
		/// Position of the field in its parent's Fields collection. It is set only by PreProcessRun
		/// and stays -1 for private fields, because that method returns before assigning it.
		/// </summary>
		private int currentFieldIndex = -1;
		/// <summary>
		/// True when PreProcessRun finds the field adjacent to a neighbouring field (IsAdjacent).
		/// The re-emitted field then needs a line break of its own, and the line delta grows by
		/// one.
		/// </summary>
		private bool writeFieldEndCommentLine = false;

		/// <summary>
		/// Text span deleted when the field is re-emitted. It stays null for private fields, which
		/// turns both PushFieldBeforeItsProperty methods into no-ops.
		/// </summary>
		private IRegion fieldDeclarationRegionForLineComment = null;

		/// <summary>
		/// Formatted output rows collected while editing and flushed to the output view at the end
		/// of a successful Run.
		/// </summary>
		private StringCollection identifierList = new StringCollection();

		/// <summary>
		/// Property text produced by CreateFieldNewText, always prefixed by two line breaks so the
		/// property starts after a blank line.
		/// </summary>
		private string fieldNewTextText = string.Empty;

		private IAmbienceAddInService ambienceAddInService = null;
		private OutputViewService outputViewService = null;

		/// <summary>
		/// Lines the property insertion adds, plus one when writeFieldEndCommentLine is set. It
		/// offsets the reported line of usages below the field that are replaced before the
		/// property is inserted above them.
		/// </summary>
		private int fieldEndCommentLineDeltaPosition = 0;

		#endregion

		#endregion

		#region Constructors and destructor

		/// <summary>
		/// Runs PreProcessRun last, so the deletion region and the adjacency decisions come from
		/// the parsed model as it was before any edit.
		/// </summary>
		public SaveEncapsulatedFieldCommand(IField field, IProperty property, bool updateLocalReferences,
			ProjectFileSortedRegionsDictionary projectFileIdentifierList)
		{
			this.field = field;
			this.property = property;
			this.updateLocalReferences = updateLocalReferences;
			this.projectFileIdentifierList = projectFileIdentifierList;

			ambienceAddInService =
				(IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
			outputViewService = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));

			PreProcessRun();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Backs up, replaces usages file by file, then inserts the property and moves the field if
		/// no earlier step did. Any exception triggers UndoAndPop and a failure message in the
		/// output view.
		/// </summary>
		public override void Run()
		{
			outputViewService.Clear();
			outputViewService.AddRow("  ------ Encapsulate Field operation started: ------\n\n");

			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			IProjectFile projectFileOfExecution = field.ProjectFile;

			// yes, we do the backup only to minimize risk factor
			// because we use our code alltogether/mixed with other refactoring services
			IBackupService backupService = (IBackupService)ServiceManager.Services.GetService(typeof(IBackupService));
			// The backup is taken before any edit, so UndoAndPop in either catch block can restore
			// every file listed in projectFileIdentifierList.
			backupService.Backup(projectFileOfExecution, projectFileIdentifierList, HistoryItemOperation.EncapsulateField);

			IAmbienceAddInService ambienceAddInService =
				(IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
			EnvDTE.TextDocument textDocument = null;

			IUndoContextService undoContextService =
				(IUndoContextService)ServiceManager.Services.GetService(typeof(IUndoContextService));
			bool reparsingNecessary = false;
			try
			{
				// Builds the property text without indentation for the IDE path;
				// FormatRegionInTextDocument indents it after insertion.
				CreateFieldNewText(String.Empty);

				// means we have file cascades, like 2 files forming a partial class and encapsulate field is invoked
				// in a common identifier
				if (projectFileIdentifierList != null)
				{
					if (projectFileIdentifierList.Count > 0)
					{
						int fileCount = projectFileIdentifierList.Count;
						for (int i = 0; i < fileCount; ++i)
						{
							ProjectFileSortedRegions projectFileSortedRegions = projectFileIdentifierList[i];
							IProjectFile projectFile = projectFileSortedRegions.ProjectFile;
							RegionCollection sortedRegions = projectFileSortedRegions.SortedRegions;

							if (sortedRegions != null)
							{
								if (sortedRegions.Count > 0)
								{
									// Files that are not open as a text document get null here and
									// are skipped without any change.
									textDocument = SaveDocumentIDEHelperDecorator.GetOpenedTextDocument(projectFile);
									if (textDocument != null)
									{
										PerformProjectFileVariableMemberEncapsulationInIDE(projectFile, textDocument,
											sortedRegions, ref reparsingNecessary);
										if (reparsingNecessary)
										{
											try
											{
												// Registers the edited file with the undo context
												// and reparses it so the code model reflects the new
												// text. Parse errors are only logged, and the loop
												// goes on to the next file.
												undoContextService.AddFile(projectFile);
												IParseInformation parseInformation = parserService.ParseFile(projectFile);
											}
											catch (ParserException pe)
											{
												IHandledExceptionService handledExceptionService =
													(IHandledExceptionService)ServiceManager.Services.GetService(
														typeof(IHandledExceptionService));
												handledExceptionService.LogExceptionHandler(pe);
											}
										}

										// The COM reference is released after each file, so
										// textDocument can be reused for the next file or for the
										// final step.
										MemoryUtil.ReleaseComObject(ref textDocument);
									}
								}
							}
						}
					}
				}

				// Reached with fieldMovedAlready still false when no usage above the field was
				// replaced in its file. The property is inserted below the field first, so the
				// coordinates of the field span above it stay valid for the deletion that follows.
				if (fieldMovedAlready == false)
				{
					textDocument = ambienceAddInService.GetTextDocument(projectFileOfExecution);
					InsertPropertyInIDE(projectFileOfExecution, textDocument, ref reparsingNecessary);
					PushFieldBeforeItsPropertyInIDE(projectFileOfExecution, textDocument, ref reparsingNecessary);
					MemoryUtil.ReleaseComObject(ref textDocument);

					if (reparsingNecessary)
					{
						try
						{
							undoContextService.AddFile(projectFileOfExecution);
							IParseInformation parseInformation = parserService.ParseFile(projectFileOfExecution);
						}
						catch (ParserException pe)
						{
							IHandledExceptionService handledExceptionService =
								(IHandledExceptionService)ServiceManager.Services.GetService(
									typeof(IHandledExceptionService));
							handledExceptionService.LogExceptionHandler(pe);
						}
					}
				}

				// Results are written only after every edit succeeds. The catch blocks below write
				// warning or error rows instead.
				outputViewService.FlushOutputText(identifierList);
				outputViewService.AddRow(
					"\n  ---------------------- Done ----------------------\n  Encapsulate Field operation was done successfully.\n");
				outputViewService.ActivateOutputPanes(true);
			}
			catch (SaveCanceledException sce)
			{
				IMessageService messageService =
					(IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
				messageService.ShowExclamation(sce.Message, Constants.ApplicationName);

				outputViewService.AddRow(String.Format(CultureInfo.CurrentCulture, "  warning: {0}\n", sce.Message));
				backupService.UndoAndPop(reparsingNecessary);

				outputViewService.AddRow("\n  ---------------------- Done ----------------------\n  Encapsulate Field operation failed\n");
				outputViewService.ActivateOutputPanes(false);
			}
			catch (Exception X)
			{
				IHandledExceptionService handledExceptionService =
					(IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.LogExceptionHandler(X);

				outputViewService.AddRow(String.Format(CultureInfo.CurrentCulture, "  error: {0}\n", X.Message));
				backupService.UndoAndPop(reparsingNecessary);

				outputViewService.AddRow("\n  ---------------------- Done ----------------------\n  Encapsulate Field operation failed\n");
				outputViewService.ActivateOutputPanes(false);
			}
		}

		/// <summary>
		/// Preview counterpart of Run for a single file. regionList maps each usage region to
		/// mutable coordinates adjusted as text shifts. Only regions whose entry in
		/// memberCheckedStates is true are replaced, and a null map means none are. Exceptions are
		/// logged and swallowed.
		/// </summary>
		public void RunForPreview(ActiproSoftware.SyntaxEditor.SyntaxEditor editor, IProjectFile projectFile,
			RegionListDictionary regionList, Hashtable memberCheckedStates)
		{
			try
			{
				RegionCollection sortedRegions = null;

				// means we have file cascades, like 2 files forming a partial class and encapsulate field is invoked
				// in a common identifier
				if (projectFileIdentifierList != null)
				{
					if (projectFileIdentifierList.Count > 0)
					{
						int count = projectFileIdentifierList.Count;
						for (int i = 0; i < count; ++i)
						{
							ProjectFileSortedRegions projectFileSortedRegions = projectFileIdentifierList[i];
							// Picks the first entry whose project file equals the previewed one;
							// sortedRegions stays null if none matches.
							if (Object.Equals(projectFile, projectFileSortedRegions.ProjectFile))
							{
								sortedRegions = projectFileSortedRegions.SortedRegions;
								break;
							}
						}
					}
				}

				bool isCurrentIdentifierFile = Object.Equals(projectFile, field.ProjectFile);

				if (isCurrentIdentifierFile)
				{
					// we run CalculateFieldEndCommentLineDeltaPostion firstly, because it MUST be run 
					// always, no matter if the property encapsulation name is bigger or smaller, and MUST
					// be run before other regions decisions to write the fieldEndCommentLine in the text
					// editor
					CalculateFieldEndCommentLineDeltaPostion();
				}

				if (sortedRegions != null)
				{
					if (sortedRegions.Count > 0)
					{
						// The declaration identifier is skipped below, because the field itself is
						// rewritten by the move, not by renaming.
						IRegion fieldDeclarationRegion = field.DeclarationIdentifier.Region;

						// perform region operation from bottom to top so potential error of position of the 
						// text change, is minimized
						for (int i = sortedRegions.Count - 1; i >= 0; --i)
						{
							IRegion region = sortedRegions[i];
							if (region != null)
							{
								if (Object.Equals(region, fieldDeclarationRegion) == false) // no other occurences of the current field
								{
									if (memberCheckedStates != null)
									{
										if (memberCheckedStates[region] != null)
										{
											if ((bool)memberCheckedStates[region])
											{
												int fieldEndCommentLineDeltaColumn;
												if (isCurrentIdentifierFile && fieldMovedAlready == false)
												{
													// The first checked region above the field, met
													// while walking upward, triggers the move before
													// text above the field changes. The line count the
													// move inserts then shifts the regionList entries
													// from index i.
													if (region.CompareTo(field.Region) < 0)
													{
														fieldEndCommentLineDeltaColumn = 0;
														PushFieldBeforeItsPropertyInEditor(editor, projectFile,
															ref fieldEndCommentLineDeltaColumn);
														SaveDocumentSyntaxEditorHelper.ShiftRegionLines(
															fieldEndCommentLineDeltaColumn, i, regionList);
													}
												}

												// Uses the region's own coordinates; the walk runs
												// from the bottom up, so edits already made lie
												// below this region and do not move it.
												SaveDocumentSyntaxEditorHelper.ReplaceTextInRegion(editor.Document,
													property.Name, region.StartLine, region.StartColumn, region.EndLine,
													region.EndColumn);

												// For example, the property Name (4 characters)
												// replacing a field name spanning columns 10 to 15
												// gives delta 4 - 5 = -1. The end column stored in
												// regionList then shrinks by one before the delta is
												// passed on with the line and index.
												int delta = property.Name.Length - (region.EndColumn - region.StartColumn);
												regionList[region].EndColumn += delta;

												SaveDocumentSyntaxEditorHelper.UpdateIdentifierColumn(region.StartLine, delta,
													region, i, regionList);
											}
										}
									}
								}
							}
						}
					}
				}

				// If no checked region above the field caused the move, it is done here, and the
				// inserted line count shifts regionList from index 0.
				if (fieldMovedAlready == false)
				{
					if (isCurrentIdentifierFile)
					{
						int fieldEndCommentLineDeltaColumn = 0;
						PushFieldBeforeItsPropertyInEditor(editor, field.ProjectFile, ref fieldEndCommentLineDeltaColumn);
						SaveDocumentSyntaxEditorHelper.ShiftRegionLines(
							fieldEndCommentLineDeltaColumn, 0, regionList);
					}
				}
			}
			catch (Exception X)
			{
				IHandledExceptionService handledExceptionService =
					(IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.LogExceptionHandler(X);
			}
		}

		/// <summary>
		/// Takes the indentation of the field's line, builds the property text with it, and inserts
		/// that text after the field group. It then sets fieldMovedAlready and re-emits the field
		/// through the overload. The ref result is the number of line breaks inserted, plus one if
		/// the overload added a line feed.
		/// </summary>
		private void PushFieldBeforeItsPropertyInEditor(ActiproSoftware.SyntaxEditor.SyntaxEditor editor,
			IProjectFile projectFile, ref int fieldEndCommentLineDeltaColumn)
		{
			Document document = editor.Document;
			IRegion fieldDeclarationRegion = TakeAccountOfFieldsDeclaredInOneLine();

			Position position = new Position();
			// Position is zero-based, hence StartLine - 1. With StartColumn 9, the 8 characters
			// before the declaration are read as indentation.
			position.Set(fieldDeclarationRegion.StartLine - 1, 0);
			int offset = document.ConvertPositionToOffset(position);
			string ws = document.GetText(offset, fieldDeclarationRegion.StartColumn - 1);
			// replace a field identifier with the new property name
			CreateFieldNewText(ws);

			int insertOffset = 0;
			int insertLineIndex = 1;
			// Despite their names, the first ref receives the end line and the second the end
			// column of the insertion point.
			GetPropertyInsertionLocation(ref insertOffset, ref insertLineIndex);

			fieldEndCommentLineDeltaColumn = SaveDocumentSyntaxEditorHelper.CountLineBreaks(
				fieldNewTextText);

			SaveDocumentSyntaxEditorHelper.InsertTextAtLineColumn(editor.Document, fieldNewTextText, insertOffset,
				insertLineIndex);

			fieldMovedAlready = true;

			bool resolved = false;
			PushFieldBeforeItsPropertyInEditor(editor, projectFile, ws, ref resolved);
			if (resolved)
			{
				fieldEndCommentLineDeltaColumn = fieldEndCommentLineDeltaColumn + 1;
			}
		}

		/// <summary>
		/// Walks this file's regions from the bottom up, skipping the declaration identifier. Each
		/// region is deleted and replaced with the property name at the same edit point. In the
		/// field's own file, the first region above the field triggers the property insertion and
		/// field move first.
		/// </summary>
		private void PerformProjectFileVariableMemberEncapsulationInIDE(IProjectFile projectFile,
			EnvDTE.TextDocument textDocument, RegionCollection sortedRegions, ref bool reparsingNecessary)
		{
			bool isCurrentIdentifierFile = Object.Equals(projectFile, field.ProjectFile);
			if (isCurrentIdentifierFile)
			{
				// we run CalculateFieldEndCommentLineDeltaPostion firstly, because it MUST be run 
				// always, no matter if the property encapsulation name is bigger or smaller, and MUST
				// be run before other regions decisions to write the fieldEndCommentLine in the text
				// editor
				CalculateFieldEndCommentLineDeltaPostion();
			}

			IRegion fieldDeclarationRegion = field.DeclarationIdentifier.Region;
			EnvDTE.TextPoint tp = null;
			EnvDTE.EditPoint ep1 = null;
			EnvDTE.EditPoint ep2 = null;
			try
			{
				tp = textDocument.StartPoint;
				ep1 = tp.CreateEditPoint();
				ep2 = tp.CreateEditPoint();

				int sortedRegionCount = sortedRegions.Count;
				// perform region operation from bottom to top so potential error of position of the 
				// text change, is minimized
				for (int i = sortedRegionCount - 1; i >= 0; --i)
				{
					IRegion region = sortedRegions[i];
					if (region != null)
					{
						if (Object.Equals(region, fieldDeclarationRegion) == false) // no other occurences of the current field
						{
							// we need to pass the changes in same file here
							if (isCurrentIdentifierFile && fieldMovedAlready == false)
							{
								// Regions below the field are replaced while fieldMovedAlready is
								// false. Their reported lines get fieldEndCommentLineDeltaPosition
								// added, so they match the text after the property is inserted
								// above them.
								if (region.CompareTo(field.Region) < 0)
								{
									InsertPropertyInIDE(projectFile, textDocument, ref reparsingNecessary);
									PushFieldBeforeItsPropertyInIDE(projectFile, textDocument, ref reparsingNecessary);
								}
							}

							int fieldEndCommentLineDeltaLine = 0;
							if (isCurrentIdentifierFile && fieldMovedAlready == false)
							{
								fieldEndCommentLineDeltaLine = fieldEndCommentLineDeltaPosition;
							}

							identifierList.Add(OutputViewService.PrepareOutputText(String.Format(
								CultureInfo.CurrentCulture,
								"  Replaced field identifier '{0}' with property name '{1}' ...\n",
								field.Name, property.Name), projectFile.FullName,
								region.StartLine + fieldEndCommentLineDeltaLine, region.StartColumn));
							outputViewService.AddRowWithForceTaskList(String.Format(CultureInfo.CurrentCulture,
								"  Replaced field identifier '{0}' with property name '{1}' in file '{2}' at line {3}, col {4} ...",
								field.Name, property.Name, projectFile.FullName,
								region.StartLine + fieldEndCommentLineDeltaLine, region.StartColumn),
								projectFile.FullName, region.StartLine + fieldEndCommentLineDeltaLine);

							// EnvDTE lines and offsets are one-based, matching the parser's region
							// coordinates used here.
							ep1.MoveToLineAndOffset(region.StartLine, region.StartColumn);
							ep2.MoveToLineAndOffset(region.EndLine, region.EndColumn);
							ambienceAddInService.DeleteRegionInTextDocument(ep1, ep2);

							if (reparsingNecessary == false)
							{
								reparsingNecessary = true;
							}

							// ep1 still marks the start of the deleted span, so the property name
							// lands exactly where the field name was.
							ambienceAddInService.InsertTextInTextDocument(ep1, property.Name);
						}
					}
				}
			}
			finally
			{
				// Edit points and the text point are COM objects; they are released here even when
				// an edit throws.
				MemoryUtil.ReleaseComObject(ref ep1);
				MemoryUtil.ReleaseComObject(ref ep2);
				MemoryUtil.ReleaseComObject(ref tp);
			}
		}

		/// <summary>
		/// IDE version of the field move. It deletes fieldDeclarationRegionForLineComment and finds
		/// the last following field adjacent to this one. The private field text, a space, the
		/// comment start and END_OF_LINE_IDENTIFIER are written there, either on a new line or at
		/// the start of the line, and then formatted.
		/// </summary>
		private void PushFieldBeforeItsPropertyInIDE(IProjectFile projectFile,
			EnvDTE.TextDocument textDocument, ref bool reparsingNecessary)
		{
			if (fieldDeclarationRegionForLineComment != null)
			{
				IClassInterface c = (IClassInterface)field.Parent;
				FieldCollection fields = c.Fields;
				int count = fields.Count;

				IAmbience ambience = AmbienceService.CurrentAmbience(projectFile);
				string ws = CreateFieldTextNewText(ambience);

				EnvDTE.TextPoint tp = null;
				EnvDTE.EditPoint ep1 = null;
				EnvDTE.EditPoint ep2 = null;
				EnvDTE.EditPoint ep3 = null;
				try
				{
					tp = textDocument.StartPoint;
					ep1 = tp.CreateEditPoint();
					ep2 = tp.CreateEditPoint();
					ep3 = tp.CreateEditPoint();

					ep1.MoveToLineAndOffset(fieldDeclarationRegionForLineComment.StartLine,
						fieldDeclarationRegionForLineComment.StartColumn);
					ep2.MoveToLineAndOffset(fieldDeclarationRegionForLineComment.EndLine,
						fieldDeclarationRegionForLineComment.EndColumn);
					// ep3 marks where the field is re-emitted. It defaults to the end of the
					// deleted span and moves below only when the adjacent group ends on a later
					// line.
					ep3.MoveToPoint(ep2);

					// For example, with currentFieldIndex 2, fields 3 and 4 adjacent to the field
					// and field 5 not, min ends at 4. That places ep3 at field 4's end if it lies
					// on another line.
					int min = currentFieldIndex;
					for (; min < count - 1; ++min)
					{
						IField next = fields[min + 1];
						if (IsAdjacent(field, next) == false)
						{
							break;
						}
					}

					if (min != currentFieldIndex)
					{
						if (fields[min].Region.EndLine != field.Region.EndLine)
						{
							ep3.MoveToLineAndOffset(fields[min].Region.EndLine, fields[min].Region.EndColumn);
						}
					}

					ambienceAddInService.DeleteRegionInTextDocument(ep1, ep2);

					ep2.MoveToPoint(ep3);
					// With an adjacent neighbour, the field's text would share a line, so a new
					// line is opened at the end of that line. Otherwise the text goes at the start
					// of ep3's line.
					if (writeFieldEndCommentLine)
					{
						ep2.EndOfLine();
						ambienceAddInService.InsertTextInTextDocument(ep2, Environment.NewLine);
					}
					else
					{
						ep2.StartOfLine();
					}

					ep1.MoveToPoint(ep2);

					ambienceAddInService.InsertTextInTextDocument(ep2, ws);
					ambienceAddInService.InsertTextInTextDocument(ep2, " ");
					ambienceAddInService.InsertTextInTextDocument(ep2, ambience.ConvertToComment());
					ambienceAddInService.InsertTextInTextDocument(ep2, END_OF_LINE_IDENTIFIER);

					ambienceAddInService.FormatRegionInTextDocument(ep1, ep2);
				}
				finally
				{
					MemoryUtil.ReleaseComObject(ref ep1);
					MemoryUtil.ReleaseComObject(ref ep2);
					MemoryUtil.ReleaseComObject(ref ep3);
					MemoryUtil.ReleaseComObject(ref tp);
				}
			}
		}

		/// <summary>
		/// Inserts fieldNewTextText at the end of the field or its adjacent group. The two leading
		/// line breaks put the property two lines below, hence insertLine + 2 in the output.
		/// Formatting starts one line below the insertion point and ends at the end of the inserted
		/// text.
		/// </summary>
		private void InsertPropertyInIDE(IProjectFile projectFile, EnvDTE.TextDocument textDocument,
			ref bool reparsingNecessary)
		{
			EnvDTE.TextPoint tp = null;
			EnvDTE.EditPoint ep1 = null;
			EnvDTE.EditPoint ep2 = null;
			try
			{
				tp = textDocument.StartPoint;
				ep1 = tp.CreateEditPoint();
				ep2 = tp.CreateEditPoint();

				int insertLine = 0;
				int insertColumn = 1;
				GetPropertyInsertionLocation(ref insertLine, ref insertColumn);

				identifierList.Add(OutputViewService.PrepareOutputText(String.Format(CultureInfo.CurrentCulture,
					"  Inserted new property '{0}' ...\n", property.Name), projectFile.FullName, insertLine + 2, 1));
				outputViewService.AddRowWithForceTaskList(String.Format(CultureInfo.CurrentCulture,
					"  Inserted new property '{0}' in file '{1}' at line {2} ...",
					property.Name, projectFile.FullName, insertLine + 2, 1),
					projectFile.FullName, insertLine + 2);

				ep1.MoveToLineAndOffset(insertLine, insertColumn);
				ep2.MoveToLineAndOffset(insertLine, insertColumn);

				if (reparsingNecessary == false)
				{
					reparsingNecessary = true;
				}

				ambienceAddInService.InsertTextInTextDocument(ep2, fieldNewTextText);
				ep1.LineDown(1);
				ep1.StartOfLine();
				ambienceAddInService.FormatRegionInTextDocument(ep1, ep2);
			}
			finally
			{
				// Set in finally, so even a failed insertion blocks a second attempt; Run then
				// undoes through the backup.
				fieldMovedAlready = true;

				MemoryUtil.ReleaseComObject(ref ep1);
				MemoryUtil.ReleaseComObject(ref ep2);
				MemoryUtil.ReleaseComObject(ref tp);
			}
		}

		/// <summary>
		/// Builds the field declaration to write back: a virtual copy of the field with only its
		/// first matching access modifier removed and Private added. For example, a public field
		/// with other modifiers keeps them and becomes private. The text is rendered by the given
		/// ambience.
		/// </summary>
		private string CreateFieldTextNewText(IAmbience ambience)
		{
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			// REMARK: we can't move the function CreateVirtualField outside "CreateFieldTextNewText()"
			// because "CreateVirtualField" uses the property "field.region" which is NEVER synced with
			// the LIVE document whilst shifting lines and columns editions occurs.
			// So we need to generate a new virtual field each time, when shifting lines and columns occurs
			// in the ActiveX ITextDocument object in DevEnv. CreateFieldTextNewText() must be run LAST
			// each encapsulation execution.
			// We use region.Clone() to prevent crashing when DOM tries to add two identifiers with the region
			// at the same time.
			IField virtualField = parserService.CreateVirtualField(field.Region.Clone(),
				field.ProjectFile, field.Parent, field.Modifiers, field.ReturnType, field.FullyQualifiedName,
				field.InitExpression);

			// change field member modifiers, depending on the property encapsulation modifiers
			if (virtualField.IsPublic)
			{
				virtualField.Modifiers &= ~MemberModifiers.Public;
			}
			else if (virtualField.IsProtectedInternal)
			{
				virtualField.Modifiers &= ~MemberModifiers.ProtectedInternal;
			}
			else if (virtualField.IsInternal)
			{
				virtualField.Modifiers &= ~MemberModifiers.Internal;
			}
			else if (virtualField.IsProtected)
			{
				virtualField.Modifiers &= ~MemberModifiers.Protected;
			}

			virtualField.Modifiers |= MemberModifiers.Private;

			return ambience.Convert(virtualField);
		}

		// used by preview engine.
		private void PushFieldBeforeItsPropertyInEditor(ActiproSoftware.SyntaxEditor.SyntaxEditor editor,
			IProjectFile projectFile, string fieldText, ref bool lineFeedInserted)
		{
			if (fieldDeclarationRegionForLineComment != null)
			{
				IClassInterface c = (IClassInterface)field.Parent;
				FieldCollection fields = c.Fields;
				int count = fields.Count;

				IAmbience ambience = AmbienceService.CurrentAmbience(projectFile);
				string ws = CreateFieldTextNewText(ambience);

				Document document = editor.Document;
				SaveDocumentSyntaxEditorHelper.DeleteTextInRegion(document,
					fieldDeclarationRegionForLineComment.StartLine, fieldDeclarationRegionForLineComment.StartColumn,
					fieldDeclarationRegionForLineComment.EndLine, fieldDeclarationRegionForLineComment.EndColumn);

				int min = currentFieldIndex;
				for (; min < count - 1; ++min)
				{
					// The group here is the run of following fields that start on this field's end
					// line, not the IsAdjacent test used by the IDE path.
					if (fields[min + 1].Region.StartLine != field.Region.EndLine)
					{
						break;
					}
				}

				int line = fieldDeclarationRegionForLineComment.StartLine;
				int column = fieldDeclarationRegionForLineComment.StartColumn;

				if (min != currentFieldIndex)
				{
					if (fields[min].Region.EndLine != field.Region.EndLine)
					{
						line = fields[min].Region.EndLine;
						column = fields[min].Region.EndColumn;
					}
				}

				// Region coordinates are one-based and Position is zero-based, hence the -1 on
				// both line and column.
				editor.SelectedView.Selection.StartOffset = document.ConvertPositionToOffset(new Position(
					line - 1, column - 1));

				if (writeFieldEndCommentLine)
				{
					editor.SelectedView.RaiseEditAction(new ActiproSoftware.SyntaxEditor.EditActions.MoveUpAction());
					document.ApplyModification(DocumentModificationType.TextReplace,
						editor.SelectedView.Selection.StartOffset, 0, Environment.NewLine);
					lineFeedInserted = true;
				}
				else
				{
					editor.SelectedView.RaiseEditAction(new ActiproSoftware.SyntaxEditor.EditActions.MoveDownAction());
				}

				ws = fieldText + ws + " " + ambience.ConvertToComment() + END_OF_LINE_IDENTIFIER;
				document.ApplyModification(DocumentModificationType.TextReplace,
					editor.SelectedView.Selection.StartOffset, 0, ws);
			}
		}

		/// <summary>
		/// Returns the region of the earliest field declared on the same start line as this field,
		/// or the field's DeclarationRegion if none. For example, with int a, b, c; and c
		/// encapsulated, the walk goes from b back to a and returns a's region. The walk stops at
		/// index 0.
		/// </summary>
		private IRegion TakeAccountOfFieldsDeclaredInOneLine()
		{
			IRegion fieldDeclarationRegion = field.DeclarationRegion;

			IClassInterface decl = (IClassInterface)field.Parent;
			FieldCollection fields = decl.Fields;
			int fieldIndex = fields.IndexOf(field);

			if (fieldIndex > 0)
			{
				IField previousField = fields[--fieldIndex];

				while (previousField.Region.StartLine == field.Region.StartLine)
				{
					fieldDeclarationRegion = previousField.Region;

					if (fieldIndex <= 0)
					{
						break;
					}

					previousField = fields[--fieldIndex];
				}
			}

			return fieldDeclarationRegion;
		}

		/// <summary>
		/// Sets the insertion point to the end of the field, or to the end of the last consecutive
		/// following field that IsAdjacent reports. A field missing from Fields (index -1) uses its
		/// own end.
		/// </summary>
		private void GetPropertyInsertionLocation(ref int offset, ref int lineIndex)
		{
			IRegion fieldDeclarationRegion = field.Region;
			IClassInterface decl = (IClassInterface)field.Parent;
			FieldCollection fields = decl.Fields;

			int fieldIndex = fields.IndexOf(field);

			offset = field.Region.EndLine;
			lineIndex = field.Region.EndColumn;

			if (fieldIndex == -1)
			{
				// if it's a new field the inserted property MUST be put immediatly after the 
				// new field not taking account of the other fields
				return;
			}

			if (fieldIndex < fields.Count - 1) // if the field isn't at the bottom of the class
			{
				IField nextField = fields[++fieldIndex];
				while (IsAdjacent(field, nextField))
				{
					offset = nextField.Region.EndLine;
					lineIndex = nextField.Region.EndColumn;

					if (fieldIndex >= fields.Count - 1)
					{
						break;
					}
					nextField = fields[++fieldIndex];
				}
			}
		}

		/// <summary>
		/// Returns true only when both return types have at least one declaration identifier and
		/// the regions of their first identifiers compare equal. A field whose return type has none
		/// is never adjacent to anything.
		/// </summary>
		private bool IsAdjacent(IField currentField, IField compareField)
		{
			IRegion currentFieldDeclarationIdentifierCollection = null;
			IReturnType currentFieldReturnType = currentField.ReturnType;
			IReturnType nextFieldReturnType = compareField.ReturnType;

			if (currentFieldReturnType.DeclarationIdentifiers != null)
			{
				if (currentFieldReturnType.DeclarationIdentifiers.Count > 0)
				{
					currentFieldDeclarationIdentifierCollection =
						currentFieldReturnType.DeclarationIdentifiers.FirstItem.Region;
				}
			}

			if (currentFieldDeclarationIdentifierCollection != null)
			{
				if (nextFieldReturnType.DeclarationIdentifiers != null)
				{
					if (nextFieldReturnType.DeclarationIdentifiers.Count > 0)
					{
						if (currentFieldDeclarationIdentifierCollection.CompareTo(
							nextFieldReturnType.DeclarationIdentifiers.FirstItem.Region) == 0)
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Counts Environment.NewLine occurrences in fieldNewTextText; each search restarts one
		/// character past the last match. For example, two leading breaks plus four inside the
		/// property give 6, or 7 when writeFieldEndCommentLine is set. Both callers run it before
		/// any region edits.
		/// </summary>
		private void CalculateFieldEndCommentLineDeltaPostion()
		{
			int previousLinesIntoFileDeltaLinear = 0;
			int breakRow = 0;

			int idx = fieldNewTextText.IndexOf(Environment.NewLine, breakRow);
			while (idx >= 0)
			{
				idx++;
				idx = fieldNewTextText.IndexOf(Environment.NewLine, idx);
				previousLinesIntoFileDeltaLinear++;
			}

			fieldEndCommentLineDeltaPosition = previousLinesIntoFileDeltaLinear +
				(writeFieldEndCommentLine ? 1 : 0);
		}

		/// <summary>
		/// leftSpaces is passed through as indentation: empty for the IDE path, which formats
		/// afterwards, and the source line's leading text for the preview.
		/// </summary>
		private void CreateFieldNewText(string leftSpaces)
		{
			// replace a field member identifier with a new property member identifier
			AmbienceReflectionDecorator ambience =
				AmbienceService.CurrentAmbience(field.ProjectFile);
			fieldNewTextText = Environment.NewLine + Environment.NewLine +
				ambience.ConvertFieldToProperty(field.Name, field, property, leftSpaces);
		}

		/// <summary>
		/// Decides the span to delete when the field is moved and whether the re-emitted field
		/// needs its own line. Private fields return early, leaving the span null, so no move
		/// happens for them. The default span runs from column 1 of the identifier's line to the
		/// field's end.
		/// </summary>
		private void PreProcessRun()
		{
			if (field.IsPrivate)
			{
				return;
			}

			// let's determine if we need to add "field location edition" in the command
			fieldDeclarationRegionForLineComment = field.DeclarationIdentifier.Region.Clone();
			fieldDeclarationRegionForLineComment.StartColumn = 1;
			fieldDeclarationRegionForLineComment.EndLine = field.Region.EndLine;
			fieldDeclarationRegionForLineComment.EndColumn = field.Region.EndColumn;

			IClassInterface c = (IClassInterface) field.Parent;
			FieldCollection fields = c.Fields;
			int count = fields.Count;

			currentFieldIndex = fields.IndexOf(field);
			// First field with an adjacent successor: the span runs from its identifier up to the
			// next field's identifier, leaving the shared declaration to that field.
			if (currentFieldIndex == 0) // a field is first field in a class
			{
				if (count > 1)
				{
					if (IsAdjacent(field, fields[currentFieldIndex + 1]))
					{
						writeFieldEndCommentLine = true;

						fieldDeclarationRegionForLineComment.StartLine = field.DeclarationIdentifier.Region.StartLine;
						fieldDeclarationRegionForLineComment.StartColumn = field.DeclarationIdentifier.Region.StartColumn;
						fieldDeclarationRegionForLineComment.EndLine = fields[currentFieldIndex + 1].
							DeclarationIdentifier.Region.StartLine;
						fieldDeclarationRegionForLineComment.EndColumn = fields[currentFieldIndex + 1].
							DeclarationIdentifier.Region.StartColumn;

						return;
					}
				}
			}
			else if (currentFieldIndex > 0 && currentFieldIndex < count - 1) // a field is in between two other fields
			{
				// Middle field adjacent to its predecessor: the span starts at the predecessor's
				// end. It is replaced below if the field is also adjacent to its successor.
				if (IsAdjacent(field, fields[currentFieldIndex - 1]))
				{
					writeFieldEndCommentLine = true;

					fieldDeclarationRegionForLineComment.StartLine = fields[currentFieldIndex - 1].Region.EndLine;
					fieldDeclarationRegionForLineComment.StartColumn = fields[currentFieldIndex - 1].Region.EndColumn;
					fieldDeclarationRegionForLineComment.EndLine = field.Region.EndLine;
					fieldDeclarationRegionForLineComment.EndColumn = field.Region.EndColumn;
				}

				if (IsAdjacent(field, fields[currentFieldIndex + 1]))
				{
					writeFieldEndCommentLine = true;

					fieldDeclarationRegionForLineComment.StartLine = field.DeclarationIdentifier.Region.StartLine;
					fieldDeclarationRegionForLineComment.StartColumn = field.DeclarationIdentifier.Region.StartColumn;
					fieldDeclarationRegionForLineComment.EndLine = fields[currentFieldIndex + 1].DeclarationIdentifier.
						Region.StartLine;
					fieldDeclarationRegionForLineComment.EndColumn = fields[currentFieldIndex + 1].DeclarationIdentifier.
						Region.StartColumn;

					return;
				}

				// Reached only when the field is adjacent to its predecessor alone. For CBinding
				// projects, the span end is trimmed to the init expression or the identifier.
				if (writeFieldEndCommentLine)
				{
					IProject prj = field.ProjectFile.Project;

					if (prj.Language == ProjectLanguage.CBinding)
					{
						// init expression is present and is not array =)
						if (field.InitExpression != null)
						{
							fieldDeclarationRegionForLineComment.EndColumn = field.InitExpression.Region.EndColumn;
						}
						else
						{
							fieldDeclarationRegionForLineComment.EndColumn =
								field.DeclarationIdentifier.Region.EndColumn;
						}
					}
				}
			}
			else if (currentFieldIndex == (count - 1)) // a field declaration is last one
			{
				if (count > 1)
				{
					// Last field adjacent to its predecessor: the span starts at the predecessor's
					// end and ends at the init expression or, without one, at the identifier.
					if (IsAdjacent(field, fields[currentFieldIndex - 1]))
					{
						writeFieldEndCommentLine = true;

						fieldDeclarationRegionForLineComment.StartLine = fields[currentFieldIndex - 1].Region.EndLine;
						fieldDeclarationRegionForLineComment.StartColumn = fields[currentFieldIndex - 1].Region.EndColumn;
					}

					if (writeFieldEndCommentLine)
					{
						if (field.InitExpression != null)
						{
							fieldDeclarationRegionForLineComment.EndLine = field.InitExpression.Region.EndLine;
							fieldDeclarationRegionForLineComment.EndColumn = field.InitExpression.Region.EndColumn;
						}
						else
						{
							fieldDeclarationRegionForLineComment.EndLine =
								field.DeclarationIdentifier.Region.EndLine;
							fieldDeclarationRegionForLineComment.EndColumn =
								field.DeclarationIdentifier.Region.EndColumn;
						}
					}
				}
			}
		}

		/// <summary>
		/// Only when disposing does it call the base and drop references to the field, the region
		/// list, the services and the output rows.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				base.Dispose(disposing);

				field = null;

				projectFileIdentifierList = null;

				ambienceAddInService = null;
				outputViewService = null;

				identifierList = null;
			}
		}

		#endregion
	}
}

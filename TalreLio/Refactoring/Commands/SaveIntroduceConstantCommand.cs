namespace TalreLio.Refactoring.Commands
{
	using System;
	using System.Collections;
	using System.Text;
	using ActiproSoftware.SyntaxEditor;
	using Core;
	using Core.Commands;
	using Core.Services;
	using Core.Win32;
	using CodeObjectModel.Reflection;
	using Refactoring;
	using Refactoring.Utils;

	/// <summary>
	/// An action command that implements the Introduce Constant refactoring operation.
	/// </summary>
	public sealed class SaveIntroduceConstantCommand : AbstractCommand
	{
		#region Fields
		/// <summary>
		/// Encapsulates the main/source file regions. 
		/// This collection contains project files sorted
		/// regions pairs along with their project files.
		/// </summary>
		private ProjectFileSortedRegionsDictionary
			mainFileRegions;

		/// <summary>
		/// The constant to be created and introduced.
		/// </summary>
		private IConstant constant;

		/// <summary>
		/// The type to where will be the constant introduced.
		/// </summary>
		private IType destinationType;

		/// <summary>
		/// The destination project file where the destination type is defined.
		/// </summary>
		private IProjectFile destinationProjectFile;

		/// <summary>
		/// Specifies if the constant declaration was already added to the destination type.
		/// </summary>
		private bool addConstantDeclaration;

		/// <summary>
		/// The constant's declaration, composed before any occurrence is replaced.
		/// </summary>
		private string constantDeclaration;

		/// <summary>
		/// Used to get the current language's ambience class.
		/// </summary>
		private IAmbienceAddInService ambienceAddInService;

		/// <summary>
		/// A reference on output window view service.
		/// </summary>
		private OutputViewService outputViewService;

		/// <summary>
		/// A collection with views containing informations about each operation that was done.
		/// </summary>
		private OutputViewItemCollection viewItems = new OutputViewItemCollection();
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="SaveIntroduceConstantCommand"/> class.
		/// </summary>
		/// <param name="projectFileRegions">Encapsulates the main/source file regions. 
		/// This collection contains project files sorted
		/// regions pairs along with their project files.</param>
		/// <param name="constant">The constant to be created and introduced.</param>
		/// <param name="destinationType">The type to where will be the constant introduced.</param>
		/// <param name="destinationProjectFile">The destination project file where 
		/// the destination type is defined.</param>
		public SaveIntroduceConstantCommand(
			ProjectFileSortedRegionsDictionary projectFileRegions,
			IConstant constant,
			IType destinationType,
			IProjectFile destinationProjectFile)
		{
			// asign to fields
			this.mainFileRegions = projectFileRegions;
			this.constant = constant;
			this.destinationType = destinationType;
			this.destinationProjectFile = destinationProjectFile;
			// get a reference on ambience add-in service
			this.ambienceAddInService =
				(IAmbienceAddInService)ServiceManager.Services.GetService(
				typeof(IAmbienceAddInService));
			// get a reference on output view service
			this.outputViewService =
				(OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
			// Runs in the constructor so constant.Region is set before Run or RunForPreview
			// compares each occurrence region against it. It is only set when destinationType is
			// an IClassInterface; otherwise it keeps whatever region the constant already had.
			this.GetInsertionRegion();
			// The literal's text is read from the document, so the declaration is composed before
			// the occurrences are replaced.
			this.constantDeclaration = AmbienceService.CurrentAmbience(constant.ProjectFile).Convert(constant, constant.Literals[0]);
		}
		#endregion

		#region Methods
		/// <summary> 
		/// Executes the command. 
		/// </summary>
		public override void Run()
		{
			// get a reference on output window view service
			outputViewService.Clear();
			// The pane is cleared first, so only this run's messages show. The per-step items are
			// collected in viewItems and written out together only on success.
			outputViewService.AddRow("\n  ------ Introduce Constant operation started: ------\n\n");
			// get a reference on backup service
			IBackupService backupService = (IBackupService)ServiceManager.Services.GetService(
				typeof(IBackupService));
			// do backup file
			backupService.Backup(
				this.destinationProjectFile,
				this.mainFileRegions,
				HistoryItemOperation.IntroduceConstant);
			// get a reference on ambience add-in service
			IAmbienceAddInService ambienceAddInService =
				(IAmbienceAddInService)ServiceManager.Services.GetService(
				typeof(IAmbienceAddInService));
			// get a reference on parser service
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(
				typeof(IParserService));
			// get a reference on undo context service
			IUndoContextService undoContextService = (IUndoContextService)
				ServiceManager.Services.GetService(typeof(IUndoContextService));
			// allocate a bool used when must remove the undo stack top item
			bool hasBackup = false;
			// get a reference on main project file
			EnvDTE.TextDocument textDoc = null;
			// textDoc is shared by the main-file loop and the destination step below, so it is
			// assigned again after each release.
			try
			{
				#region Save main file
				// check against null
				if (mainFileRegions != null)
				{
					// check against empty
					if (mainFileRegions.Count > 0)
					{
						// get all project scope and set the constant scope
						// to a startup region
						int mainFileRegionsCount = mainFileRegions.Count;
						// do loop
						for (int i = 0; i < mainFileRegionsCount; i++)
						{
							// Each entry pairs a project file with its occurrence regions, and the
							// regions are already sorted; the replacement order depends on that
							// sorting.
							ProjectFileSortedRegions projectFileSortedRegions = mainFileRegions[i];
							// get the project file
							IProjectFile projectFile = projectFileSortedRegions.ProjectFile;
							// get the sorted regions
							RegionCollection sortedRegions = projectFileSortedRegions.SortedRegions;
							// check against null
							if (sortedRegions != null)
							{
								// check against empty
								if (sortedRegions.Count > 0)
								{
									#region Replace both custom attribute and method regions with their corresponding regionPair.RegionFileSignature
									// open destination project file
									try
									{
										// The document for each file is released in the finally
										// block below before the next file is handled, so one COM
										// reference is never held across files.
										textDoc = SaveDocumentIDEHelperDecorator.GetOpenedTextDocument(projectFile);
										// check against null
										if (textDoc != null)
										{
											// get must add constant declaration 
											// or if there is not need to do that
											// next time when will be found an occurence where the constans is
											// initializes then will not be a need to do declaration again
											// is need to do that before replace namespaces
											SaveMainIdentifierReferencesToNewTypeRegions(
												projectFile,
												textDoc,
												sortedRegions,
												ref hasBackup);
											#region Add backup item
											try
											{
												// The file is added to the undo context and reparsed
												// only after its occurrences are replaced, so both
												// see the edited text. A ParserException is logged
												// and the run goes on, because the text edits are
												// already made.
												undoContextService.AddFile(projectFile);
												// we need to parse assemblies when they replaced new types,
												// to update type in context
												IParseInformation parseInfo = parserService.ParseFile(projectFile);
											}
											catch (ParserException ex)
											{
												IHandledExceptionService
													exceptionManager = (IHandledExceptionService)
													ServiceManager.Services.GetService(
													typeof(IHandledExceptionService));
												exceptionManager.LogExceptionHandler(ex);
											}
											#endregion Add backup item
										}
									}
									finally
									{
										MemoryUtil.ReleaseComObject<EnvDTE.TextDocument>(ref textDoc);
									}
									#endregion Replace both custom attribute and method regions with their corresponding regionPair.RegionFileSignature
								}
							}
						}
					}
				}
				#endregion Save main file 
				#region Save source file
				// create and add text document if main refers to another
				// than source then we need to add a new file, otherwise
				// the file is the same and the region is not a clone of main
				// if main and destination are the same file then is not necessary
				// to do backup twice
				if (!addConstantDeclaration)
				{
					// get the destination text document
					textDoc = ambienceAddInService.GetTextDocument(
						destinationProjectFile);
					// add text to destination text document
					AddConstantDeclaration(textDoc, ref hasBackup);
					#region Add backup item
					try
					{
						// The destination file is registered and reparsed after its declaration is
						// added, for the same reason as for the occurrence files above.
						undoContextService.AddFile(destinationProjectFile);
						// we need to parse assemblies when they replaced new types,
						// to update type in context
						IParseInformation parseInfo =
							parserService.ParseFile(destinationProjectFile);
					}
					catch (ParserException ex)
					{
						IHandledExceptionService
							exceptionManager = (IHandledExceptionService)
							ServiceManager.Services.GetService(
							typeof(IHandledExceptionService));
						exceptionManager.LogExceptionHandler(ex);
					}
					#endregion Add backup item
				}
				#endregion Save source file
				// show output info
				outputViewService.FlushOutputText(viewItems);
				outputViewService.AddRow(
					"\n  ---------------------- Done ----------------------\n" +
					"  Introduce Constant " +
					"operation was done successfully.\n");
				outputViewService.ActivateOutputPanes(true);
			}
			catch (SaveCanceledException x)
			{
				// show a warning message
				IMessageService messageService = (IMessageService)
					ServiceManager.Services.GetService(typeof(IMessageService));
				messageService.ShowExclamation(x.Message, Constants.ApplicationName);
				// log a message in output window
				outputViewService.AddRow(
					String.Format(System.Globalization.CultureInfo.InvariantCulture,
						"  warning: {0}\n", x.Message));
				// A cancel rolls back only if hasBackup shows that a save has already happened.
				// The flag is passed through, so UndoAndPop can decide this for itself.
				backupService.UndoAndPop(hasBackup);
				outputViewService.AddRow(
					"\n  ---------------------- Done ----------------------\n" +
					"  Introduce Constant operation failed\n");
				outputViewService.ActivateOutputPanes(false);
			}
			catch (Exception ex)
			{
				IHandledExceptionService exceptionManager =
					(IHandledExceptionService)ServiceManager
						.Services.GetService(typeof(IHandledExceptionService));
				exceptionManager.LogExceptionHandler(ex);
				outputViewService.AddRow(String.Format(
					System.Globalization.CultureInfo.InvariantCulture,
					"  error: {0}\n", ex.Message));
				// check against hasBackup
				if (hasBackup)
				{
					// The general error path undoes only when something was actually saved, so an
					// earlier undo entry is not popped by mistake.
					backupService.UndoAndPop(hasBackup);
				}
				outputViewService.AddRow(
					"\n  ---------------------- Done ----------------------\n" +
					"  Introduce Constant operation failed\n");
				outputViewService.ActivateOutputPanes(false);
			}
		}

		/// <summary>
		/// Executes the command and updates the <see cref="SyntaxEditor"/> instance
		/// so changes can be shown in a preview mode before undertaking the replace operation.
		/// </summary>
		/// <param name="editor">The <see cref="SyntaxEditor"/> instance to be updated
		/// with the preview changes.</param>
		/// <param name="projectFile">The project file object to be used when determine is 
		/// context associated with this command is occuring in main or in source file.</param>
		/// <param name="regionList">Used to update regions clones after text changes occured in
		/// a source file.</param>
		/// <param name="memberCheckedStates">Used to check if represented region changes must be
		/// displayed during preview and to insert them in <paramref name="editor"/> as needed.
		/// </param>
		public void RunForPreview(
			SyntaxEditor editor,
			IProjectFile projectFile,
			RegionListDictionary regionList,
			Hashtable memberCheckedStates)
		{
			try
			{
				// get the source regions
				RegionCollection regions = null;
				// check against null
				if (mainFileRegions != null)
				{
					// check against empty
					if (mainFileRegions.Count > 0)
					{
						// loop all regions
						int mainFileRegionsCount = mainFileRegions.Count;
						// Looks for the regions that belong to the file being previewed. If no
						// entry matches, regions stays null and only the declaration step below
						// can change the editor.
						for (int i = 0; i < mainFileRegionsCount; i++)
						{
							ProjectFileSortedRegions projectFileSortedRegions = mainFileRegions[i];
							// check if project file is the same
							if (projectFile == projectFileSortedRegions.ProjectFile)
							{
								// get the regions
								regions = projectFileSortedRegions.SortedRegions;
								// found
								break;
							}
						}
					}
				}
				// get is the constant added to source file
				bool isConstantDeclarationAdded = projectFile == destinationProjectFile;
				// an convenient accessor over SyntaxEditor document property
				Document document = editor.Document;
				#region Replace both custom attribute and method regions with their corresponding regionPair.RegionFileSignature
				// check against null
				if (regions != null)
				{
					// check against empty
					if (regions.Count > 0)
					{
						// do loop
						for (int i = regions.Count - 1; i >= 0; i--)
						{
							// get the source
							IRegion region = regions[i];
							// get textual object
							if (region != null)
							{
								// check against null - in design mode we want to show all matches found in
								// main file, so we will not have member names and, can not filter anything
								if (memberCheckedStates != null)
								{
									// check against null - it can be with null value if refactoring method
									// is the first failed in refactoring process
									if (memberCheckedStates[region] != null)
									{
										// check if is checked
										if ((bool)memberCheckedStates[region])
										{
											// perform modifications
											#region Add constant declaration
											// check to insert the definition part
											if (isConstantDeclarationAdded && !addConstantDeclaration)
											{
												// we add a constant declaration
												// and we want to show in preview
												// a constant declaration
												// check against code
												if (region.CompareTo(constant.Region) <= 0)
												{
													// the new line is inserted before last found occurence in file
													// the last occurence is at last line, however 
													// newLine will be added after the current line
													// in this case is necessary to set the line after
													// current line if there is a region found above the new constant
													// to be inserted
													// also we add a constant declaration
													// get the declaration text
													// declaration should be positioned after found occurence
													// if found is further than constant definition
													int line = 0;
													// In the preview the declaration is inserted into
													// the editor text itself. The regions still waiting
													// (index i and above) are shifted by the number of
													// lines it added, so their later replacements still
													// land on the right text.
													GetConstantDeclarationTextInfo(editor, projectFile, ref line);
													// insert new line
													SaveDocumentSyntaxEditorHelper.ShiftRegionLines(
														line,
														i,
														regionList);
												}
											}
											#endregion Add constant declaration
											// get the member name
											string memberName = constant.Name;
											// get the constant name
											// check if destinationType is the same with type to
											// replace, if not, then we insert somewhere else and we need
											// to add declaring type too
											if (destinationType != constant.Parent)
											{
												// Uses the same qualified-name rule as the save
												// path, so the preview shows the same text that Run
												// writes.
												memberName = destinationType.FullyQualifiedName +
													"." + constant.Name;
											}
											// replace text at current original position
											// with defined value
											SaveDocumentSyntaxEditorHelper.ReplaceTextInRegion(
												document,
												memberName,
												region.StartLine,
												region.StartColumn,
												region.EndLine,
												region.EndColumn);
											#region Update regions
											// Regions after this one on the same line are shifted
											// by the change in length, since the replacement text
											// is a different length from the literal.
											SaveDocumentSyntaxEditorHelper.ShiftRegionsAfterInsert(
												memberName,
												region,
												i,
												regionList);
											#endregion Update regions
										}
									}
								}
							}
						}
					}
				}
				#endregion Replace both custom attribute and method regions with their corresponding regionPair.RegionFileSignature
				#region Add constant declaration
				// No occurrence in this file sat at or above the insertion point, so the
				// declaration is still missing from the preview. It is added last, and -1 shifts
				// every tracked region below it.
				if (!addConstantDeclaration)
				{
					if (isConstantDeclarationAdded)
					{
						// we add a constant declaration
						// and we want to show in preview
						// a constant declaration
						// get the declaration text
						int line = 0;
						GetConstantDeclarationTextInfo(editor, destinationProjectFile, ref line);
						// get the occurencen offset in current document
						SaveDocumentSyntaxEditorHelper.ShiftRegionLines(
							line,
							-1,
							regionList);
					}
				}
				#endregion Add constant declaration
			}
			catch (Exception ex)
			{
				IHandledExceptionService exceptionManager = (IHandledExceptionService)
					ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				exceptionManager.LogExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Get in which type must be introduced the constant if does not exists or is other occurence
		/// where this is referred, then must be inserted before to be able to replace the constant in other locations.
		/// </summary>
		private void GetInsertionRegion()
		{
			// check if destination type contains constants
			IClassInterface classInterface = destinationType as IClassInterface;
			// check against null
			if (classInterface != null)
			{
				// take last because we want the last inserted constant
				ConstantCollection coll = classInterface.Constants;
				int collCount = coll.Count;
				// Walks the constants from the last one backward and stops at the first one
				// declared in destinationProjectFile, so only that last constant decides the
				// insertion point.
				for (int i = collCount - 1; i >= 0; i--)
				{
					IConstant obtainedConstant = coll[i];
					// check against destination file
					// if is the same destination file
					// then it can be that exists other constants added
					// in this case we need to set the constant scope
					// to its position because we insert text
					// from bottom to the top
					if (obtainedConstant.ProjectFile == destinationProjectFile)
					{
						// set constant scope
						// set new region clone
						constant.Region = obtainedConstant.Region.Clone();
						// update region to move constant declaration text
						// at last position in last line
						constant.Region.StartColumn = constant.Region.EndColumn;
						// Collapsing the cloned region to a single point at its end makes the
						// declaration go in after the last constant already in the destination
						// file, never over it.
						constant.Region.StartLine = constant.Region.EndLine;
						break;
					}
				}
				// check if the constant is still null
				if (constant.Region == null)
				{
					// there is no constant defined in type
					// or type is defined in a different file
					// in this case we take the position after
					// class definition
					// get declaration
					ITypeDeclaration typeDeclaration =
						destinationType.TypeDeclarations[destinationProjectFile.FullName];
					// get default position
					constant.Region = typeDeclaration.TypeBodyStartRegion.Clone();
					// update position to move constant declaration text
					// at last position in last line
					constant.Region.StartColumn = constant.Region.EndColumn;
					// Same collapse as above: the declaration goes in right after the type body
					// start region, the first position inside the type.
					constant.Region.StartLine = constant.Region.EndLine;
				}
			}
		}

		/// <summary>
		/// Replaces the literal occurences found in a project file with the constant name.
		/// </summary>
		/// <param name="mainProjectFile">The project file containing the occurences.</param>
		/// <param name="document">The document.</param>
		/// <param name="sortedRegions">The sorted regions of the occurences.</param>
		/// <param name="hasBackup">The flag that hold information about has been done
		/// save operation before.</param>
		private void SaveMainIdentifierReferencesToNewTypeRegions(
			IProjectFile mainProjectFile,
			EnvDTE.TextDocument document,
			RegionCollection sortedRegions,
			ref bool hasBackup)
		{
			// get flag used to decide what message shall be displayed in output
			bool isSourceFile = mainProjectFile == destinationProjectFile;
			// get text point
			EnvDTE.TextPoint textPoint = null;
			try
			{
				textPoint = document.StartPoint;
				// replace separately on both main and source file
				// replace each occurence of the selected
				// member usage from current project file, with regionPair.RegionFileSignature
				// get in reverse sort order to replace upside down
				for (int i = sortedRegions.Count - 1; i >= 0; i--)
				{
					// get the source
					IRegion region = sortedRegions[i];
					// get textual object
					if (region != null)
					{
						// perform modifications
						// if source is marked to be saved then we replace
						// in source file all text on the bottom
						// of position where constant will be introduced
						// first we replace the region with an empty one
						// to be able to insert next the constant declaration lines
						if (isSourceFile && !addConstantDeclaration)
						{
							// Occurrences are handled bottom to top, so the declaration goes in as
							// soon as the loop reaches an occurrence at or above the insertion
							// point. Every edit below that point is already done, and lines added
							// by the declaration cannot shift regions that are still waiting. The
							// addConstantDeclaration check above keeps it to one insertion per
							// run.
							if (region.CompareTo(constant.Region) <= 0)
							{
								// we add a constant declaration
								// and we want to save it
								// if we refer to the same document
								// then we need to add constant declaration
								// now if located above referenced identifier
								AddConstantDeclaration(document, ref hasBackup);
							}
						}
						// position cursor for logging
						// position cursor at original position
						EnvDTE.EditPoint editPoint = textPoint.CreateEditPoint();
						// The position is read before the replacement, while the region still
						// matches the document text, so the logged line and column point at the
						// original literal.
						editPoint.MoveToLineAndOffset(region.StartLine, region.StartColumn);
						// add view item and use
						// mainPart.Region.End.Position for position because
						// it was not altered yet
						viewItems.Add(new OutputViewItem(
							"  Replaced literal ...\n",
							mainProjectFile,
							"  Replaced literal in file '{0}' at line {1}, col {2} ...",
							editPoint));
						// get the member name
						string memberName = constant.Name;
						// get the constant name
						// check if destinationType is the same with type to
						// replace, if not, then we insert somewhere else and we need
						// to add declaring type too
						if (destinationType != constant.Parent)
						{
							// When the constant lands in a type other than its parent, occurrences
							// must name it through the destination type. For example, a type A.B
							// and a constant Max give "A.B.Max".
							memberName = destinationType.FullyQualifiedName +
								"." + constant.Name;
						}
						// replace text at current original position
						// with defined value
						SaveDocumentIDEHelperDecorator.ReplaceTextInRegion(
							document,
							memberName,
							region.StartLine,
							region.StartColumn,
							region.EndLine,
							region.EndColumn,
							ref hasBackup);
					}
				}
			}
			finally
			{
				MemoryUtil.ReleaseComObject<EnvDTE.TextPoint>(ref textPoint);
			}
		}

		/// <summary>
		/// Add the constant definition while the refactoring is ongoin.
		/// </summary>
		/// <param name="textDocument">The text document object.</param>
		/// <param name="hasBackup">The flag that hold information about has been done
		/// save operation before.</param>
		private void AddConstantDeclaration(EnvDTE.TextDocument textDocument, ref bool hasBackup)
		{
			// add declaration from bottom to the top
			// The declaration starts with a newline at the collapsed insertion point, so it goes
			// on a line of its own just below the point line. That is why the formatting and the
			// log below both use StartLine + 1, column 1.
			SaveDocumentIDEHelperDecorator.InsertTextInRegion(
				textDocument,
				Environment.NewLine +
				constantDeclaration,
				constant.Region.StartLine,
				constant.Region.StartColumn,
				ref hasBackup);
			// do formatting
			AddConstantDeclaration(textDocument, constant.Region.StartLine + 1, 1);
			// log it
			EnvDTE.TextPoint textPoint = null;
			try
			{
				textPoint = textDocument.StartPoint;
				EnvDTE.EditPoint editPoint = textPoint.CreateEditPoint();
				editPoint.MoveToLineAndOffset(
					constant.Region.StartLine + 1,
					1);
				// add view item and use
				// mainPart.Region.End.Position for position because
				// it was not altered yet
				viewItems.Add(new OutputViewItem(
					"  Added new constant ...\n",
					destinationProjectFile,
					"  Added new constant in file '{0}' at line {1}, col {2} ...",
					editPoint));
			}
			finally
			{
				MemoryUtil.ReleaseComObject<EnvDTE.TextPoint>(ref textPoint);
			}
			// set the found flag
			addConstantDeclaration = true;
		}

		/// <summary>
		/// Ask text document for constant definition and insert the exect number of
		/// new lines and offset values.
		/// </summary>
		/// <param name="editor">The syntax editor object.</param>
		/// <param name="projectFile">The project file.</param>
		/// <param name="line">The number of lines of the inserted declaration.</param>
		private void GetConstantDeclarationTextInfo(
			SyntaxEditor editor,
			IProjectFile projectFile,
			ref int line)
		{
			// an convenient accessor over SyntaxEditor document property
			Document document = editor.Document;
			// get definition lines
			IMember member = constant.Literals[0].Parent as IMember;
			// check against null
			if (member != null)
			{
				IRegion region = member.Region;
				// Position is zero-based while IRegion lines are one-based, so StartLine - 1 picks
				// the member's first line. The slice up to StartColumn - 1 copies that line's
				// indentation onto the previewed declaration.
				Position pos = new Position(region.StartLine - 1, 0);
				// get line offset in current document
				int lineOffset = document.ConvertPositionToOffset(pos);
				string prefixString = document.GetText(lineOffset, region.StartColumn - 1);
				// get ambience object
				IAmbience ambience =
					AmbienceService.CurrentAmbience(constant.ProjectFile);
				string constantDeclaration = Environment.NewLine +
					prefixString + ambience.Convert(constant, constant.Literals[0]);
				// get the occurencen offset in current document
				line = SaveDocumentSyntaxEditorHelper.CountLineBreaks(constantDeclaration);
				SaveDocumentSyntaxEditorHelper.InsertTextAtLineColumn(
					document,
					constantDeclaration,
					constant.Region.StartLine,
					constant.Region.StartColumn);
				// constant was added
				addConstantDeclaration = true;
			}
		}

		/// <summary>
		/// Formats the newly inserted constant declaration line in the source file.
		/// </summary>
		/// <param name="document">The file object where the declaration was added.</param>
		/// <param name="line">The line of the inserted declaration.</param>
		/// <param name="offset">The column where the formatting starts.</param>
		private void AddConstantDeclaration(
			EnvDTE.TextDocument document,
			int line,
			int offset)
		{
			EnvDTE.TextPoint textPoint = null;
			EnvDTE.EditPoint pStart = null;
			EnvDTE.EditPoint pEnd = null;
			try
			{
				textPoint = document.StartPoint;
				pStart = textPoint.CreateEditPoint();
				pEnd = textPoint.CreateEditPoint();
				pStart.MoveToLineAndOffset(line, offset);
				// move the end point to the end of the same line
				pEnd.MoveToPoint(pStart);
				// The formatting range covers the rest of the inserted line only, from the given
				// column to the end of that line.
				pEnd.EndOfLine();
				// do formatting
				IAmbienceAddInService ambienceAddInService =
					(IAmbienceAddInService)ServiceManager.Services.GetService(
					typeof(IAmbienceAddInService));
				// Uses the IDE's own formatting for the new line only, so the surrounding code
				// keeps its layout.
				ambienceAddInService.FormatRegionInTextDocument(pStart, pEnd);
			}
			finally
			{
				// release COM object
				MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref pStart);
				MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref pEnd);
				MemoryUtil.ReleaseComObject<EnvDTE.TextPoint>(ref textPoint);
			}
		}
		#endregion Methods

		#region Dispose Pattern Methods
		/// <summary>
		/// Releases all resources used by this object.
		/// </summary>
		/// <param name="disposing">True to release both managed and unmanaged
		/// resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			// The base Dispose runs only on the disposing path. The output items, constant and
			// types are not cleared here.
			if (disposing)
			{
				// call base class Dispose to clean base native managed resources 
				base.Dispose(disposing);
				// clean up resources managed by this object 
				this.ambienceAddInService = null;
				// release a reference on output view service
				this.outputViewService = null;
				// release the mainFileRegions collection
				mainFileRegions = null;
			}
		}
		#endregion Dispose Pattern Methods
	}
}

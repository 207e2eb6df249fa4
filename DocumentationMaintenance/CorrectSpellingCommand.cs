/*
 * Handles the spelling-correction menu commands in the code editor. A command id at or above a
 * fixed base maps to an index into the alternate spellings of the current misspelled word.
 * CommandFlags labels each menu entry with an alternate, or with "Rename to..." for the index just
 * past the list. HandleCommand applies the chosen spelling or asks for a new one. The current word
 * comes from the spelling report window when it is initialized, and otherwise from the active
 * adornment entry of the open document. OnCorrectSpelling performs the edit inside one undo
 * context, renaming identifiers across their scope, renaming within a region or replacing plain
 * text, and then updates the report window and adornments.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using EnvDTE;
using EnvDTE80;

using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Wrappers;
using TalreLio.Refactoring.Commands;
using TalreLio.Refactoring.Utils;
using TalreLio.Spelling;
using IServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
using TalreLio.Spelling.Parsers;
using Word = TalreLio.Spelling.Word;

namespace DocumentationMaintenance
{
	/// <summary>
	/// One instance serves one menu entry; the command id and window handle it reads are set only
	/// by the two-argument constructor.
	/// </summary>
	internal class CorrectSpellingCommand : ActiveCodeDocument
	{
		/// <summary>
		/// Base of the command id range: an id at or above it gives index = id - base, so id 10247
		/// means index 2.
		/// </summary>
		private const uint CorrectSpellingCommandStart = 10245;

		/// <summary>
		/// Leaves the command id and window handle unassigned here; Execute is the entry point that
		/// does not read them.
		/// </summary>
		public CorrectSpellingCommand()
		{
		}

		/// <summary>
		/// The window handle is where SetCommandText writes the menu entry's label during the
		/// status query.
		/// </summary>
		public CorrectSpellingCommand(uint cmdId,
			IntPtr windowHandle)
		{
			this.commandId = cmdId;
			this.windowHandle = windowHandle;
		}

		#region Public Methods

		/// <summary>
		/// Status query: with three alternates, indices 0 to 2 show the alternate words, index 3
		/// shows "Rename to..." and both return supported and enabled; index 4 and above, a missing
		/// word or any exception fall through to 0.
		/// </summary>
		public override OLECMDF CommandFlags()
		{
			try
			{
				if (commandId >= CorrectSpellingCommandStart)
				{
					UnhandledExceptionManager.LogHandler("CorrectSpellingCommandImplementation->QueryStatus-> cmdId: " +
						commandId.ToString());

					// Cannot underflow, because the check above guarantees commandId is at least
					// the base.
					uint commandIndex = commandId - CorrectSpellingCommandStart;

					UnhandledExceptionManager.LogHandler("CorrectSpellingCommandImplementation->QueryStatus-> commandIndex: " +
						commandIndex.ToString());

					Word word = null;
					WordElement we = null;

					// A failed lookup is only logged; word and we stay null and the method ends by
					// returning 0.
					try
					{
						GetCurrentWordDetails(ApplicationObject,
							out word,
							out we);
					}
					catch (Exception ex)
					{
						UnhandledExceptionManager.LogExceptionHandler(ex);
					}

					if (word == null)
					{
						UnhandledExceptionManager.LogHandler("CorrectSpellingCommandImplementation->QueryStatus-> word == null");
					}

					if (we == null)
					{
						UnhandledExceptionManager.LogHandler("CorrectSpellingCommandImplementation->QueryStatus-> we == null");
					}

					if (word != null &&
						we != null)
					{
						try
						{
							List<string> alternates = word.GetAlternateSpellings(we);

							if (alternates != null)
							{
								UnhandledExceptionManager.LogHandler("CorrectSpellingCommandImplementation->QueryStatus-> alternates count == " +
									alternates.Count.ToString());

								// The index is cast to int to compare with the list count and to
								// index the list.
								if ((int)commandIndex < alternates.Count)
								{
									UnhandledExceptionManager.LogHandler("CorrectSpellingCommandImplementation->QueryStatus-> alternate == " +
										alternates[(int)commandIndex]);

									WindowHelper2.SetCommandText(windowHandle,
										alternates[(int)commandIndex]);

									return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
								}

								// The entry one past the last alternate is the manual rename
								// entry.
								if (commandIndex == alternates.Count)
								{
									WindowHelper2.SetCommandText(windowHandle,
										"Rename to...");

									return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
								}
							}
							else
							{
								UnhandledExceptionManager.LogHandler("CorrectSpellingCommandImplementation->QueryStatus-> alternates == null");
							}
						}
						catch (Exception ex)
						{
							UnhandledExceptionManager.LogExceptionHandler(ex);
						}
					}
					else
					{
						UnhandledExceptionManager.LogHandler("CorrectSpellingCommandImplementation->QueryStatus-> word == null");
					}
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}

			UnhandledExceptionManager.LogHandler("CorrectSpellingCommandImplementation->QueryStatus-> retuns 0");

			// No flags set means the entry is neither supported nor enabled, so it is not offered.
			return 0;
		}

		/// <summary>
		/// Uses the same id-to-index mapping as CommandFlags, but any index at or beyond the
		/// alternate count opens the rename dialog, not only the one labelled "Rename to...". The
		/// vaIn and vaOut arguments are not read.
		/// </summary>
		public override void HandleCommand(
			IntPtr vaIn,
			IntPtr vaOut)
		{
			uint cmdId = this.commandId;

			if (cmdId >= CorrectSpellingCommandStart)
			{
				uint commandIndex = cmdId - CorrectSpellingCommandStart;

				EnvDTE80.DTE2 owner = ApplicationObject;
				Word word;
				WordElement we;

				GetCurrentWordDetails(owner,
					out word,
					out we);

				if (word != null &&
					we != null)
				{
					// When the report window holds a word, that word's source file is first opened
					// as the active document, and the command stops if opening returns null; an
					// exception here is only logged and correction continues.
					try
					{
						IPackageService ps = (IPackageService)ServiceManager.Services.GetService(
							typeof(IPackageService));

						if (ps != null)
						{
							Package package = (Package)ps.ServiceProvider;

							SpellingReportWindow reportWindow = package.FindToolWindow(typeof(SpellingReportWindow),
								0,
								false) as SpellingReportWindow;

							if (reportWindow != null &&
								reportWindow.IsInitialized())
							{
								IAmbienceAddInService aaas = (IAmbienceAddInService)ServiceManager.Services.GetService(
									typeof(IAmbienceAddInService));

								if (aaas != null)
								{
									if (aaas.OpenFileInActiveDocument(reportWindow.GetReportData().WordElement.SourceLine.SourceFile.ToString()) == null)
									{
										return;
									}
								}
							}
						}
					}
					catch (Exception ex)
					{
						UnhandledExceptionManager.LogExceptionHandler(ex);
					}

					// Alternates are computed again here rather than taken from the earlier status
					// query.
					List<string> alternates = word.GetAlternateSpellings(we);

					/* ***** ALTERNATES **** */
					if (alternates != null)
					{
						if (commandIndex < alternates.Count)
						{
							OnCorrectSpelling(we,
								alternates[(int)commandIndex]);

							return;
						}

						EnvDTE80.DTE2 owner2 = ApplicationObject;
						string wordText = we.Word;
						// Only words inside source symbols count as camel words for the rename
						// dialog.
						bool camelWord = (we.Flags == ParsedWordFlags.InSourceSymbol);
						string newWord = OnRenameToDialog(owner2,
							wordText,
							camelWord);

						// A null result means the dialog was not confirmed, so nothing is changed.
						if (newWord != null)
						{
							OnCorrectSpelling(we,
								newWord);
						}
					}
				}
			}
		}

		/// <summary>
		/// Corrects the word to the given spelling; a null one is asked for in the rename dialog.
		/// </summary>
		public void Execute(WordElement we, string newWord)
		{
			OnCorrectSpelling(we, newWord);
		}

		/// <summary>
		/// Requires a non-null word element, since it is dereferenced at once. Returns without
		/// change when the element has no source file, when the add-in service or its DTE is
		/// missing, or when the dialog is cancelled. A null newWord makes this method ask for the
		/// word itself.
		/// </summary>
		public virtual void OnCorrectSpelling(
			WordElement we,
			string newWord)
		{
			try
			{
				if (we.SourceLine != null &&
					we.SourceLine.SourceFile != null)
				{
					IAmbienceAddInService aaas = (IAmbienceAddInService)ServiceManager.Services.GetService(
						typeof(IAmbienceAddInService));

					if (aaas == null)
					{
						return;
					}

					_DTE dte = aaas.ApplicationObject;

					if (dte == null)
					{
						return;
					}

					if (newWord == null)
					{
						// ask for new word
						newWord = OnRenameToDialog(dte,
							we.Word,
							we.Flags == ParsedWordFlags.InSourceSymbol);
					}

					if (newWord == null)
					{
						// canceled by user
						return;
					}

					// If an undo context is already open, this edit joins it and neither opens nor
					// closes it; otherwise it opens its own and closes it in the finally block, so
					// the whole correction undoes in one step.
					bool undoContextIsOpen = (DTEWrapper.GetUndoContext(dte) != null) ?
						DTEWrapper.GetUndoContext(dte).IsOpen :
						false;

					try
					{
						if (!undoContextIsOpen)
						{
							if (DTEWrapper.GetUndoContext(dte) != null)
							{
								DTEWrapper.GetUndoContext(dte).Open("GhostDoc Action: Correct Spelling",
									false);
							}
						}

						IProjectFile pf = null;
						// The first project file matching the path is used; a null or empty
						// collection leaves pf null and selects plain text replacement below.
						ProjectFileCollection pfc = GetProjectFilesByFileName(we.SourceLine.SourceFile.ToString());

						if (pfc != null)
						{
							if (pfc.Count > 0)
							{
								pf = pfc[0];
							}
						}

						int line;
						int column;
						int endLine;
						int endColumn;

						// The region comes from the active adornment entry, shifted to one-based
						// numbers, or stays at zeros when there is none.
						GetCurrentWordRegion(dte,
							pf,
							out line,
							out column,
							out endLine,
							out endColumn);

						/* **** PROJECT FILE **** */
						if (pf != null)
						{
							string oldWord = we.Word;
							object found = null;
							ProjectFileSortedRegionsDictionary sortedRegions = null;

							// Only words in source symbols try a scope-wide search, which can
							// widen oldWord and newWord to the whole identifier and the region to
							// its scope.
							if (we.Flags == ParsedWordFlags.InSourceSymbol)
							{
								GetIdentifiersFromWordWithinScope(we,
									pf,
									ref oldWord,
									ref newWord,
									ref line,
									ref column,
									ref endLine,
									ref endColumn,
									out found,
									out sortedRegions);
							}

							// A plain region rename runs only when no scope regions were found.
							// Otherwise every identifier reference is renamed.
							if (sortedRegions == null)
							{
								// The renamer is disposed in finally even if Execute throws.
								RegionRenamer renamer = new RegionRenamer(pf,
										oldWord,
										newWord,
										line,
										column,
										endLine,
										endColumn);

								try
								{
									renamer.Execute();
								}
								finally
								{
									((IDisposable)renamer).Dispose();
								}
							}
							else
							{
								// Renames every reference region that the identifier search
								// collected for the definition.
								RenameOperation operation = new RenameOperation(found,
									oldWord,
									sortedRegions,
									newWord);

								try
								{
									operation.Execute();
								}
								finally
								{
									((IDisposable)operation).Dispose();
								}
							}
						}
						else
						{
							// Without a project file the word is replaced as text in the file
							// within the word's region.
							RegionTextReplacer replacer = new RegionTextReplacer(we.SourceLine.SourceFile.ToString(),
								we.Word,
								newWord,
								line,
								column,
								endLine,
								endColumn);

							try
							{
								replacer.Apply();
							}
							finally
							{
								((IDisposable)replacer).Dispose();
							}
						}

						// FindToolWindow is called with create set to true here, so the report
						// window is created if needed before the corrected element is added to it.
						IPackageService ps = (IPackageService)ServiceManager.Services.GetService(
							typeof(IPackageService));

						if (ps != null)
						{
							SpellingReportWindow reportWindow = ((Package)ps.ServiceProvider).FindToolWindow(typeof(SpellingReportWindow),
									0,
									true) as SpellingReportWindow;

							if (reportWindow != null)
							{
								reportWindow.AddWordElement(we);
							}
						}
						
						// After clearing the word's adornment, the file's active entry is reset if
						// it still points at this element, so later lookups do not return the
						// corrected word.
						SpellingAdornmentManager.Instance().ClearSpellingWord(we);

						if (SpellingAdornmentManager.Instance().FileAdornments.ContainsKey(we.SourceLine.SourceFile.ToString()))
						{
							SpellingFileAdornment daa = SpellingAdornmentManager.Instance().FileAdornments[we.SourceLine.SourceFile.ToString()];

							if (daa != null)
							{
								if (daa.GetActiveEntry() != null)
								{
									if (daa.GetActiveEntry().WordElement == we)
									{
										daa.SetActiveEntry(null);
									}
								}
							}
						}

						SpellingWorkersPool.GetInstance().ResetFileTimestamp(pf);
					}
					catch (Exception ex)
					{
						// Errors in the edit are logged here, and the finally block still closes
						// an undo context this method opened.
						UnhandledExceptionManager.LogExceptionHandler("Error correcting spelling",
							ex);
					}
					finally
					{
						if (!undoContextIsOpen)
						{
							if (DTEWrapper.GetUndoContext(dte) != null)
							{
								DTEWrapper.GetUndoContext(dte).Close();
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The exception service is used without a null check.
				IHandledExceptionService ehs = (IHandledExceptionService)ServiceManager.Services.GetService(
					typeof(IHandledExceptionService));

				ehs.LogExceptionHandler(ex);
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Resolves the object at the word's position and the identifier there; with no identifier
		/// or no definition it returns with sortedRegions null, so the caller falls back to a
		/// region rename. Otherwise the region becomes the identifier's scope and the matching
		/// references are collected. Example: oldWord "Recieve", newWord "receive", identifier
		/// "RecieveData" gives newWord "ReceiveData" and oldWord "RecieveData".
		/// </summary>
		private void GetIdentifiersFromWordWithinScope(WordElement we,
			IProjectFile pf,
			ref string oldWord,
			ref string newWord,
			ref int line,
			ref int column,
			ref int endLine,
			ref int endColumn,
			out object found,
			out ProjectFileSortedRegionsDictionary sortedRegions)
		{
			sortedRegions = null;

			int position = line;
			int posColumn = column;

			IParserService ps = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			found = ps.GetObjectFromCursorPosition(pf,
				position,
				posColumn,
				true);

			// Search for Definition
			IIdentifier identifier = GetIdentifierCurrentMember(ref found,
				pf,
				position,
				posColumn,
				false);

			if (identifier == null ||
				identifier.Definition == null)
			{
				return;
			}

			IScope scope = identifier;

			if (scope.Region != null)
			{
				line = scope.Region.StartLine;
				column = scope.Region.StartColumn;
				endLine = scope.Region.EndLine;
				endColumn = scope.Region.EndColumn;
			}

			if (identifier.Name != null)
			{
				// Only a name strictly longer than the word is rewritten; an identifier equal in
				// length keeps the words as given.
				if (identifier.Name.Length > oldWord.Length)
				{
					if (identifier.Name.IndexOf(oldWord,
						StringComparison.CurrentCultureIgnoreCase) >= 0)
					{
						// oldWord is contained in identifier.Name
						if (char.IsUpper(oldWord[0]))
						{
							if (!char.IsUpper(newWord[0]))
							{
								newWord = char.ToUpper(newWord[0]) + newWord.Substring(1);
							}
						}

						// return replaced string
						newWord = identifier.Name.Replace(oldWord,
							newWord);

						// return identifier name
						oldWord = identifier.Name;
					}
				}
			}

			// begin search within scope
			if (found != null)
			{
				// Base search is requested only when both the found object and the definition are
				// members and MemberHelper reports overloads, using the project's case
				// sensitivity.
				bool searchForBase = false;

				if (found is IMember)
				{
					if (identifier.Definition is IMember)
					{
						if (pf != null)
						{
							if (pf.Project != null)
							{
								searchForBase = MemberHelper.IsContainsOverloads(found as IMember,
									pf.Project.CaseSensitive,
									true);
							}
						}
					}
				}

				if (found != null &&
					pf != null)
				{
					// Searches for references to the definition; the command is disposed even if
					// Run throws, in which case sortedRegions stays null and the exception reaches
					// the caller.
					SearchForIdentifiersCommand sfic = new SearchForIdentifiersCommand(
						pf,
						identifier.Definition,
						null,
						null,
						searchForBase,
						false);

					sfic.Identifier = identifier;

					try
					{
						sfic.Run();

						sortedRegions = sfic.ProjectFileSortedRegions;
					}
					finally
					{
						sfic.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Returns null when the file name is null or the project service is unavailable.
		/// </summary>
		private ProjectFileCollection GetProjectFilesByFileName(string fileName)
		{
			ProjectFileCollection pfc = null;

			if (fileName != null)
			{
				IProjectService pds = (IProjectService)ServiceManager.Services.GetService(
					typeof(IProjectService));

				if (pds != null)
				{
					pfc = pds.GetProjectFilesByFileName(fileName);
				}
			}

			return pfc;
		}

		/// <summary>
		/// Prefers the word held by an initialized spelling report window. Otherwise it takes the
		/// active entry of the adornment for the peeked document's file, and both outputs stay null
		/// when that file has no adornment or no active entry.
		/// </summary>
		private void GetCurrentWordDetails(_DTE owner,
			out Word word,
			out WordElement we)
		{
			string fileName;

			// try to get word information from the spelling report window
			try
			{
				IPackageService ps = (IPackageService)ServiceManager.Services.GetService(
					typeof(IPackageService));

				if (ps != null)
				{
					SpellingReportWindow reportWindow = ((Package)ps.ServiceProvider).FindToolWindow(
						typeof(SpellingReportWindow),
						0,
						false) as SpellingReportWindow;

					if (reportWindow != null)
					{
						if (reportWindow.IsInitialized())
						{
							word = reportWindow.GetReportData().Word;
							we = reportWindow.GetReportData().WordElement;

							return;
						}
					}
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}

			// try to get it from dte document
			word = null;
			we = null;
			// Errors while finding the peeked document are ignored, and the lookup goes on with
			// whatever name was read.
			fileName = string.Empty;

			try
			{
				Document doc = DocumentLocator.FindPeekDocument(owner);

				if (doc != null)
				{
					fileName = doc.FullName;
				}
			}
			catch (Exception)
			{
			}

			if (fileName != null)
			{
				if (SpellingAdornmentManager.Instance().FileAdornments.ContainsKey(fileName))
				{
					SpellingFileAdornment daa = SpellingAdornmentManager.Instance().FileAdornments[fileName];

					if (daa != null &&
						daa.GetActiveEntry() != null)
					{
						word = daa.GetActiveEntry().Word;
						we = daa.GetActiveEntry().WordElement;
					}

					return;
				}
			}

			UnhandledExceptionManager.LogHandler("GetCurrentWordDetails: FileAdornments does not contain file \"" +
				((fileName == null) ? "null" : fileName) +
				"\"");
		}

		/// <summary>
		/// The project file name is the default, but the active document's name overrides it when
		/// available. Outputs stay zero when the file has no adornment or no active entry.
		/// </summary>
		private void GetCurrentWordRegion(_DTE owner,
			IProjectFile pf,
			out int line,
			out int column,
			out int endLine,
			out int endColumn)
		{
			line = 0;
			column = 0;
			endLine = 0;
			endColumn = 0;

			string fileName = (pf != null) ?
				pf.FullName :
				null;

			/* *** first of all try to get location from dte *** */
			try
			{
				Document doc = owner.ActiveDocument;

				if (doc != null)
				{
					fileName = doc.FullName;
				}
			}
			catch (Exception)
			{
			}

			/* *** secondly *** */
			if (fileName != null)
			{
				if (SpellingAdornmentManager.Instance().FileAdornments.ContainsKey(fileName))
				{
					SpellingFileAdornment daa = SpellingAdornmentManager.Instance().FileAdornments[fileName];

					if (daa != null &&
						daa.GetActiveEntry() != null)
					{
						line = daa.GetActiveEntry().GetStartLine() + 1;
						column = daa.GetActiveEntry().GetStartIndex() + 1;
						endLine = daa.GetActiveEntry().GetEndLine() + 1;
						endColumn = daa.GetActiveEntry().GetEndIndex() + 1;
					}

					return;
				}
			}

			UnhandledExceptionManager.LogHandler("GetWordRegion: FileAdornments does not contain file \"" +
				((fileName == null) ? "null" : fileName) +
				"\"");
		}

		/// <summary>
		/// Uses the inherited cursor state. If the cursor is in a comment, the comment is what the
		/// dialog works on; otherwise the identifier there is found and its definition replaces
		/// ObjectUnderCursor. Case sensitivity defaults to true without a project. Returns null
		/// unless the dialog ends with OK.
		/// </summary>
		private string OnRenameToDialog(_DTE owner,
			string wordText,
			bool camelWord)
		{
			string mainParam;

			bool loc = GetObjectUnderCursor(false,
				out mainParam);

			ICompilationUnit pr = null;
			bool caseSensitive = true;

			if (CurrentProjectFile != null)
			{

				if (CurrentProjectFile.Project != null)
				{
					caseSensitive = CurrentProjectFile.Project.CaseSensitive;

					IParserService ps = (IParserService)ServiceManager.Services.GetService(
						typeof(IParserService));

					pr = ps.GetCompilationUnitFromProjectFile(CurrentProjectFile);
				}
			}

			IIdentifier found = null;
			IComment comment = GetCommentFromLineColumn(pr,
				CursorLine,
				CursorColumn);

			if (comment == null)
			{
				found = GetIdentifierCurrentMember(ref ObjectUnderCursor,
					CurrentProjectFile,
					CursorLine,
					CursorColumn,
					false);

				if (found != null)
				{
					if (found.Definition != null)
					{
						ObjectUnderCursor = found.Definition;
					}
				}
			}

			string newWord = null;

			// The dialog starts from the identifier's full name when one was found, otherwise from
			// the word text.
			RenameForm rt = new RenameForm(
				(found != null) ? found.Name : wordText,
				(comment != null) ?
					comment :
					ObjectUnderCursor,
				pr,
				camelWord,
				caseSensitive);

			try
			{
				if (rt.ShowDialog(GetWinWrapper()) != DialogResult.OK)
				{
					return null;
				}

				newWord = rt.GetNewName();
			}
			finally
			{
				rt.Dispose();
			}

			return newWord;
		}

		/// <summary>
		/// Picks the identifier collection by the kind of object: a member (prepared first and
		/// written back through the ref), a type, or a namespace under the cursor, and returns the
		/// identifier at the given position or null. Both callers pass cleanup false, so a prepared
		/// member is not cleaned up.
		/// </summary>
		private IIdentifier GetIdentifierCurrentMember(
			ref object member,
			IProjectFile pf,
			int line,
			int column,
			bool cleanup)
		{
			IdentifierCollection ic = null;
			IMember im = member as IMember;

			try
			{
				if (im != null)
				{
					PrepareForRenameMember(ref im);

					IdentifierHelper.GetIdentifiersFromMember(im,
						out ic);

					member = im;
				}
				else
				{
					IClassBase icb = member as IClassBase;

					if (icb != null)
					{
						IdentifierHelper.GetIdentifiersFromType(pf,
							icb,
							out ic);
					}
					else
					{
						INamespaceDeclaration ins = ObjectUnderCursor as INamespaceDeclaration;

						if (ins != null)
						{
							IdentifierHelper.GetIdentifiersFromNamespace(ins,
								out ic);
						}
					}
				}

				if (ic == null)
				{
					return null;
				}

				return ic.SearchByLineAndColumn(line, column);
			}
			finally
			{
				if (cleanup)
				{
					if (im != null)
					{
						CleanupMember(im);
					}
				}
			}
		}

		/// <summary>
		/// An anonymous method is cleaned up through its parent member, matching how
		/// PrepareForRenameMember deserializes it.
		/// </summary>
		private void CleanupMember(IMember member)
		{
			if (member != null)
			{
				if (member is IAnonymousMethod)
				{
					((IAnonymousMethod)member).ParentMember.Cleanup();
				}
				else
				{
					member.Cleanup();
				}
			}
		}

		/// <summary>
		/// For an anonymous method the parent is deserialized and the method is fetched again by
		/// its stored index, so the returned reference is the parent's current entry after
		/// deserialization.
		/// </summary>
		private void PrepareForRenameMember(ref IMember member)
		{
			if (member != null)
			{
				if (member is IAnonymousMethod)
				{
					int index = ((IAnonymousMethod)member).Index;

					((IAnonymousMethod)member).ParentMember.Deserialize();

					member = ((IAnonymousMethod)member).ParentMember.AnonymousMethods[index];
				}
				else
				{
					member.Deserialize();
				}
			}
		}

		/// <summary>
		/// Comments at the position are searched in XML documentation comments first, then in other
		/// comments; the last match in a collection is returned, and null when there is no
		/// compilation unit or no match.
		/// </summary>
		private static IComment GetCommentFromLineColumn(ICompilationUnit compilationUnit,
			int line,
			int column)
		{
			if (compilationUnit != null)
			{
				CommentCollection cc = compilationUnit.XmlComments;

				if (cc != null)
				{
					cc = cc.SearchByLineColumn(line,
						column);

					if (cc != null)
					{
						if (cc.Count > 0)
						{
							return cc[cc.Count - 1];
						}
					}
				}

				cc = compilationUnit.MiscComments;

				if (cc != null)
				{
					cc = cc.SearchByLineColumn(line,
						column);

					if (cc != null)
					{
						if (cc.Count > 0)
						{
							return cc[cc.Count - 1];
						}
					}
				}
			}

			return null;
		}

		#endregion
	}
}

using System;
using System.Text;

using EnvDTE;

using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Sdk.Commands
{
	/// <summary>
	/// Save "AddMemberCode" command worker.
	/// </summary>
	internal class SaveAddMemberCodeCommand : SaveSingleFileAbstractCommand
	{
		private IMember _member;
		private string _memberText;
		private IStatement _parentStatement;
		private IStatement _statementToInsertBefore;
		private IStatement _statementToInsertAfter;
		private bool _addToBaseConstructorCall;
		private bool _insertAtStart;
		private bool _insertAtEnd;
		private IRegion _regionToInsert;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="member">Member to add code.</param>
		/// <param name="memberText">Text to add in the member.</param>
		/// <param name="startLine">Line number for adding text.</param>
		/// <param name="startColumn">Column number for adding text.</param>
		public SaveAddMemberCodeCommand(IMember member, string memberText, int startLine, int startColumn)
		{
			if(member != null)
				this._projectFile = member.ProjectFile;
			this._member = member;
			this._memberText = memberText;
			// The target is a zero-width region at the given line and column, cloned from the
			// member's region so the member's own region is left untouched; the member must
			// implement IScope here.
			this._regionToInsert = (_member as IScope).Region.Clone();
			this._regionToInsert.StartLine = this._regionToInsert.EndLine = startLine;
			this._regionToInsert.StartColumn = this._regionToInsert.EndColumn = startColumn;

			this._startOutputMessage = "\n" +
				"  ------ Add code into the member operation started: ------\n\n";
			this._succeedOutputMessage = "\n" +
				"  ---------------------- Done ----------------------\n" +
				"  Add code into the member operation was done successfully.\n";
			this._failedOutputMessage = "\n" +
				"  ---------------------- Done ----------------------\n" +
				"  Add code into the member operation failed\n\n";
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="member">Member to add code.</param>
		/// <param name="memberText">Text to add in the member.</param>
		/// <param name="parentStatement">Parent statement of the statement to insert.</param>
		/// <param name="statementToInsertBefore">Statement to insert before.</param>
		/// <param name="statementToInsertAfter">Statement to insert after.</param>
		/// <param name="addToBaseConstructorCall">Specifies if we have to add code into base constructor call.</param>
		/// <param name="insertAtStart">Specifies if we have to add code at the start of member instructions.</param>
		/// <param name="insertAtEnd">Specifies if we have to add code at the end of member instructions.</param>
		public SaveAddMemberCodeCommand(IMember member, string memberText,
			IStatement parentStatement, IStatement statementToInsertBefore, IStatement statementToInsertAfter,
			bool addToBaseConstructorCall, bool insertAtStart, bool insertAtEnd)
		{
			this._projectFile = member.ProjectFile;
			this._member = member;
			this._parentStatement = parentStatement;
			this._statementToInsertBefore = statementToInsertBefore;
			this._statementToInsertAfter = statementToInsertAfter;
			this._memberText = memberText;
			this._addToBaseConstructorCall = addToBaseConstructorCall;
			this._insertAtStart = insertAtStart;
			this._insertAtEnd = insertAtEnd;

			this._startOutputMessage = "\n" +
				"  ------ Add code into the member operation started: ------\n\n";
			this._succeedOutputMessage = "\n" +
				"  ---------------------- Done ----------------------\n" +
				"  Add code into the member operation was done successfully.\n";
			this._failedOutputMessage = "\n" +
				"  ---------------------- Done ----------------------\n" +
				"  Add code into the member operation failed\n\n";
		}

		/// <summary>
		/// We proces here the add member operation.
		/// </summary>
		/// <param name="textDocument">Opened document.</param>
		/// <param name="documentWasChanged">Document changed flag.</param>
		internal protected override void ProcessCommand(TextDocument textDocument, ref bool documentWasChanged)
		{
			// A null or empty text makes this a no-op, and the document is left unchanged.
			if(this._memberText != null && this._memberText.Length > 0)
			{
				// This may append or prepend newlines to _memberText, so it must run before the
				// text is inserted.
				IRegion regionToReplace = GetNewCodeBlockRegion();
				if(regionToReplace != null)
				{
					// Captured before the insertion so the output message points at where the new
					// code begins, not where the edit point ends up.
					int startLine = regionToReplace.StartLine;
					int startColumn = regionToReplace.StartColumn;

					EditPoint editPoint = textDocument.StartPoint.CreateEditPoint();
					// The second point stays at the insertion start while editPoint advances past
					// the inserted text, so the pair brackets the new block for formatting.
					EditPoint startEditPoint = textDocument.StartPoint.CreateEditPoint();
					editPoint.MoveToLineAndOffset(regionToReplace.StartLine, regionToReplace.StartColumn);
					startEditPoint.MoveToPoint(editPoint);

					try
					{
						SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, editPoint, this._memberText);
						// The formatting range is widened to the end of the last inserted line so
						// that its trailing code is reindented too.
						editPoint.EndOfLine();
						this._ambienceAddInService.FormatRegionInTextDocument(startEditPoint, editPoint);
					}
					finally
					{
						// Both COM edit points are released even when insertion or formatting
						// throws.
						MemoryUtilProxy.ReleaseComObject<EditPoint>(ref editPoint);
						MemoryUtilProxy.ReleaseComObject<EditPoint>(ref startEditPoint);
					}
					this._outputStrings.Add(OutputViewService.PrepareOutputText("  Adding code into the member ...\n", this._projectFile.FullName, startLine, startColumn));
				}
			}
		}

		/// <summary>
		/// Calculates the number of added lines.
		/// </summary>
		/// <returns>The number of added lines.</returns>
		private int CalculateNewLineCount()
		{
			int result = 0;
			if(this._memberText != null && this._memberText.Length > 0)
			{
				// Only full Environment.NewLine sequences are counted; for example "a\r\nb\r\n"
				// gives 2, and a lone "\n" is not counted.
				int newLineIndex = this._memberText.IndexOf(Environment.NewLine, 0);
				while(newLineIndex >= 0)
				{
					result++;
					newLineIndex = this._memberText.IndexOf(Environment.NewLine, newLineIndex + 1);
				}
			}
			return result;
		}

		/// <summary>
		/// Gets region for the new code block.
		/// </summary>
		/// <returns>Region for the new code block.</returns>
		private IRegion GetNewCodeBlockRegion()
		{
			// there is a recorded change instance
			if(this._regionToInsert != null)
				return this._regionToInsert;

			// The flags are checked in order: base constructor call, then start, then end, then
			// before/after statements.
			IMethod method = this._member as IMethod;
			ProjectLanguage language = this._member.ProjectFile.Project.Language;
			IRegion regionToReplace = null;
			if(this._addToBaseConstructorCall)
			{
				if(method != null && method.Block != null)
					regionToReplace = method.Block.Region.Clone();
			}
			else if(this._insertAtStart)
			{
				if(this._parentStatement == null)
					regionToReplace = this.GetNewCodeBlockRegionAtStart(method, language);
				else
					regionToReplace = this.GetNewCodeBlockRegionAtStart(this._parentStatement, language);
			}
			else if(this._insertAtEnd)
			{
				if(this._parentStatement == null)
					regionToReplace = this.GetNewCodeBlockRegionAtEnd(method, language);
				else
					regionToReplace = this.GetNewCodeBlockRegionAtEnd(this._parentStatement, language);
			}
			else if(this._statementToInsertBefore == null && this._statementToInsertAfter == null)
			{
				if(this._parentStatement == null)
				{
					if(method != null && method.Block != null)
					{
						// With existing statements, the text goes at column 1 of the first
						// statement's line, and a newline is appended so that statement is pushed
						// below the new code.
						if(method.Block.Statements != null && method.Block.Statements.Count > 0)
						{
							regionToReplace = method.Block.Statements[0].Region.Clone();
							regionToReplace.StartColumn = 1;
							this._memberText += Environment.NewLine;
						}
						else
							regionToReplace = this.GetNewCodeBlockRegionAtStart(method, language);
					}
				}
				else
				{
					// This mirrors the method case, using the parent statement's first child
					// instead of the method body's first statement.
					if(this._parentStatement.Statements != null && this._parentStatement.Statements.Count > 0)
					{
						regionToReplace = this._parentStatement.Statements[0].Region.Clone();
						regionToReplace.StartColumn = 1;
						this._memberText += Environment.NewLine;
					}
					else
						regionToReplace = this.GetNewCodeBlockRegionAtStart(this._parentStatement, language);
				}
			}
			else if(this._statementToInsertBefore != null)
			{
				// The region is collapsed to the start of the anchor statement, so the text lands
				// immediately before it.
				regionToReplace = this._statementToInsertBefore.Region.Clone();
				regionToReplace.EndLine = regionToReplace.StartLine;
				regionToReplace.EndColumn = regionToReplace.StartColumn;
			}
			else if(this._statementToInsertAfter != null)
			{
				// region of a statement is ended with a new line char
				regionToReplace = this._statementToInsertAfter.Region.Clone();
				// The region starts where the anchor statement ends and spans to column 1 of the
				// next line.
				regionToReplace.StartLine = regionToReplace.EndLine;
				regionToReplace.StartColumn = regionToReplace.EndColumn;

				regionToReplace.EndLine ++;
				regionToReplace.EndColumn = 1;
				// A newline is put before the text to separate it from the anchor statement, and
				// one is ensured after it so following code stays on its own line.
				this._memberText = Environment.NewLine + this._memberText;
				if(!this._memberText.EndsWith(Environment.NewLine))
					this._memberText += Environment.NewLine;
			}
			return regionToReplace;
		}

		/// <summary>
		/// Gets a region for the new code block inserted at the start of parent block.
		/// </summary>
		/// <param name="method">Parent method.</param>
		/// <param name="language">Parent language.</param>
		/// <returns>A region for the new code block.</returns>
		private IRegion GetNewCodeBlockRegionAtStart(IMethod method, ProjectLanguage language)
		{
			IRegion regionToReplace = null;
			// C# methods must have bodies
			if(method != null && method.Block != null)
			{
				if(language.Equals(ProjectLanguage.CSharp))
				{
					regionToReplace = method.Block.Region.Clone();
					// Moving one column past the block's start puts the text just inside the
					// opening brace.
					regionToReplace.StartColumn ++;
					this._memberText = Environment.NewLine + TrimSpecialCharacters(this._memberText);
				}
				else
				{
					// VB.NET: must move with 2 lines into the body of the method
					regionToReplace = method.DeclarationRegion.Clone();
					// VB has no opening brace, so the text is anchored at the end of the
					// declaration instead.
					regionToReplace.StartLine = regionToReplace.EndLine;
					regionToReplace.StartColumn = regionToReplace.EndColumn;

					regionToReplace.EndLine = regionToReplace.EndLine + 2;
					regionToReplace.EndColumn = 1;
					this._memberText = Environment.NewLine + TrimSpecialCharacters(this._memberText);
				}
			}
			return regionToReplace;
		}

		/// <summary>
		/// Gets a region for the new code block inserted at the start of parent block.
		/// </summary>
		/// <param name="parentStatement">Parent statement.</param>
		/// <param name="language">Parent language.</param>
		/// <returns>A region for the new code block.</returns>
		private IRegion GetNewCodeBlockRegionAtStart(IStatement parentStatement, ProjectLanguage language)
		{
			IRegion regionToReplace = null;
			if(language.Equals(ProjectLanguage.CSharp))
			{
				regionToReplace = parentStatement.Region.Clone();
				// As for methods, stepping one column past the statement's start places the text
				// just inside its opening brace.
				regionToReplace.StartColumn ++;
				this._memberText = Environment.NewLine + TrimSpecialCharacters(this._memberText);
			}
			else
			{
				// VB.NET: must move with 2 lines into the body of the method
				regionToReplace = parentStatement.Region.Clone();
				// For VB, the text is anchored at the end of the parent statement's region.
				regionToReplace.StartLine = regionToReplace.EndLine;
				regionToReplace.StartColumn = regionToReplace.EndColumn;
				regionToReplace.EndLine = regionToReplace.EndLine + 2;
				regionToReplace.EndColumn = 1;
				this._memberText = Environment.NewLine + TrimSpecialCharacters(this._memberText);
			}
			return regionToReplace;
		}

		/// <summary>
		/// Gets a region for the new code block inserted at the end of parent block.
		/// </summary>
		/// <param name="method">Parent method.</param>
		/// <param name="language">Parent language.</param>
		/// <returns>A region for the new code block.</returns>
		private IRegion GetNewCodeBlockRegionAtEnd(IMethod method, ProjectLanguage language)
		{
			IRegion regionToReplace = null;
			if(method == null)
				return regionToReplace;
			if(language.Equals(ProjectLanguage.CSharp))
			{
				regionToReplace = method.Block.Region.Clone();
				regionToReplace.StartLine = regionToReplace.EndLine;
				// EndColumn-1 places the text just before the closing brace of the block.
				regionToReplace.StartColumn = regionToReplace.EndColumn-1;
			}
			else
			{
				regionToReplace = method.Region.Clone();
				regionToReplace.StartLine = regionToReplace.EndLine;
				// In VB the text goes at column 1 of the method's last line, which puts it ahead
				// of the closing line.
				regionToReplace.StartColumn = 1;
			}
			// The trailing newline keeps the closing brace or line on its own line after the
			// insertion.
			this._memberText += Environment.NewLine;
			return regionToReplace;
		}

		/// <summary>
		/// Gets a region for the new code block inserted at the end of parent block.
		/// </summary>
		/// <param name="statement">Parent statement.</param>
		/// <param name="language">Parent language.</param>
		/// <returns>A region for the new code block.</returns>
		private IRegion GetNewCodeBlockRegionAtEnd(IStatement statement, ProjectLanguage language)
		{
			IRegion regionToReplace = null;
			if(language.Equals(ProjectLanguage.CSharp))
			{
				regionToReplace = statement.Region.Clone();
				regionToReplace.StartLine = regionToReplace.EndLine;
				regionToReplace.StartColumn = regionToReplace.EndColumn-1;
			}
			else
			{
				regionToReplace = statement.Region.Clone();
				regionToReplace.StartLine = regionToReplace.EndLine;
				regionToReplace.StartColumn = 1;
			}
			this._memberText += Environment.NewLine;
			return regionToReplace;
		}

		/// <summary>
		/// Trims special characters.
		/// </summary>
		/// <param name="inputString">String to trim.</param>
		/// <returns>The trimmed string.</returns>
		private static string TrimSpecialCharacters(string inputString)
		{
			StringBuilder result = new StringBuilder(inputString);
			// Only the first tab is removed; any later tabs remain. For example "\tx\ty" becomes
			// "x\ty".
			int indexOfTabulation = result.ToString().IndexOf("\t");
			if(indexOfTabulation >= 0)
				result = result.Remove(indexOfTabulation, "\t".Length);
			return result.ToString();
		}

		/// <summary>
		/// Releases the managed resources.
		/// </summary>
		/// <param name="disposing">Dispose flag.</param>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				base.Dispose(disposing);
				this._member = null;
				this._statementToInsertAfter = null;
				this._parentStatement = null;
				this._memberText = null;
			}
		}
	}
}

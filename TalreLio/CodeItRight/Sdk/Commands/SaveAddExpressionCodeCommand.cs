/*
 * Inserts a text snippet at a point taken from an expression or a statement: at the expression's
 * start, at its end, or at the end of a line with the new-line flag set. The constructors collapse
 * the element's region to a zero-width point. ProcessCommand turns that point into insertion
 * coordinates with EnvDTE edit points, inserts the text through the proxy and records an output
 * entry.
 */
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Sdk.Commands
{
	/// <summary>
	/// Represents an add code in to existing expression operation in source code file.
	/// </summary>
	internal class SaveAddExpressionCodeCommand : SaveSingleFileAbstractCommand
	{
		private IExpression _expression;
		private string _textToInsert;
		private IRegion _regionToInsert;
		private bool _insertAfter;
		private bool _insertOnNewLine;

		#region Constructors
		/// <summary>
		/// Constructor for SaveAddExpressionCodeCommand class.
		/// </summary>
		public SaveAddExpressionCodeCommand(IExpression expression, string memberText)
		{
			if(expression != null)
				_projectFile = expression.ProjectFile;
			_expression = expression;
			_textToInsert = memberText;
			_regionToInsert = expression.Region.Clone();
			// The region collapses to the expression's start point, so by default the text goes
			// before the expression.
			_regionToInsert.StartLine = _regionToInsert.EndLine = expression.Region.StartLine;
			_regionToInsert.StartColumn = _regionToInsert.EndColumn = expression.Region.StartColumn;

			_startOutputMessage = "\n  ------ Add code into the expression operation started: ------\n\n";
			_succeedOutputMessage = "\n  ---------------------- Done ----------------------\n  Add code into the expression operation was done successfully.\n";
			_failedOutputMessage = "\n  ---------------------- Done ----------------------\n  Add code into the expression operation failed\n\n";
		}

		/// <summary>
		/// Constructor for SaveAddExpressionCodeCommand class.
		/// </summary>
		public SaveAddExpressionCodeCommand(IStatement statement, string memberText)
		{
			if(statement != null)
				_projectFile = statement.Member != null ? statement.Member.ProjectFile : null;
			_textToInsert = memberText;
			_regionToInsert = statement.Region.Clone();
			_regionToInsert.StartLine = _regionToInsert.EndLine = statement.Region.StartLine;
			// Statements use one column past the start and always use new-line mode;
			// ProcessCommand then moves to the end of the statement's first line and inserts there
			// with the new-line flag.
			_regionToInsert.StartColumn = _regionToInsert.EndColumn = statement.Region.StartColumn + 1;
			_insertOnNewLine = true;

			_startOutputMessage = "\n  ------ Add code into the expression operation started: ------\n\n";
			_succeedOutputMessage = "\n  ---------------------- Done ----------------------\n  Add code into the expression operation was done successfully.\n";
			_failedOutputMessage = "\n  ---------------------- Done ----------------------\n  Add code into the expression operation failed\n\n";
		}

		/// <summary>
		/// Constructor for SaveAddExpressionCodeCommand class.
		/// </summary>
		public SaveAddExpressionCodeCommand(IExpression expression, string memberText, bool insertAfter,
			bool insertOnNewLine) : this(expression, memberText)
		{
			// insertAfter moves the collapsed point to the expression's end.
			_insertAfter = insertAfter;
			if(insertAfter)
			{
				_regionToInsert.StartLine = _regionToInsert.EndLine = expression.Region.EndLine;
				_regionToInsert.StartColumn = _regionToInsert.EndColumn = expression.Region.EndColumn;
			}
			_insertOnNewLine = insertOnNewLine;
		}
		#endregion //Constructors

		#region Methods
		/// <summary>
		/// Save the code command.
		/// </summary>
		protected internal override void ProcessCommand(TextDocument textDocument, ref bool documentWasChanged)
		{
			// Null or empty text does nothing, and no output entry is added.
			if(_textToInsert != null && _textToInsert.Length > 0)
			{
				IRegion region = _regionToInsert;
				if(region != null)
				{
					int startLine = region.StartLine;
					int startColumn = region.StartColumn;
					EditPoint startPoint = textDocument.StartPoint.CreateEditPoint();
					startPoint.MoveToLineAndOffset(region.StartLine, region.StartColumn);
					EditPoint endPoint = textDocument.StartPoint.CreateEditPoint();
					endPoint.MoveToLineAndOffset(region.EndLine, region.EndColumn);
					
					// Inserting after uses the region's end, which the constructor collapsed to the
					// expression's end point.
					if(_insertAfter)
					{
						startLine = region.EndLine;
						startColumn = region.EndColumn;
						startPoint.MoveToLineAndOffset(region.EndLine, region.EndColumn);
						endPoint.MoveToLineAndOffset(region.EndLine, region.EndColumn);
					}
					// In new-line mode the coordinates come from the edit point after EndOfLine,
					// whose LineCharOffset is its 1-based column on that line.
					if(_insertOnNewLine)
					{
						startPoint.EndOfLine();
						endPoint.LineDown(1);
						endPoint.StartOfLine();
						startLine = startPoint.Line;
						startColumn = startPoint.LineCharOffset;
					}
					// The finally block releases the edit points even if insertion throws; the
					// output entry is added only after a successful insertion.
					try
					{
						SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, _textToInsert,
							startLine, startColumn, _insertOnNewLine, ref documentWasChanged);
					}
					finally
					{
						MemoryUtilProxy.ReleaseComObject<EditPoint>(ref startPoint);
						MemoryUtilProxy.ReleaseComObject<EditPoint>(ref endPoint);
					}
					_outputStrings.Add(OutputViewService.PrepareOutputText("  Adding code into the expression ...\n",
						_projectFile.FullName, startLine, startColumn));
				}
			}
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Clears the expression and text only when disposing is true.
			if(disposing)
			{
				base.Dispose(disposing);
				_expression = null;
				_textToInsert = null;
			}
		}
		#endregion //Methods
	}
}

/*
 * Replaces an expression's text in the open document with new text. The constructor copies the
 * expression's region and extends its end to the end of the last identifier when that lies further
 * on, so the replaced span covers the whole expression. ProcessCommand deletes that span, inserts
 * the new text at its start and then logs an output line at the start position. Null or empty new
 * text leaves the document unchanged.
 */
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;

namespace TalreLio.CodeItRight.Sdk.Commands
{
	using TalreLio.CodeItRight.Sdk.Core.Utils;

	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.Services;

	internal class SaveReplaceExpressionCodeCommand : SaveSingleFileAbstractCommand
	{
		#region Fields

		private IExpression _expression;
		private string _textToInsert;
		private IRegion _regionToInsert;
		
		#endregion

		public SaveReplaceExpressionCodeCommand(IExpression expression, string newExpressionText)
		{
			if(expression != null)
				_projectFile = expression.ProjectFile;
				
			_expression = expression;
				
			_textToInsert = newExpressionText;
			
			// Cloned so extending the end does not change the expression's own region.
			_regionToInsert = expression.Region.Clone();
			
			if(expression.Identifiers != null && expression.Identifiers.Count > 0)
			{
				IIdentifier lastIdentifier = expression.Identifiers.LastItem;
				
				if(lastIdentifier != null && lastIdentifier.Region != null)
				{
					if(lastIdentifier.Region.EndLine > _regionToInsert.EndLine || (lastIdentifier.Region.EndLine == _regionToInsert.EndLine && lastIdentifier.Region.EndColumn > _regionToInsert.EndColumn))
					{
						_regionToInsert.EndColumn = lastIdentifier.Region.EndColumn;
						_regionToInsert.EndLine = lastIdentifier.Region.EndLine;
					}
				}
			}
			
			_startOutputMessage = "\n  ------ Add code into the expression operation started: ------\n\n";
			_succeedOutputMessage = "\n  ---------------------- Done ----------------------\n  Add code into the expression operation was done successfully.\n";
			_failedOutputMessage = "\n  ---------------------- Done ----------------------\n  Add code into the expression operation failed\n\n";		
		}

		protected internal override void ProcessCommand(TextDocument textDocument, ref bool documentWasChanged)
		{
			if(_textToInsert != null && _textToInsert.Length > 0)
			{
				IRegion regionToInsert = _regionToInsert;
				
				if(regionToInsert != null)
				{
					// The coordinates are read before deletion, so the insertion lands where the
					// old text began.
					int iStartLine = regionToInsert.StartLine; 
					int iStartColumn = regionToInsert.StartColumn;
					int iEndLine = regionToInsert.EndLine;
					int iEndColumn = regionToInsert.EndColumn;
	
					EditPoint startPoint = textDocument.StartPoint.CreateEditPoint();
					startPoint.MoveToLineAndOffset(regionToInsert.StartLine, regionToInsert.StartColumn);
	
					EditPoint endPoint = textDocument.StartPoint.CreateEditPoint();
					endPoint.MoveToLineAndOffset(regionToInsert.EndLine, regionToInsert.EndColumn);
	
					try
					{
						SaveDocumentIDEHelperDecoratorProxy.DeleteTextInRegion(textDocument, iStartLine, iStartColumn, iEndLine, iEndColumn, ref documentWasChanged);
						SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, _textToInsert, iStartLine, iStartColumn, ref documentWasChanged);
					}
					finally
					{
						MemoryUtilProxy.ReleaseComObject(ref startPoint);
						MemoryUtilProxy.ReleaseComObject(ref endPoint);
					}
					
					// Logged only after the delete and insert both return; an exception in either
					// one skips this line.
					_outputStrings.Add(OutputViewService.PrepareOutputText("  Adding code into the expression ...\n", _projectFile.FullName, iStartLine, iStartColumn));
				}
			}
		}

		/// <summary>
		/// Release the unmanaged resources used by the command and optionally release the managed resources.
		/// </summary>
		/// <param name="disposing">
		/// <b>true</b> to release both managed and unmanaged resources; <b>false</b> to release only unmanaged resources.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				base.Dispose (disposing);
				
				// The expression and text references are cleared only on the disposing path.
				_expression = null;
				_textToInsert = null;
			}
		}
	}
}

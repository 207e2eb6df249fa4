using System;
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using System.Drawing;
using System.Windows.Forms;

namespace TalreLio.CodeItRight.Sdk.Commands
{
	using TalreLio.CodeItRight.Sdk.Core.Utils;
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.Services;

	internal class SaveCommentInitExpressionCommand : SaveSingleFileAbstractCommand
	{
		private IExpression _expression;
      
		public SaveCommentInitExpressionCommand(IExpression expression)   
      		{
         		_expression = expression;
			if(expression != null)
				_projectFile = expression.ProjectFile;

         		
         		_startOutputMessage = "\n  ------ Commenting code operation started: ------\n\n";
         		_succeedOutputMessage = "\n  ---------------------- Done ----------------------\n  Commenting code operation was done successfully.\n";
         		_failedOutputMessage = "\n  ---------------------- Done ----------------------\n  Commenting code operation failed\n\n";		
      		}

      		protected internal override void ProcessCommand(TextDocument textDocument, ref bool documentWasChanged)
      		{
			IAmbience ambience = AmbienceService.CurrentAmbience(_projectFile);
			string ambienceString = ambience.ConvertToComment();
			CommentRegion(ambienceString, textDocument, ref documentWasChanged);
		}
		
		/// <summary>
		/// For a field initializer, the span starts where the field name ends in C#, or where the
		/// last type identifier ends in Visual Basic. For C# "int x = 5;" this covers only " = 5".
		/// For an operand of a two-part assignment, the span starts at the enclosing block, so the
		/// whole statement is covered. Otherwise the expression's own region is returned, and null
		/// when it has none.
		/// </summary>
		internal static IRegion GetCommentRegion(IExpression expression, ProjectLanguage language)
		{
			IRegion commentRegion = expression.Region;

			if(commentRegion != null)
			{
				if(expression.Parent is IField && (expression.Parent as IField).DeclarationIdentifier != null)
				{
					IField field = expression.Parent as IField;
					IRegion region = null;
					if(language == ProjectLanguage.CSharp)
				{
						region = field.DeclarationIdentifier.Region;
					}
					else if (language == ProjectLanguage.VisualBasic)
					{
						region = field.DeclarationIdentifier.Region;
						if(region != null && field.ReturnType != null && field.ReturnType.DeclarationIdentifiers != null && field.ReturnType.DeclarationIdentifiers.Count > 0)
						{
							IIdentifier typeIdentifier = field.ReturnType.DeclarationIdentifiers.LastItem;
							
							if(typeIdentifier != null)
								region = typeIdentifier.Region;
						}
					}
					
					if(region != null)
					{
						// Cloned so the region held by the expression in the code model keeps its
						// original start.
						commentRegion = commentRegion.Clone();
						commentRegion.StartColumn = region.EndColumn;
						commentRegion.StartLine = region.EndLine;
						return commentRegion;
					}
				}
				
				IExpression parentExpression = expression.Parent as IExpression;
				
				if(parentExpression != null && parentExpression.ExpressionType == ExpressionType.Assignment && parentExpression.InnerExpressions != null && parentExpression.InnerExpressions.Count == 2)
				{
					IBlock expressionBlock = ExpressionCommonProxy.GetExpressionBlock(expression);
					if(expressionBlock != null)
					{
						IRegion expressionBlockRegion = expressionBlock.Region;
						
						if(commentRegion != null && expressionBlockRegion != null)
						{
							// Only the start moves to the block start; the end stays at the
							// expression's end.
							commentRegion = commentRegion.Clone();
							
							commentRegion.StartColumn = expressionBlockRegion.StartColumn;
							commentRegion.StartLine = expressionBlockRegion.StartLine;
						}
					}
				}
				
				return commentRegion;
			}
			
			return null;
		}

		private void CommentRegion(string commentString, TextDocument textDocument, ref bool documentWasChanged)
		{
			// C# is assumed when the project or its language is not available.
			ProjectLanguage language = ProjectLanguage.CSharp;
			
			if(_projectFile != null && _projectFile.Project != null)
				language = _projectFile.Project.Language;

			IRegion region = GetCommentRegion(_expression, language);

			if(region != null)
			{
				int startLine = region.StartLine;
				int startColumn = region.StartColumn;
				int endLine = region.EndLine;
				int endColumn = region.EndColumn;

				TextPoint documentStartPoint = null;
				EditPoint startPoint = null, endPoint = null;

				try
				{
					documentStartPoint = textDocument.StartPoint;
					startPoint = documentStartPoint.CreateEditPoint();
					endPoint = documentStartPoint.CreateEditPoint();

					startPoint.MoveToLineAndOffset(startLine, startColumn);
					endPoint.MoveToLineAndOffset(endLine, endColumn);

					if(language == ProjectLanguage.CSharp)
					{
						_ambienceAddInService.InsertTextInTextDocument(startPoint, "/*");
						_ambienceAddInService.InsertTextInTextDocument(endPoint, "*/");
					}
					else if (language == ProjectLanguage.VisualBasic)
					{
						// Another field's declaration on the same line would be caught by the
						// commenting, so the fix is refused with CirCorrectException before
						// anything is inserted.
						if(HasMultilpeFieldsDeclarationInline())
							throw new TalreLio.CodeItRight.Sdk.Core.Exceptions.CirCorrectException("Cannot fix because of VB.NET syntax restriction");

						_ambienceAddInService.InsertTextInTextDocument(startPoint, commentString);

						for(int commentLine = endLine; commentLine > startLine; commentLine--)
							SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, commentString, commentLine, 1, ref documentWasChanged);
						
						// When another statement begins on the line where the block ends, a line
						// break at the span end moves it off that line, and the rest of the line
						// is reformatted.
						if(HasMultipleStatementsInline())
						{
							_ambienceAddInService.InsertTextInTextDocument(endPoint, Environment.NewLine);
							_ambienceAddInService.FormatTextDocumentRegion(textDocument, endPoint.Line, endPoint.LineCharOffset, endPoint.Line, endPoint.LineLength);
						}
					}
				}
				finally
				{
					MemoryUtilProxy.ReleaseComObject(ref startPoint);
					MemoryUtilProxy.ReleaseComObject(ref endPoint);
					MemoryUtilProxy.ReleaseComObject(ref documentStartPoint);
				}
			}
         	}

		/// <summary>
		/// True when the next field in the containing class or interface begins on the line where
		/// this field's name ends, such as two fields declared in one line.
		/// </summary>
		private bool HasMultilpeFieldsDeclarationInline()
		{
			if(_expression != null)					
			{
				IField field = _expression.Parent as IField;
				if(field != null)
				{
					IClassInterface parent = field.Parent as IClassInterface;
					
					if(parent != null && parent.Fields != null)
					{
						int fieldIndex = parent.Fields.IndexOf(field);
						
						// The last field in the list has no successor, so it never counts as
						// sharing a line.
						if(fieldIndex >= 0 && fieldIndex < parent.Fields.Count - 1)
						{
							IField nextField = parent.Fields[fieldIndex + 1];
						
							if(nextField != null && nextField.DeclarationIdentifier != null && nextField.DeclarationIdentifier.Region != null && field.DeclarationIdentifier != null && field.DeclarationIdentifier.Region != null && nextField.DeclarationIdentifier.Region.StartLine == field.DeclarationIdentifier.Region.EndLine)
							{
								return true;
							}
						}
					}
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Finds the list of statements that holds the expression's block, from the parent
		/// statement or else from the method body. It then reports whether the statement after the
		/// block begins on the line where the block ends.
		/// </summary>
		private bool HasMultipleStatementsInline()
		{
			IBlock block = ExpressionCommonProxy.GetExpressionBlock(_expression);
			
			if(block != null)
			{
				StatementCollection statements = null;
				
				IStatement queueOwner = block.Parent;
				
				if(queueOwner != null)
				{
					statements = queueOwner.Statements;
				}
				else if(block.Member != null)
				{
					IMethod member = block.Member as IMethod;
					
					if(member != null && member.Block != null)
						statements = member.Block.Statements;
				}
	
				if(statements != null)
				{
					// A value of -1 means the block is not in the list; the last index means there
					// is no next statement. Both cases give false.
					int blockIndex = Array.IndexOf(statements.GetArray(), block);
					
					if(blockIndex >= 0 && blockIndex < statements.Count - 1)
					{
						IStatement nextStatement = statements[blockIndex + 1];
					
						if(nextStatement != null && nextStatement.Region != null && block.Region != null && nextStatement.Region.StartLine == block.Region.EndLine)
						{
							return true;
						}
					}
				}
			}
			
			return false;
		}
		
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				base.Dispose(disposing);

				// The expression reference is cleared only on the disposing path.
				_expression = null;
			}
		}
   	}
}

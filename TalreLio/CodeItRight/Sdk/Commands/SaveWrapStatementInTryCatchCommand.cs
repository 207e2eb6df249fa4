/*
 * Wraps a statement in a try/catch block in the open document, for C# and Visual Basic projects.
 * ProcessCommand takes the statement's region and logs an output line. It builds opening and
 * closing texts from the project language, the exception type name and the rethrow flag, then
 * calls WrapInTryCatch. That method inserts the opening text at the start of the statement's first
 * line and the closing text at the end of its last line. It then asks the ambience add-in service
 * to format the range between the two points.
 */
using System;

using EnvDTE;
using EnvDTE80;

using TalreLio.Core.Win32;

namespace TalreLio.CodeItRight.Sdk.Commands
{
	using TalreLio.CodeItRight.Sdk.Core.Utils;

	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.Services;

	internal class SaveWrapStatementInTryCatchCommand : SaveSingleFileAbstractCommand
	{
		#region Fields
		private IStatement _statement;
		private string _exceptionTypeFullName;
		private bool _onlyRethrow;
		#endregion
      
		#region Constructor(s)
		public SaveWrapStatementInTryCatchCommand(IStatement statement, string exceptionTypeFullName, IProjectFile projectFile, bool onlyRethrow)
		{
			_projectFile = projectFile;
			_exceptionTypeFullName = exceptionTypeFullName;
			_statement = statement;
			_onlyRethrow = onlyRethrow;
         		
			_startOutputMessage = "\n  ------ Wrap statement in try-catch operation started: ------\n\n";
			_succeedOutputMessage = "\n  ---------------------- Done ----------------------\n  Wrap statement in try-catch operation was done successfully.\n";
			_failedOutputMessage = "\n  ---------------------- Done ----------------------\n  Wrap statement in try-catch operation failed\n\n";		
		}
		#endregion

		#region Method(s)

		protected internal override void ProcessCommand(TextDocument textDocument, ref bool documentWasChanged)
      		{
			IRegion statementRegion = GetStatementRegion(_statement, _projectFile);
			
			if(statementRegion != null)
			{
				_outputStrings.Add(OutputViewService.PrepareOutputText("  Wrapping statement in try-catch ...\n", _projectFile.FullName, statementRegion.StartLine, statementRegion.StartColumn));

				// Both texts come back as empty strings, not null, when the project is missing or
				// its language is neither C# nor Visual Basic.
				string tryString = GetTryText(), catchString = GetCatchText();
				
				if (tryString != null && catchString != null)
					WrapInTryCatch(statementRegion, tryString, catchString, _projectFile, textDocument, ref documentWasChanged);
			}			
		}
		
		private static IRegion GetStatementRegion(IStatement statement, IProjectFile projectFile)
		{
			if(statement != null)
				return statement.Region;

			return null;
		}

		private void WrapInTryCatch(IRegion statementRegion, string tryText, string catchText, IProjectFile projectFile, TextDocument textDocument, ref bool documentWasChanged)
		{
			TextPoint documentStartPoint = null;
			EditPoint startPoint = null, endPoint = null;
			try
			{
				documentStartPoint = textDocument.StartPoint;
				startPoint = documentStartPoint.CreateEditPoint();
				endPoint = documentStartPoint.CreateEditPoint();
				// Column 1 is used rather than the statement's column, so the opening text goes
				// before the indentation and the whole first line is enclosed. Moving the end
				// point to end of line likewise encloses anything after the statement on its last
				// line.
				startPoint.MoveToLineAndOffset(statementRegion.StartLine, 1);
				endPoint.MoveToLineAndOffset(statementRegion.EndLine, statementRegion.EndColumn);
				endPoint.EndOfLine();

				SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, startPoint, tryText);
				
				if(!documentWasChanged)
					documentWasChanged = true;
					
				// Moves the start point up two lines, to the start of that line, so the formatted
				// range begins above the original statement and takes in the inserted opening
				// lines. The C# opening text adds exactly two lines: try and the brace.
				startPoint.LineUp(2);
				startPoint.StartOfLine();

				// The closing text begins with a line break, so it starts on a new line after the
				// statement.
				SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, endPoint, catchText);
				
				IAmbienceAddInService ambienceService = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
				// Formatting re-indents the statement together with the new try and catch lines.
				ambienceService.FormatRegionInTextDocument(startPoint, endPoint);
			}
			finally
			{	
				MemoryUtil.ReleaseComObject(ref startPoint);
				MemoryUtil.ReleaseComObject(ref endPoint);
				MemoryUtil.ReleaseComObject(ref documentStartPoint);
			}
		}

		private string GetTryText()
		{
			if(_projectFile != null && _projectFile.Project != null)
			{
				if(_projectFile.Project.Language == ProjectLanguage.CSharp)
				{
					// For C#, the opening is try and an opening brace, each on its own line.
					return "try" + Environment.NewLine + "{" + Environment.NewLine;
				}
				else if(_projectFile.Project.Language == ProjectLanguage.VisualBasic)
				{
					return "Try" + Environment.NewLine;
				}
			}
			
			// An empty string is returned when the project is missing or the language is neither
			// C# nor Visual Basic.
			return string.Empty;
		}
		private string GetCatchText()
		{
			if(_projectFile != null && _projectFile.Project != null)
			{
				if(_projectFile.Project.Language == ProjectLanguage.CSharp)
				{
					// With System.IO.IOException and rethrow on, this yields the lines "}",
					// "catch(System.IO.IOException)", "{", a tab-indented "throw;" and "}".
					// Without rethrow, the catch body is an empty line.
					return Environment.NewLine + "}" + Environment.NewLine + "catch(" + _exceptionTypeFullName + ")" + Environment.NewLine + "{" + Environment.NewLine + ((_onlyRethrow)?"\t throw;":string.Empty) + Environment.NewLine+ "}";
				}
				else if(_projectFile.Project.Language == ProjectLanguage.VisualBasic)
				{
					// The Visual Basic form catches into a variable named ex and ends with End
					// Try. Throw is added only when rethrow is requested.
					return Environment.NewLine + "Catch ex As " + _exceptionTypeFullName + Environment.NewLine + ((_onlyRethrow)?"\t Throw":string.Empty) + Environment.NewLine + "End Try";
				}
			}
		
			return string.Empty;
		}
		
		#endregion
		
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
				base.Dispose(disposing);

				// The statement reference is cleared only on the disposing path.
				_statement = null;
			}
		}
   	}
}

/*
 * Turns C# source, read either from a project file on disk or from a string, into a parsed
 * compilation unit or return type. Each entry point wraps the text in a reader and a
 * PreprocessingLexer and hands the lexer to a new CSharpParser. Parser failures are logged through
 * the IHandledExceptionService and mark the parser with its error flag instead of propagating.
 * Afterwards the parser's state is reset, the lexer's line counts are copied onto the project file
 * and the token list is trimmed. Reader and lexer are cleared in an outer finally once parsing
 * ends.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace CodeParsing
{
    internal sealed class FileParser : IParser
	{
		#region Methods

		/// <summary>
		/// Parses the text as a return type using the same error handling as ParseTokens; when
		/// parsing throws, the catch blocks fall through and the method returns null.
		/// </summary>
		internal IReturnType ParseContent( IProjectFile projectFile, string fileContent )
		{
			IReader reader = null;
			PreprocessingLexer tokenizer = null;
			try
			{
				reader = new StringTextReader( fileContent );
				tokenizer = new PreprocessingLexer( reader ); 
				CSharpParser compilationUnit = new CSharpParser( projectFile, tokenizer );

				try
				{
					// Returning here still runs the inner finally first and then the outer one, so
					// the project file's line counts are updated before the reader and lexer are
					// cleared.
					return compilationUnit.ParseReturnType();
				}
				catch ( ParserException parserException )
				{
					compilationUnit.SetErrorFlag();
					// Keeps the inner exception's stack trace when there is one, so the logged
					// call stack points at the original failure rather than at the wrapper.
					parserException.InnerCallStack = ( parserException.InnerException == null ) ? parserException.StackTrace : parserException.InnerException.StackTrace;

					IHandledExceptionService service =
						(IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					service.LogExceptionHandler(parserException.Message);
				}
				catch ( Exception exception )
				{
					compilationUnit.SetErrorFlag();
					// Wraps any other exception in a ParserException tied to this parser, so both
					// catch paths log the same way.
					ParserException handledException = new ParserException( exception.Message, compilationUnit );
					handledException.InnerCallStack = exception.StackTrace;

					IHandledExceptionService service =
						(IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					service.LogExceptionHandler(handledException.Message);
				}
				finally
				{
					compilationUnit.ResetParseState();
					compilationUnit.Clear();
					if ( tokenizer != null )
					{
						// Line counts come from the lexer after parsing, so a failed parse records
						// only how far the lexer got.
						projectFile.Lines = tokenizer.LastLine;
						projectFile.EmptyLines = tokenizer.EmptyLines;
					}
					if ( compilationUnit.Tokens != null )
						compilationUnit.Tokens.Trim();
				}
			}
			finally
			{
				if ( reader != null )
				{
					reader.Clear();
					reader = null;
				}
				if ( tokenizer != null )
				{
					tokenizer.Clear();
					tokenizer = null;
				}
			}
			return null;
		}

        public ICompilationUnit ParseMembers(IProjectFile projectFile, string fileContent, IClass inheritedClass) 
        {
            return null;
        }

        /// <summary>
        /// Returns null for a null project file; otherwise it reads the file named by FullName.
        /// </summary>
        public ICompilationUnit Parse( IProjectFile projectFile )
        {
			if ( projectFile != null )
			{
				string loadingDocument = projectFile.FullName;

				IReader reader = null;
				PreprocessingLexer tokenizer = null;
				try
				{
					reader = new FileTextReader( loadingDocument );
					tokenizer = new PreprocessingLexer( reader );
					// By the time this value is returned, ParseTokens has already called Clear on
					// the parser, and this finally then clears the reader and lexer.
					return ParseTokens( projectFile, tokenizer );
				}
				finally
				{
					if ( reader != null )
					{
						reader.Clear();
						reader = null;
					}
					if ( tokenizer != null )
					{
						tokenizer.Clear();
						tokenizer = null;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Parses with Languages.All.
		/// </summary>
		public ICompilationUnit Parse( IProjectFile projectFile, string fileContent ) 
        {
			return Parse(projectFile, fileContent, Languages.All);
        }

		public ICompilationUnit Parse( IProjectFile projectFile, string fileContent, Languages languages ) 
		{
			IReader reader = null;
			PreprocessingLexer tokenizer = null;
			try
			{
				reader = new StringTextReader( fileContent );
				tokenizer = new PreprocessingLexer( reader ); 
				return ParseTokens( projectFile, tokenizer );
			}
			finally
			{
				if ( reader != null )
				{
					reader.Clear();
					reader = null;
				}
				if ( tokenizer != null )
				{
					tokenizer.Clear();
					tokenizer = null;
				}
			}
		}

		/// <summary>
		/// Shared core of both Parse overloads. It always returns the parser, even after a failure,
		/// with the error flag set when an exception was caught.
		/// </summary>
		internal CSharpParser ParseTokens( IProjectFile projectFile, PreprocessingLexer tokenizer )
		{
			CSharpParser compilationUnit = new CSharpParser( projectFile, tokenizer );
			try
			{
				compilationUnit.Parse();
			}
			catch ( InsufficientMemoryException )
			{
				// Memory exceptions are rethrown unchanged; otherwise the general catch below
				// would log them and return a half-built unit.
				throw;
			}
			catch ( OutOfMemoryException )
			{
				throw;
			}
			catch ( ParserException parserException )
			{
				compilationUnit.SetErrorFlag();
				parserException.InnerCallStack = ( parserException.InnerException == null ) ? parserException.StackTrace : parserException.InnerException.StackTrace;

				IHandledExceptionService service =
					(IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				service.LogExceptionHandler(parserException.Message);
			}
			catch ( Exception exception )
			{
				compilationUnit.SetErrorFlag();
				ParserException handledException = new ParserException( exception.Message, compilationUnit );
				handledException.InnerCallStack = exception.StackTrace;

				IHandledExceptionService service =
					(IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				service.LogExceptionHandler(handledException.Message);
			}
			finally
			{
				compilationUnit.ResetParseState();
				compilationUnit.Clear();
				if ( tokenizer != null )
				{
					projectFile.Lines = tokenizer.LastLine;
					projectFile.EmptyLines = tokenizer.EmptyLines;
				}
				if ( compilationUnit.Tokens != null )
					compilationUnit.Tokens.Trim();
			}
			return compilationUnit;
		}

		#endregion
	}
}

/*
 * Turns C# source, from a file or a string, into parse results by wrapping it in a text reader,
 * running a PreprocessingLexer over it and handing the lexer to CSharpCompilationUnitParser. Parse
 * failures do not reach the caller: they set the parser's error flag and are logged through the
 * IHandledExceptionService obtained from ServiceManager, except memory exhaustion, which
 * ParseWithTokenizer rethrows. After each parse the parser's resources are released, the lexer's
 * line counts are copied onto the project file, and the method that created the reader and lexer
 * clears both.
 */
using System;
using System.Diagnostics;

using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;

namespace Parsing
{
	#region ProjectFileParser Class
	internal sealed class ProjectFileParser : IParser
	{
		#region Constructors
        public ProjectFileParser()
		{
		} // constructor

		#endregion

		/// <summary>
		/// Parses only a return type from the string and returns null when parsing fails, after
		/// logging the error. Unlike ParseWithTokenizer, it has no separate handling for memory
		/// exceptions, so they are logged like any other.
		/// </summary>
		internal IReturnType ParseSource(IProjectFile projectFile, string fileContent)
		{
			IReader reader = null;
			PreprocessingLexer tmToken = null;

			try
			{
				reader = new StringTextReader(fileContent);
				tmToken = new PreprocessingLexer(reader);
				CSharpCompilationUnitParser parser = new CSharpCompilationUnitParser(projectFile, tmToken);

				try
				{
					return parser.ParseReturnType();
				}
				catch (ParserException ex)
				{
					parser.SetErrorFlag();
					// Keeps the stack trace of the underlying cause when there is one, otherwise
					// the exception's own.
					ex.InnerCallStack = ex.InnerException == null ? ex.StackTrace : ex.InnerException.StackTrace;
					((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
				}
				catch (Exception ex)
				{
					parser.SetErrorFlag();
					// Other exceptions are wrapped in a ParserException so the logging service
					// always receives that type.
					ParserException exception = new ParserException(ex.ToString(), parser);
					exception.InnerCallStack = ex.StackTrace;
					((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(exception);
				}
				finally
				{
					parser.ReleaseParserResources();

					// Clean up lexical data
					parser.Clear();

					// This inner finally runs before the outer one clears the lexer, so the line
					// counts are read while still available.
					if (tmToken != null)
					{
						// Add Line data
						projectFile.Lines = tmToken.LastLine;
						projectFile.EmptyLines = tmToken.EmptyLines;
					}

					if (parser.Tokens != null)
					{
						parser.Tokens.Trim();
					}
				}
			}
			finally
			{
				if (reader != null)
				{
					reader.Clear();
					reader = null;
				}

				if (tmToken != null)
				{
					tmToken.Clear();
					tmToken = null;
				}
			}
			return null;
		} // ParseSource

		/// <summary>
		/// Returns the parser even when parsing failed; its error flag tells the caller. The reader
		/// and lexer are left for the caller to clear.
		/// </summary>
		internal CSharpCompilationUnitParser ParseWithTokenizer(IProjectFile projectFile, PreprocessingLexer tmToken)
		{
			CSharpCompilationUnitParser parser = new CSharpCompilationUnitParser(projectFile, tmToken);

			try 
			{
				// The memory exceptions caught first propagate unchanged; without them the general
				// Exception handler below would log and swallow them.
				parser.Parse();
			}
			catch (InsufficientMemoryException)
			{
				throw;
			}
			catch (OutOfMemoryException)
			{
				throw; 
			}
			catch (ParserException ex) 
			{
                parser.SetErrorFlag();
                ex.InnerCallStack = ex.InnerException == null ? ex.StackTrace : ex.InnerException.StackTrace;
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
			}
			catch (Exception ex) 
			{
                parser.SetErrorFlag();
				ParserException exception = new ParserException(ex.ToString(), parser);
                exception.InnerCallStack = ex.StackTrace;
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(exception);
			}
			finally 
			{
                // Runs whether or not parsing succeeded, so line counts are set on the project
                // file even for a failed parse.
                parser.ReleaseParserResources();
				
				// Clean up lexical data
               	parser.Clear();

                if (tmToken != null)
                {
                    // Add Line data
                    projectFile.Lines = tmToken.LastLine;
                    projectFile.EmptyLines = tmToken.EmptyLines;
                }
                
                if (parser.Tokens != null)
                {
                    parser.Tokens.Trim();
                }
			}
			return parser;
		} // ParseWithTokenizer

		#region IParser Members
        public ICompilationUnit ParseMembers(IProjectFile projectFile, string fileContent, IClass inheritedClass)
		{
            // Always returns null; this parser produces no member-only result.
            return null;
		}

		/// <summary>
		/// reads and parses a file 
		/// </summary>
        public ICompilationUnit Parse(IProjectFile projectFile)
        {
            // A null project file yields null without touching the file system.
            if (projectFile != null)
            {
                string fileName = projectFile.FullName;

                IReader fileReader = null;
                PreprocessingLexer tmToken = null;

                try
                {
                    // Reads from the path in FullName; the reader and lexer are cleared after
                    // ParseWithTokenizer returns or rethrows.
                    fileReader = new FileTextReader(fileName);
                    tmToken = new PreprocessingLexer(fileReader);

                    return ParseWithTokenizer(projectFile, tmToken);
                }
                finally 
                {
                    if (fileReader != null)
                    {
                        fileReader.Clear();
                        fileReader = null;
                    }
                   
                    if (tmToken != null)
                    {
                        tmToken.Clear();
                        tmToken = null;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// parses the given file content
        /// </summary>
        public ICompilationUnit Parse(IProjectFile projectFile, string fileContent)
        {
            return Parse(projectFile, fileContent, Languages.All);
        }

        /// <summary>
        /// parses the given file content
        /// </summary>
        public ICompilationUnit Parse(IProjectFile projectFile, string fileContent, Languages languages)
		{
			IReader reader = null;
			PreprocessingLexer tmToken = null;

			try 
			{
				reader = new StringTextReader(fileContent);
				tmToken = new PreprocessingLexer(reader);
				
				// Same path as the file overload, with the string as the source text.
				return ParseWithTokenizer(projectFile, tmToken);		
			}
			finally 
			{
				// Clean up lexical data
				if (reader != null) 
				{
					reader.Clear();
					reader = null;
				}
				
				if (tmToken != null) 
				{
					tmToken.Clear();
                    tmToken = null;
				}
			}
        } // Parse
		#endregion

	} // class ProjectFileParser
	#endregion
} // namespace Parsing

/*
 * Parses source into compilation units, or a lone type name into a return type, by wrapping the
 * input in a file or string reader, feeding that to a PreprocessingLexer2 and handing the lexer to
 * a VisualBasicParser. ParseFile and ParseType catch parse failures, flag the parser and log the
 * failure through the handled-exception service found in ServiceManager. Cleanup runs in a fixed
 * order: the inner finally resets and clears the parser, copies line counts from the lexer onto
 * the project file and trims tokens, and only then does the caller's outer finally clear the
 * reader and lexer.
 */
using System;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing {
    /// <summary>
    /// Entry point that builds compilation units from files, strings or a single type name; parse
    /// errors are logged and do not stop the run.
    /// </summary>
    internal sealed class CodeParser : IParser {
        /// <summary>
        /// Holds no fields, so each call builds and disposes of its own reader, lexer and parser.
        /// </summary>
        public CodeParser() {
        }

        /// <summary>
        /// Parses text that holds only a type name; returns null when parsing fails.
        /// </summary>
        internal TalreLio.CodeObjectModel.Reflection.IReturnType ParseType(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile, string text) {
            // Declared null outside the try so the finally can tell how far construction got; if
            // StringTextReader throws, neither object is cleared and the exception escapes
            // unlogged.
            TalreLio.CodeObjectModel.Reflection.IReader reader = null;
            PreprocessingLexer2 lexer = null;
            try {
                reader = new StringTextReader(text);
                lexer = new PreprocessingLexer2(reader);
                VisualBasicParser parser = new VisualBasicParser(projectFile, lexer);
                try {
                    try {
                        // On success this value is returned only after both finally blocks have
                        // run.
                        return parser.CreateReturnType();
                    } catch (TalreLio.CodeObjectModel.Reflection.ParserException parserException) {
                        parser.SetErrorFlag();
                        string callStack;
                        // The inner exception's stack is preferred when one exists, so the log
                        // points at where the failure began rather than where it was wrapped.
                        if (parserException.InnerException == null) {
                            callStack = parserException.StackTrace;
                        }
                        else {
                            callStack = parserException.InnerException.StackTrace;
                        }
                        parserException.InnerCallStack = callStack;
                        TalreLio.CodeObjectModel.Reflection.IHandledExceptionService service = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)(object)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
                        service.LogExceptionHandler(parserException);
                    }
                    catch (System.Exception exception) {
                        parser.SetErrorFlag();
                        // Other exceptions are wrapped in a ParserException tied to this parser,
                        // keeping the message and stack, so the log handler always receives the
                        // same exception type. This method has no separate memory clause, so
                        // OutOfMemoryException is also caught and logged here.
                        TalreLio.CodeObjectModel.Reflection.ParserException wrapped = new TalreLio.CodeObjectModel.Reflection.ParserException(exception.Message, parser);
                        wrapped.InnerCallStack = exception.StackTrace;
                        TalreLio.CodeObjectModel.Reflection.IHandledExceptionService service = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)(object)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
                        service.LogExceptionHandler(wrapped);
                    }
                }
                finally {
                    // Runs on success and on failure, so line counts and token trimming happen
                    // even after a logged error.
                    parser.ResetParseState();
                    parser.Clear();

                    if (lexer != null) {
                        // Line and empty-line counts on the project file come from the lexer,
                        // after the read.
                        projectFile.Lines = lexer.LastLine;
                        projectFile.EmptyLines = lexer.EmptyLines;
                    }
                    // Tokens may be null, for example when parsing failed before any token list
                    // was built.
                    if ((object)parser.Tokens != null) {
                        parser.Tokens.Trim();
                    }
                }
            }
            finally {
                // Runs after the parser's finally, so the lexer has already supplied its line
                // counts before it is cleared.
                if ((object)reader != null) {
                    reader.Clear();
                    reader = null;
                }
                if (lexer != null) {
                    lexer.Clear();
                    lexer = null;
                }
            }
            // Reached only after a logged failure, because success returns earlier.
            return null;
        }

        /// <summary>
        /// Returns null for every input and reads none of its arguments.
        /// </summary>
        public TalreLio.CodeObjectModel.Reflection.ICompilationUnit ParseMembers(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile, string fileContent, TalreLio.CodeObjectModel.Reflection.IClass inheritedClass) {
            return null;
        }

        /// <summary>
        /// Parses the file on disk named by the project file; a null project file gives null.
        /// </summary>
        public TalreLio.CodeObjectModel.Reflection.ICompilationUnit Parse(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile) {
            // A null project file returns null without opening any file.
            if ((object)projectFile != null) {
                string fileName = projectFile.FullName;
                TalreLio.CodeObjectModel.Reflection.IReader reader = null;
                PreprocessingLexer2 lexer = null;
                TalreLio.CodeObjectModel.Reflection.ICompilationUnit unit;
                try {
                    // If the file cannot be opened, the exception propagates to the caller
                    // unlogged, because ParseFile is never reached; the finally still clears
                    // whatever was built.
                    reader = new FileTextReader(fileName);
                    lexer = new PreprocessingLexer2(reader);
                    // Only memory exceptions can escape ParseFile; in that case unit stays
                    // unassigned, the finally runs and the exception propagates.
                    unit = ParseFile(projectFile, lexer);
                }
                finally {
                    if ((object)reader != null) {
                        reader.Clear();
                        reader = null;
                    }
                    if (lexer != null) {
                        lexer.Clear();
                        lexer = null;
                    }
                }
                return unit;
            }
            return null;
        }

        /// <summary>
        /// Parses in-memory content with the default Languages.Enhanced setting.
        /// </summary>
        public TalreLio.CodeObjectModel.Reflection.ICompilationUnit Parse(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile, string fileContent) {
            // Forwards to the three-argument overload, which builds a string reader over the
            // content.
            return Parse(projectFile, fileContent, Languages.Enhanced);
        }

        /// <summary>
        /// The languages argument is accepted but not passed on to ParseFile.
        /// </summary>
        public TalreLio.CodeObjectModel.Reflection.ICompilationUnit Parse(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile, string fileContent, TalreLio.CodeObjectModel.Reflection.Languages languages) {
            TalreLio.CodeObjectModel.Reflection.IReader reader = null;
            PreprocessingLexer2 lexer = null;
            try {
                reader = new StringTextReader(fileContent);
                lexer = new PreprocessingLexer2(reader);
                // Unlike the file overload, this path has no null check on projectFile before
                // handing it to ParseFile.
                return ParseFile(projectFile, lexer);
            }
            finally {
                if ((object)reader != null) {
                    reader.Clear();
                    reader = null;
                }
                if (lexer != null) {
                    lexer.Clear();
                    lexer = null;
                }
            }
        }

        /// <summary>
        /// Returns the parser as the compilation unit even after a logged failure; SetErrorFlag
        /// marks that case.
        /// </summary>
        internal VisualBasicParser ParseFile(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile, PreprocessingLexer2 lexer) {
            // The parser doubles as the compilation unit, so the object returned below is the one
            // that collected the parsed members.
            VisualBasicParser parser = new VisualBasicParser(projectFile, lexer);
            try {
                try {
                    parser.Parse();
                }
                catch (System.InsufficientMemoryException) {
                    throw;
                }
                catch (System.OutOfMemoryException) {
                    throw;
                }
                catch (TalreLio.CodeObjectModel.Reflection.ParserException parserException) {
                    // Marks the returned unit as failed; the parser object is still returned after
                    // logging.
                    parser.SetErrorFlag();
                    string callStack;
                    if (parserException.InnerException == null) {
                        callStack = parserException.StackTrace;
                    }
                    else {
                        callStack = parserException.InnerException.StackTrace;
                    }
                    // Stored on the exception so the logged report carries the originating stack
                    // alongside the message.
                    parserException.InnerCallStack = callStack;
                    TalreLio.CodeObjectModel.Reflection.IHandledExceptionService service = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)(object)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
                    service.LogExceptionHandler(parserException);
                }
                catch (System.Exception exception) {
                    // The error flag is set before the out-of-memory check, so the parser is
                    // flagged even when the exception is rethrown.
                    parser.SetErrorFlag();
                    if (exception is System.OutOfMemoryException) {
                        throw;
                    }
                    // The wrapper carries the original message and stack, so the log shows the
                    // real fault rather than the wrapper's own stack.
                    TalreLio.CodeObjectModel.Reflection.ParserException wrapped = new TalreLio.CodeObjectModel.Reflection.ParserException(exception.Message, parser);
                    wrapped.InnerCallStack = exception.StackTrace;
                    TalreLio.CodeObjectModel.Reflection.IHandledExceptionService service = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)(object)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
                    service.LogExceptionHandler(wrapped);
                }
            }
            finally {
                // Runs on every exit, including the rethrown memory exceptions, so line counts are
                // written to the project file even when parsing aborts.
                parser.ResetParseState();
                parser.Clear();
                if (lexer != null) {
                    projectFile.Lines = lexer.LastLine;
                    projectFile.EmptyLines = lexer.EmptyLines;
                }
                if ((object)parser.Tokens != null) {
                    parser.Tokens.Trim();
                }
            }
            // Reached after a successful parse and after any logged failure alike; the error flag
            // set above is the only difference between the two.
            return parser;
        }
    }
}

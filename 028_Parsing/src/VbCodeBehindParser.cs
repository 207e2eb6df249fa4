/*
 * Runs the Visual Basic parser over a file on disk, a string of file content, or a single type
 * expression. Each entry point wraps the text in a reader, feeds it to a PreprocessingLexer2, and
 * hands that lexer to a new VbCodeParser. Parse errors are logged through the handled exception
 * service and flag the parser instead of propagating, so callers still receive the partially built
 * parser. After every run the parser is ended and cleared, the line counts from the lexer are
 * stored on the project file, and both the reader and the lexer are cleared.
 */
using System;
using System.Collections.Generic;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;

namespace Parsing {
    internal sealed class VbCodeBehindParser : IParser {
        public VbCodeBehindParser() : base() {
        }

        /// <summary>
        /// Parses the given text as a type reference. The result of CreateReturnType is returned on
        /// success; after a logged error, execution falls through to return null.
        /// </summary>
        internal IReturnType ParseTypeReference(IProjectFile projectFile, string variableInitExpr) {
            IReader tokenReader = null;
            PreprocessingLexer2 lexicalAnalyzer = null;
            try {
                tokenReader = new StringTextReader(variableInitExpr);
                lexicalAnalyzer = new PreprocessingLexer2(tokenReader);
                VbCodeParser parser = new VbCodeParser(projectFile, lexicalAnalyzer);
                try {
                    return parser.CreateReturnType();
                } catch (TalreLio.CodeObjectModel.Reflection.ParserException pe) {
                    parser.SetErrorFlag();
                    // The logged call stack comes from the inner exception when there is one,
                    // otherwise from the ParserException itself.
                    pe.InnerCallStack = (SingletonHolder0922.GetInnerException(pe) == null)
                     ? CallStackFormatter.Format(pe)
                     : CallStackFormatter.Format(SingletonHolder0922.GetInnerException(pe));
                    ((IHandledExceptionService)ServiceManager.Services.GetService(SingletonHolder093.TypeFromHandle(typeof(IHandledExceptionService).TypeHandle))).LogExceptionHandler(Queue.Prepare(pe));
                } catch (Exception e) {
                    parser.SetErrorFlag();
                    // Any other exception is wrapped in a new ParserException tied to this parser,
                    // so the handled exception service always receives that type.
                    ParserException newPe = new ParserException(SingletonHolder1112.GetMessage(e), parser);
                    newPe.InnerCallStack = CallStackFormatter.Format(e);
                    ((IHandledExceptionService)ServiceManager.Services.GetService(SingletonHolder093.TypeFromHandle(typeof(IHandledExceptionService).TypeHandle))).LogExceptionHandler(Queue.Prepare(newPe));
                } finally {
                    // This finally block runs on the success path too, so line counts are recorded
                    // even when a type is returned.
                    parser.EndParse();
                    parser.Clear();
                    if (lexicalAnalyzer != null) {
                        projectFile.Lines = lexicalAnalyzer.LastLine;
                        projectFile.EmptyLines = lexicalAnalyzer.EmptyLines;
                    }
                    if (parser.Tokens != null) {
                        parser.Tokens.Trim();
                    }
                }
            } finally {
                // The outer finally clears the reader and the lexer after the inner finally has
                // read the line counts from the lexer.
                if (tokenReader != null) {
                    tokenReader.Clear();
                    tokenReader = null;
                }
                if (lexicalAnalyzer != null) {
                    lexicalAnalyzer.Clear();
                    lexicalAnalyzer = null;
                }
            }
            return null;
        }

        /// <summary>
        /// Member-only parsing always returns null here.
        /// </summary>
        public ICompilationUnit ParseMembers(IProjectFile projectFile, string fileContent, IClass inheritedClass) {
            return null;
        }

        public ICompilationUnit Parse(IProjectFile projectFile) {
            // A null project file yields null without opening any reader.
            if (projectFile != null) {
                string fileName = projectFile.FullName;
                IReader tokenReader = null;
                PreprocessingLexer2 lexicalAnalyzer = null;
                try {
                    tokenReader = new FileTextReader(fileName);
                    lexicalAnalyzer = new PreprocessingLexer2(tokenReader);
                    // The parser returned by ParseFile is the compilation unit handed back to the
                    // caller.
                    return ParseFile(projectFile, lexicalAnalyzer);
                } finally {
                    if (tokenReader != null) {
                        tokenReader.Clear();
                        tokenReader = null;
                    }
                    if (lexicalAnalyzer != null) {
                        lexicalAnalyzer.Clear();
                        lexicalAnalyzer = null;
                    }
                }
            } else return null;
        }

        /// <summary>
        /// Forwards to the three-argument overload with a fixed Languages value.
        /// </summary>
        public ICompilationUnit Parse(IProjectFile projectFile, string fileContent) {
            return Parse(projectFile, fileContent, (Languages)63);
        }

        public ICompilationUnit Parse(IProjectFile projectFile, string fileContent, Languages languages) {
            IReader tokenReader = null;
            PreprocessingLexer2 lexicalAnalyzer = null;
            try {
                tokenReader = new StringTextReader(fileContent);
                lexicalAnalyzer = new PreprocessingLexer2(tokenReader);
                return ParseFile(projectFile, lexicalAnalyzer);
            } finally {
                if (tokenReader != null) {
                    tokenReader.Clear();
                    tokenReader = null;
                }
                if (lexicalAnalyzer != null) {
                    lexicalAnalyzer.Clear();
                    lexicalAnalyzer = null;
                }
            }
        }

        /// <summary>
        /// Returns the parser even when parsing failed; failure shows only through SetErrorFlag and
        /// the logged exception.
        /// </summary>
        internal VbCodeParser ParseFile(IProjectFile projectFile, PreprocessingLexer2 lexicalAnalyzer) {
            VbCodeParser parser = new VbCodeParser(projectFile, lexicalAnalyzer);
            try {
                parser.Parse();
            } catch (System.InsufficientMemoryException) {
                throw;
            } catch (System.OutOfMemoryException) {
                throw;
            } catch (TalreLio.CodeObjectModel.Reflection.ParserException pe) {
                parser.SetErrorFlag();
                pe.InnerCallStack = (SingletonHolder0922.GetInnerException(pe) == null)
                 ? CallStackFormatter.Format(pe)
                 : CallStackFormatter.Format(SingletonHolder0922.GetInnerException(pe));
                ((IHandledExceptionService)ServiceManager.Services.GetService(SingletonHolder093.TypeFromHandle(typeof(IHandledExceptionService).TypeHandle))).LogExceptionHandler(Queue.Prepare(pe));
            } catch (Exception e) {
                parser.SetErrorFlag();
                if (e is OutOfMemoryException)
                    throw;
                ParserException newPe = new ParserException(SingletonHolder1112.GetMessage(e), parser);
                newPe.InnerCallStack = CallStackFormatter.Format(e);
                ((IHandledExceptionService)ServiceManager.Services.GetService(SingletonHolder093.TypeFromHandle(typeof(IHandledExceptionService).TypeHandle))).LogExceptionHandler(Queue.Prepare(newPe));
            } finally {
                // Ending and clearing the parser, then trimming its token list, happens whether or
                // not parsing succeeded.
                parser.EndParse();
                parser.Clear();
                if (lexicalAnalyzer != null) {
                    // The project file's Lines and EmptyLines come from the lexer's counts after
                    // parsing.
                    projectFile.Lines = lexicalAnalyzer.LastLine;
                    projectFile.EmptyLines = lexicalAnalyzer.EmptyLines;
                }
                if (parser.Tokens != null) {
                    parser.Tokens.Trim();
                }
            }
            return parser;
        }
    }
}

/*
 * Turns a source file's text into distinct words, each carrying every position where it occurs.
 * Parse looks up the file's project entry and, when the parser service yields a C# compilation
 * unit, reads words from it with CodeWordParser; otherwise a parser chosen by file extension reads
 * the raw text. Either stream runs through the given filters, GetWordElements turns each raw word
 * into a WordElement that shares position and line objects, and AddWords groups those elements by
 * word text. The caches are static and cleared at the start of each parse, so parses on different
 * instances must not run at the same time.
 */
namespace TalreLio.Spelling
{
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using App;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.Core.Services;
    using TalreLio.Spelling.Parsers;

    public class SourceWordParser
    {
        private FileInfo _sourceFile;
        /// <summary>
        /// Keyed by the exact word text, so words differing only in case stay separate.
        /// </summary>
        private readonly Dictionary<string, Word> _words = new Dictionary<string, Word>(100000);

        public SourceWordParser(FileInfo sourceFile, StringBuilder builder, List<uint> changedLines, params FilteringWordStream[] filters)
        {
            Parse(sourceFile, builder, changedLines, filters);
        }

        /// <summary>
        /// Reused buffer returned by GetWordElements; AddWords reads it before any later parse
        /// clears it.
        /// </summary>
        private static List<WordElement> _wordElementCache = new List<WordElement>(100000);
        /// <summary>
        /// Maps each position to its first instance so equal positions share one object; the line
        /// cache does the same for lines.
        /// </summary>
        private static Dictionary<SourcePosition, SourcePosition> _positionCache = new Dictionary<SourcePosition, SourcePosition>(100000);
        private static Dictionary<SourceLine, SourceLine> _lineCache = new Dictionary<SourceLine, SourceLine>(100000);

        private void Parse(FileInfo sourceFile, StringBuilder builder, List<uint> changedLines, params FilteringWordStream[] filters)
        {
            _sourceFile = sourceFile;

            IProjectFile projectFile = null;
            // The first project file matching the full path is used; without one the file falls
            // back to extension-based parsing.
            ProjectFileCollection projectFilesByFileName = ((IProjectService)ServiceManager.Services.GetService(typeof (IProjectService))).GetProjectFilesByFileName(sourceFile.FullName);
            if (projectFilesByFileName != null)
            {
                if (projectFilesByFileName.Count > 0)
                {
                    projectFile = projectFilesByFileName[0];
                }
            }

            ICompilationUnit compilationUnit = null;
            if (projectFile != null)
            {
                IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof (IParserService));
                IParseInformation parseInformation = null;
                // Always parsed as C#, whatever the file's extension.
                parseInformation = parserService.ParseFile(projectFile, Languages.CSharp);

                if (parseInformation != null)
                {
                    compilationUnit = parseInformation.CompilationUnit;
                }
            }
            else
            {
                UnhandledExceptionManager.LogHandler(string.Format("SourceWordParser->Parse: projectFile is Null for file '{0}'", sourceFile.FullName));
            }

            PipelineWordStream words;
            if (compilationUnit != null)
            {
                CodeWordParser parser = new CodeWordParser();
                // The syntax-based parser also receives the builder and changedLines.
                words = new PipelineWordStream(parser.Parse(compilationUnit, builder, changedLines), filters);
            }
            else
            {
                FileExtensionParserSelector parser = new FileExtensionParserSelector();
                // The fallback parser works only on the builder's text.
                words = new PipelineWordStream(parser.Parse(sourceFile, builder.ToString()), filters);
            }

            AddWords(GetWordElements(sourceFile, words.Words));
        }

        private List<WordElement> GetWordElements(FileInfo file, IEnumerable<Parsers.Word> words)
        {
            _wordElementCache.Clear();
            _positionCache.Clear();
            _lineCache.Clear();
            // A List is walked by index; any other sequence is enumerated, with the same per-word
            // steps.
            List<Parsers.Word> apiWords = words as List<Parsers.Word>;
            if (apiWords != null)
            {
                for (int wordCount = apiWords.Count, count = 0; count < wordCount; ++count)
                {
                    Parsers.Word word = apiWords[count];

                    SourcePosition sourcePos = new SourcePosition(word.Line, word.Column, file);
                    if (!_positionCache.ContainsKey(sourcePos))
                    {
                        _positionCache[sourcePos] = sourcePos;
                    }
                    else
                    {
                        sourcePos = _positionCache[sourcePos];
                    }

                    // Lookup relies on SourceLine equality, so words on one line reuse the first
                    // SourceLine built for it.
                    SourceLine sourceLine = new SourceLine(file, word.LineValue, word.Line);
                    if (!_lineCache.ContainsKey(sourceLine))
                    {
                        _lineCache[sourceLine] = sourceLine;
                    }
                    else
                    {
                        sourceLine = _lineCache[sourceLine];
                        // Once a second word lands on a line, the shared SourceLine's content is
                        // set to null, so any line with two or more words ends up with null
                        // LineContent for all its elements.
                        sourceLine.LineContent = null;
                    }

                    _wordElementCache.Add(new WordElement(sourcePos, word.Value, sourceLine, word.Flags));
                }
            }
            else
            {
                foreach (Parsers.Word word in words)
                {
                    SourcePosition sourcePos = new SourcePosition(word.Line, word.Column, file);
                    if (!_positionCache.ContainsKey(sourcePos))
                    {
                        _positionCache[sourcePos] = sourcePos;
                    }
                    else
                    {
                        sourcePos = _positionCache[sourcePos];
                    }

                    SourceLine sourceLine = new SourceLine(file, word.LineValue, word.Line);
                    if (!_lineCache.ContainsKey(sourceLine))
                    {
                        _lineCache[sourceLine] = sourceLine;
                    }
                    else
                    {
                        sourceLine = _lineCache[sourceLine];
                        sourceLine.LineContent = null;
                    }

                    _wordElementCache.Add(new WordElement(sourcePos, word.Value, sourceLine, word.Flags));
                }
            }

            return _wordElementCache;
        }

        /// <summary>
        /// A null list is ignored. The first element for a text creates a Word with no positions,
        /// and every element, the first included, is then added to that Word's Positions.
        /// </summary>
        private void AddWords(List<WordElement> positions)
        {
            if (positions != null)
            {
                for (int count = positions.Count, win = 0; win < count; ++win)
                {
                    WordElement key = positions[win];
                    Word value;
                    if (!_words.TryGetValue(key.Word, out value))
                    {
                        value = new Word(key.Word, new WordElement[0]);
                        _words.Add(key.Word, value);
                    }

                    value.Positions.Add(key);
                }
            }
        }

        public List<Word> Words
        {
            // Each call returns a new list, so changes to it do not reach _words; the order
            // follows the dictionary.
            get { return new List<Word>(_words.Values); }
        }

        public Dictionary<string, Word> NamedWords
        {
            // Returns the live dictionary itself, not a copy.
            get { return _words; }
        }

        public FileInfo SourceFile
        {
            // Set by Parse during construction.
            get { return _sourceFile; }
        }
    }
}

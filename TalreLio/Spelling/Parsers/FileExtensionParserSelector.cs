namespace TalreLio.Spelling.Parsers
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Reads the words of a file that has no parsed code model, choosing by the file's extension:
    /// C-style source (comments, XML comments, string literals and identifiers, keywords left out),
    /// or plain text, where every run between white space is a word. Lines and columns count from 0.
    /// </summary>
    public sealed class FileExtensionParserSelector
    {
        private static readonly string[] SourceExtensions = { ".cs", ".js", ".ts", ".java", ".c", ".cpp", ".h" };

        private static readonly HashSet<string> Keywords = new HashSet<string>(("abstract as base bool break byte case catch char checked class const continue decimal default delegate do double else enum event explicit extern false finally fixed float for foreach get goto if implicit in int interface internal is lock long namespace new null object operator out override params partial private protected public readonly ref return sbyte sealed set short sizeof stackalloc static string struct switch this throw true try typeof uint ulong unchecked unsafe ushort using value var virtual void volatile where while yield").Split(' '));

        public IWordStream Parse(FileInfo file, string text)
        {
            ListWordStream words = new ListWordStream();
            if (Array.IndexOf(SourceExtensions, file.Extension.ToLowerInvariant()) >= 0)
            {
                ParseSource(text ?? string.Empty, words.Words);
            }
            else
            {
                ParseRegion(text ?? string.Empty, 0, (text ?? string.Empty).Length, ParsedWordFlags.Default, words.Words);
            }

            return words;
        }

        private static void ParseSource(string text, List<Word> words)
        {
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                char next = i + 1 < text.Length ? text[i + 1] : '\0';
                if (c == '/' && next == '/')
                {
                    int end = text.IndexOf('\n', i);
                    end = end < 0 ? text.Length : end;
                    bool xml = i + 2 < text.Length && text[i + 2] == '/';
                    ParseRegion(text, i + (xml ? 3 : 2), end, xml ? ParsedWordFlags.InXmlComment : ParsedWordFlags.InComment, words);
                    i = end;
                }
                else if (c == '/' && next == '*')
                {
                    int end = text.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    end = end < 0 ? text.Length : end;
                    ParseRegion(text, i + 2, end, ParsedWordFlags.InComment, words);
                    i = end + 2;
                }
                else if (c == '"' || (c == '@' && next == '"'))
                {
                    bool verbatim = c == '@';
                    int start = i + (verbatim ? 2 : 1);
                    int end = start;
                    while (end < text.Length && text[end] != '"' && (verbatim || text[end] != '\n'))
                    {
                        end += !verbatim && text[end] == '\\' ? 2 : 1;
                    }

                    end = Math.Min(end, text.Length);
                    ParseRegion(text, start, end, ParsedWordFlags.InStringLiteral, words);
                    i = end + 1;
                }
                else if (c == '\'')
                {
                    int end = text.IndexOf('\'', i + (next == '\\' ? 3 : 2));
                    i = end < 0 ? text.Length : end + 1;
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    int start = i;
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_'))
                    {
                        i++;
                    }

                    string name = text.Substring(start, i - start);
                    if (!Keywords.Contains(name))
                    {
                        AddWord(text, start, name, ParsedWordFlags.InSourceSymbol, words);
                    }
                }
                else if (char.IsDigit(c))
                {
                    while (i < text.Length && char.IsLetterOrDigit(text[i]))
                    {
                        i++;
                    }
                }
                else
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// Every run between white space in text[start, end) is a word; in an XML comment the text
        /// between angle brackets is marked as a tag and the rest as element content.
        /// </summary>
        private static void ParseRegion(string text, int start, int end, ParsedWordFlags flags, List<Word> words)
        {
            bool xml = (flags & ParsedWordFlags.InXmlComment) != 0;
            bool inTag = false;
            StringBuilder buffer = new StringBuilder();
            for (int i = start; i <= end; i++)
            {
                char c = i < end ? text[i] : ' ';
                bool boundary = char.IsWhiteSpace(c) || (xml && (c == '<' || c == '>'));
                if (!boundary)
                {
                    buffer.Append(c);
                    continue;
                }

                if (buffer.Length > 0)
                {
                    ParsedWordFlags wordFlags = xml ? flags | (inTag ? ParsedWordFlags.InXmlTag : ParsedWordFlags.InXmlContent) : flags;
                    AddWord(text, i - buffer.Length, buffer.ToString(), wordFlags, words);
                    buffer.Length = 0;
                }

                if (xml && c == '<')
                {
                    inTag = true;
                }
                else if (xml && c == '>')
                {
                    inTag = false;
                }
            }
        }

        private static void AddWord(string text, int index, string value, ParsedWordFlags flags, List<Word> words)
        {
            int lineStart = index > 0 ? text.LastIndexOf('\n', index - 1) + 1 : 0;
            int lineEnd = text.IndexOf('\n', index);
            string line = text.Substring(lineStart, (lineEnd < 0 ? text.Length : lineEnd) - lineStart).TrimEnd('\r');
            words.Add(new Word(CountLines(text, lineStart), (uint)(index - lineStart), value, line, flags));
        }

        /// <summary>
        /// Lines before the given offset; remembers the last answer, since words come in text order.
        /// </summary>
        private static uint CountLines(string text, int offset)
        {
            if (!ReferenceEquals(text, _countedText) || offset < _countedOffset)
            {
                _countedText = text;
                _countedOffset = 0;
                _countedLines = 0;
            }

            for (; _countedOffset < offset; _countedOffset++)
            {
                if (text[_countedOffset] == '\n')
                {
                    _countedLines++;
                }
            }

            return _countedLines;
        }

        [ThreadStatic] private static string _countedText;
        [ThreadStatic] private static int _countedOffset;
        [ThreadStatic] private static uint _countedLines;

        private sealed class ListWordStream : IWordStream
        {
            internal readonly List<Word> Words = new List<Word>();

            IEnumerable<Word> IWordStream.Words
            {
                get { return Words; }
            }
        }
    }
}

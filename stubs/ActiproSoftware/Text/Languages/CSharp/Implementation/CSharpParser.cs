// Stand-in for the C# parser of ActiproSoftware's .NET languages (a code editor library; not served on NuGet for net48 here). The stand-in has no C# grammar: it builds
// no syntax tree, and finds the errors of the code's brackets only (a ')', ']' or '}' that closes nothing or another
// bracket, a '(', '[' or '{' never closed), outside comments, strings and characters.
using System.Collections.Generic;
using ActiproSoftware.Text.Languages.DotNet;
using ActiproSoftware.Text.Languages.DotNet.Ast.Implementation;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.Implementation;

namespace ActiproSoftware.Text.Languages.CSharp.Implementation
{
    public class CSharpParser : IParser
    {
        public IParseData Parse(IParseRequest request)
        {
            ITextSnapshot snapshot = request.Snapshot;
            string text = snapshot.Text;
            List<IParseError> errors = new List<IParseError>();
            Stack<int> open = new Stack<int>();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '/' && i + 1 < text.Length && text[i + 1] == '/')
                {
                    i = text.IndexOf('\n', i) < 0 ? text.Length : text.IndexOf('\n', i);
                }
                else if (c == '/' && i + 1 < text.Length && text[i + 1] == '*')
                {
                    i = text.IndexOf("*/", i + 2) < 0 ? text.Length : text.IndexOf("*/", i + 2) + 1;
                }
                else if (c == '"' || c == '\'')
                {
                    bool verbatim = c == '"' && i > 0 && text[i - 1] == '@';
                    for (i++; i < text.Length && text[i] != c && text[i] != '\n'; i++)
                    {
                        if (text[i] == '\\' && !verbatim)
                        {
                            i++;
                        }
                    }
                }
                else if ("([{".IndexOf(c) >= 0)
                {
                    open.Push(i);
                }
                else if (")]}".IndexOf(c) >= 0)
                {
                    if (open.Count == 0 || "([{".IndexOf(text[open.Peek()]) != ")]}".IndexOf(c))
                    {
                        errors.Add(Error(snapshot, i, "Unexpected '" + c + "'."));
                    }
                    else
                    {
                        open.Pop();
                    }
                }
            }

            foreach (int at in open)
            {
                errors.Add(Error(snapshot, at, "'" + ")]}"["([{".IndexOf(text[at])] + "' expected."));
            }

            return new ParseData(snapshot, errors);
        }

        private static IParseError Error(ITextSnapshot snapshot, int offset, string description)
        {
            return new ParseError(ParseErrorLevel.Error, description, snapshot.TextRangeToPositionRange(TextRange.FromSpan(offset, 1)));
        }

        private class ParseData : IDotNetParseData
        {
            public ParseData(ITextSnapshot snapshot, IEnumerable<IParseError> errors)
            {
                Snapshot = snapshot;
                Errors = errors;
            }

            public IAstNode Ast
            {
                get { return null; }
            }

            public IEnumerable<IParseError> Errors { get; private set; }

            public ITextSnapshot Snapshot { get; private set; }

            public IList<PreprocessorDirective> PreprocessorDirectives
            {
                get { return null; }
            }
        }
    }
}

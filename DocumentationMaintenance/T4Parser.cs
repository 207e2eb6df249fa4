using System;
using System.Collections.Generic;
using System.Text;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.Implementation;
using ActiproSoftware.Text.Parsing.LLParser;

namespace DocumentationMaintenance
{
    /// <summary>
    /// The T4 language's parser. The code of a template's blocks (statements &lt;# #&gt;, expressions
    /// &lt;#= #&gt;, class features &lt;#+ #&gt;; directives &lt;#@ #&gt; and text are not C#) is copied
    /// unchanged into a generated class, which the C# language parses. The parse data keeps each
    /// block's range in the template with its range in the generated code, so the errors in the
    /// generated code map back to their offsets in the template. A block never closed is an error
    /// at the start of its code.
    /// </summary>
    internal class T4Parser : IParser
    {
        private const string ClassStart = "public class GeneratedTextTransformation\n{\npublic void TransformText()\n{\n";

        private const string MethodEnd = "}\n";

        private const string ClassEnd = "}\n";

        private readonly ISyntaxLanguage csharpLanguage;

        public T4Parser(ISyntaxLanguage csharpLanguage)
        {
            this.csharpLanguage = csharpLanguage;
        }

        public IParseData Parse(IParseRequest request)
        {
            string template = request.Snapshot.Text;
            T4ParseData parseData = new T4ParseData();
            parseData.SetSnapshot(request.Snapshot);

            // Each block: its code's range in the template, whether it is a class feature, its
            // offset in the method body or the class features, and whether it was closed.
            StringBuilder body = new StringBuilder();
            StringBuilder features = new StringBuilder();
            List<Tuple<TextRange, bool, int, bool>> blocks = new List<Tuple<TextRange, bool, int, bool>>();
            int at = 0;
            int start;
            while ((start = template.IndexOf("<#", at, StringComparison.Ordinal)) >= 0)
            {
                int codeStart = start + 2;
                char kind = codeStart < template.Length ? template[codeStart] : '\0';
                if (kind == '@' || kind == '=' || kind == '+')
                {
                    codeStart++;
                }

                int end = template.IndexOf("#>", codeStart, StringComparison.Ordinal);
                int codeEnd = end < 0 ? template.Length : end;
                string code = template.Substring(codeStart, codeEnd - codeStart);
                if (kind == '+')
                {
                    blocks.Add(Tuple.Create(new TextRange(codeStart, codeEnd), true, features.Length, end >= 0));
                    features.Append(code).Append('\n');
                }
                else if (kind == '=')
                {
                    body.Append("Write(");
                    blocks.Add(Tuple.Create(new TextRange(codeStart, codeEnd), false, body.Length, end >= 0));
                    body.Append(code).Append(");\n");
                }
                else if (kind != '@')
                {
                    blocks.Add(Tuple.Create(new TextRange(codeStart, codeEnd), false, body.Length, end >= 0));
                    body.Append(code).Append('\n');
                }

                at = end < 0 ? template.Length : end + 2;
            }

            CodeDocument generated = new CodeDocument();
            generated.SetText(ClassStart + body + MethodEnd + features + ClassEnd);
            generated.Language = csharpLanguage;
            ITextSnapshot generatedSnapshot = generated.CurrentSnapshot;
            ILLParseData csharpData = generated.ParseData as ILLParseData;

            List<IParseError> errors = new List<IParseError>();
            if (csharpData != null && csharpData.Errors != null)
            {
                errors.AddRange(csharpData.Errors);
            }

            foreach (Tuple<TextRange, bool, int, bool> block in blocks)
            {
                int generatedStart = block.Item3 + ClassStart.Length + (block.Item2 ? body.Length + MethodEnd.Length : 0);
                parseData.GetGeneratedRangePairs().Add(Tuple.Create(block.Item1, TextRange.FromSpan(generatedStart, block.Item1.Length)));
                if (!block.Item4)
                {
                    errors.Add(new ParseError(ParseErrorLevel.Error, "The block is not closed: '#>' expected.", generatedSnapshot.TextRangeToPositionRange(TextRange.FromSpan(generatedStart, 1))));
                }
            }

            parseData.SetLLParseData(new GeneratedCodeParseData(csharpData != null ? csharpData.Ast : null, errors, generatedSnapshot));
            return parseData;
        }

        /// <summary>
        /// The C# parse of the generated code, with the template's own errors among its errors.
        /// </summary>
        private class GeneratedCodeParseData : ILLParseData
        {
            public GeneratedCodeParseData(IAstNode ast, IEnumerable<IParseError> errors, ITextSnapshot snapshot)
            {
                Ast = ast;
                Errors = errors;
                Snapshot = snapshot;
            }

            public IAstNode Ast { get; private set; }

            public IEnumerable<IParseError> Errors { get; private set; }

            public ITextSnapshot Snapshot { get; private set; }
        }
    }
}

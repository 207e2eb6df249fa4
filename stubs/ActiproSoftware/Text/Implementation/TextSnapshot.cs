// Stand-in for the text snapshots of ActiproSoftware.Text (a code editor library; not served on NuGet for net48 here): a document's text at one time.
using System;

namespace ActiproSoftware.Text.Implementation
{
    internal class TextSnapshot : ITextSnapshot
    {
        public TextSnapshot(ICodeDocument document, string text)
        {
            Document = document;
            Text = text ?? string.Empty;
        }

        public ICodeDocument Document { get; private set; }

        public string Text { get; private set; }

        public int Length
        {
            get { return Text.Length; }
        }

        public TextRange PositionRangeToTextRange(TextPositionRange positionRange)
        {
            return new TextRange(PositionToOffset(positionRange.StartPosition), PositionToOffset(positionRange.EndPosition));
        }

        public TextPositionRange TextRangeToPositionRange(TextRange textRange)
        {
            return new TextPositionRange(OffsetToPosition(textRange.StartOffset), OffsetToPosition(textRange.EndOffset));
        }

        // Lines end at '\n' (a "\r\n" pair's '\r' stays on its line, as a character).
        private TextPosition OffsetToPosition(int offset)
        {
            offset = Math.Max(0, Math.Min(offset, Text.Length));
            int line = 0, lineStart = 0;
            for (int i = Text.IndexOf('\n'); i >= 0 && i < offset; i = Text.IndexOf('\n', i + 1))
            {
                line++;
                lineStart = i + 1;
            }

            return new TextPosition(line, offset - lineStart);
        }

        private int PositionToOffset(TextPosition position)
        {
            return ActiproSoftware.SyntaxEditor.Document.ConvertPositionToOffset(Text, position.Line, position.Character);
        }
    }
}

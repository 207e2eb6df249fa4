// Stand-in for ActiproSoftware.Text.TextRange (a code editor library; not served on NuGet for net48 here): a range of offsets, from its start up to (not including) its end.
namespace ActiproSoftware.Text
{
    public struct TextRange
    {
        public TextRange(int startOffset, int endOffset)
            : this()
        {
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        public int StartOffset { get; private set; }

        public int EndOffset { get; private set; }

        public int Length
        {
            get { return EndOffset - StartOffset; }
        }

        public static TextRange FromSpan(int offset, int length)
        {
            return new TextRange(offset, offset + length);
        }

        public bool Contains(int offset)
        {
            return offset >= StartOffset && offset < EndOffset;
        }
    }
}

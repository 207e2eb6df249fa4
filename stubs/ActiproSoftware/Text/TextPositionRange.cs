// Stand-in for ActiproSoftware.Text.TextPositionRange (a code editor library; not served on NuGet for net48 here): a range between two line/character positions.
namespace ActiproSoftware.Text
{
    public struct TextPositionRange
    {
        public TextPositionRange(TextPosition startPosition, TextPosition endPosition)
            : this()
        {
            StartPosition = startPosition;
            EndPosition = endPosition;
        }

        public TextPosition StartPosition { get; private set; }

        public TextPosition EndPosition { get; private set; }
    }
}

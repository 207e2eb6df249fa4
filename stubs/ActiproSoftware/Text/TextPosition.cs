// Stand-in for ActiproSoftware.Text.TextPosition (a code editor library; not served on NuGet for net48 here): a zero-based line and character.
namespace ActiproSoftware.Text
{
    public struct TextPosition
    {
        public TextPosition(int line, int character)
            : this()
        {
            Line = line;
            Character = character;
        }

        public int Line { get; private set; }

        public int Character { get; private set; }
    }
}

// Stand-in for ActiproSoftware SyntaxEditor (a code editor control; not served on NuGet for net48 here).
// Only the members the project calls.
namespace ActiproSoftware.SyntaxEditor
{
    /// <summary>
    /// A 0-based line and character.
    /// </summary>
    public struct Position
    {
        private int line;
        private int character;

        public Position(int line, int character)
        {
            this.line = line;
            this.character = character;
        }

        public int Line
        {
            get { return line; }
        }

        public int Character
        {
            get { return character; }
        }

        public void Set(int line, int character)
        {
            this.line = line;
            this.character = character;
        }
    }
}

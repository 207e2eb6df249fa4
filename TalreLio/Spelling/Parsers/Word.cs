namespace TalreLio.Spelling.Parsers
{
    /// <summary>
    /// One word read from the source: where it stands, its text, the text of its line and what
    /// kind of text it was read from.
    /// </summary>
    public sealed class Word
    {
        private readonly uint _line;
        private readonly uint _column;
        private readonly string _value;
        private readonly string _lineValue;
        private readonly ParsedWordFlags _flags;

        public Word(uint line, uint column, string value, string lineValue, ParsedWordFlags flags)
        {
            _line = line;
            _column = column;
            _value = value;
            _lineValue = lineValue;
            _flags = flags;
        }

        public uint Line { get { return _line; } }
        public uint Column { get { return _column; } }
        public string Value { get { return _value; } }
        public string LineValue { get { return _lineValue; } }
        public ParsedWordFlags Flags { get { return _flags; } }
    }
}

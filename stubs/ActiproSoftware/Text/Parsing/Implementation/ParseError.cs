// Stand-in for ActiproSoftware.Text.Parsing.Implementation.ParseError (a code editor library; not served on NuGet for net48 here): a parse error with its level, text and place.
namespace ActiproSoftware.Text.Parsing.Implementation
{
    public class ParseError : IParseError
    {
        public ParseError(ParseErrorLevel level, string description, TextPositionRange positionRange)
        {
            Level = level;
            Description = description;
            PositionRange = positionRange;
        }

        public ParseErrorLevel Level { get; private set; }

        public string Description { get; private set; }

        public TextPositionRange PositionRange { get; private set; }
    }
}

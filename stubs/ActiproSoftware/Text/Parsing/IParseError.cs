// Stand-in for ActiproSoftware.Text.Parsing.IParseError (a code editor library; not served on NuGet for net48 here): an error a parser found, at its place in the text.
namespace ActiproSoftware.Text.Parsing
{
    public interface IParseError
    {
        ParseErrorLevel Level { get; }

        string Description { get; }

        TextPositionRange PositionRange { get; }
    }
}

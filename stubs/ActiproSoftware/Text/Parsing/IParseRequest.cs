// Stand-in for ActiproSoftware.Text.Parsing.IParseRequest (a code editor library; not served on NuGet for net48 here): what a parser is asked to parse (a snapshot of a document).
namespace ActiproSoftware.Text.Parsing
{
    public interface IParseRequest
    {
        ITextSnapshot Snapshot { get; }
    }
}

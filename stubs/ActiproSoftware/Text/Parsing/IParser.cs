// Stand-in for ActiproSoftware.Text.Parsing.IParser (a code editor library; not served on NuGet for net48 here):
// the parser service of a language: parses a document's text into its parse data.
namespace ActiproSoftware.Text.Parsing
{
    public interface IParser
    {
        IParseData Parse(IParseRequest request);
    }
}

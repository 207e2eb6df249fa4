// Stand-in for ActiproSoftware.Text.Parsing.IParseData (a code editor library; not served on NuGet for net48 here): what a parser made of a document's text.
namespace ActiproSoftware.Text.Parsing
{
    public interface IParseData
    {
    }
}

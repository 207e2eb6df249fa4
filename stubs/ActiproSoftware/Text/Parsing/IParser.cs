// Stand-in for ActiproSoftware.Text.Parsing.IParser (a code editor library; not served on NuGet for net48 here):
// the parser service of a language (the callers only unregister it).
namespace ActiproSoftware.Text.Parsing
{
    public interface IParser
    {
    }
}

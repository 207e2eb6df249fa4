// Stand-in for ActiproSoftware.Text.ISyntaxLanguage (a code editor library; not served on NuGet for net48 here):
// the language a document is edited in (the callers only pass it on).
namespace ActiproSoftware.Text
{
    public interface ISyntaxLanguage
    {
    }
}

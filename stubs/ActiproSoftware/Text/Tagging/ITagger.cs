// Stand-in for ActiproSoftware.Text.Tagging.ITagger<T> (a code editor library; not served on NuGet for net48 here): what puts tags of one kind on a document's text.
namespace ActiproSoftware.Text.Tagging
{
    public interface ITagger<T>
        where T : ITag
    {
    }
}

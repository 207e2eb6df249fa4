// Stand-in for ActiproSoftware.Text.Tagging.ITag (a code editor library; not served on NuGet for net48 here): a tag on a range of text.
namespace ActiproSoftware.Text.Tagging
{
    public interface ITag
    {
    }
}

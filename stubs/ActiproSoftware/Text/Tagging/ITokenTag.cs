// Stand-in for ActiproSoftware.Text.Tagging.ITokenTag (a code editor library; not served on NuGet for net48 here): a tag giving a token its classification type.
namespace ActiproSoftware.Text.Tagging
{
    public interface ITokenTag : ITag
    {
    }
}

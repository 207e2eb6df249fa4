// Stand-in for ActiproSoftware.Text.IClassificationType (a code editor library; not served on NuGet for net48 here): a kind of text a tagger classifies (keyword, comment ...), by key.
namespace ActiproSoftware.Text
{
    public interface IClassificationType
    {
        string Key { get; }

        string Description { get; }
    }
}

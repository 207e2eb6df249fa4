// Stand-in for ActiproSoftware.Text.TextChangeTypes (a code editor library; not served on NuGet for net48 here): what made a text change.
namespace ActiproSoftware.Text
{
    public enum TextChangeTypes
    {
        Typing = 0,
    }
}

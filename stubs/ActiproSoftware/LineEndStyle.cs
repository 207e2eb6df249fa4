// Stand-in for ActiproSoftware SyntaxEditor (a code editor control; not served on NuGet for net48 here).
// Only the members the project calls.
namespace ActiproSoftware.SyntaxEditor
{
    /// <summary>How Document.ToString writes line ends; NewLine is the platform's.</summary>
    public enum LineEndStyle
    {
        NewLine
    }
}

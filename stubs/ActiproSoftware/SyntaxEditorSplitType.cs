// Stand-in for ActiproSoftware SyntaxEditor (a code editor control; not served on NuGet for net48 here).
// Only the members the project calls.
namespace ActiproSoftware.SyntaxEditor
{
    /// <summary>How the editor splits its view; the stand-in shows one view.</summary>
    public enum SyntaxEditorSplitType
    {
        None
    }
}

// Stand-in for ActiproSoftware SyntaxEditor (a code editor control; not served on NuGet for net48 here).
// Only the members the project calls.
namespace ActiproSoftware.SyntaxEditor
{
    /// <summary>
    /// The caret of a view, as an offset into the document.
    /// </summary>
    public class Selection
    {
        public int StartOffset { get; set; }
    }
}

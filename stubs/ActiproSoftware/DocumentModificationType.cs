// Stand-in for ActiproSoftware SyntaxEditor (a code editor control; not served on NuGet for net48 here).
// Only the members the project calls.
namespace ActiproSoftware.SyntaxEditor
{
    public enum DocumentModificationType
    {
        TextRemove,
        TextReplace
    }
}

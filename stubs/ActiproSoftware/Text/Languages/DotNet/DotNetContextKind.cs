// Stand-in for ActiproSoftware.Text.Languages.DotNet.DotNetContextKind (a code editor library; not served on NuGet for net48 here): what a context is made for.
namespace ActiproSoftware.Text.Languages.DotNet
{
    public enum DotNetContextKind
    {
        Self = 0,
        SelfAndSiblings = 1,
        MethodParameterList = 2,
    }
}

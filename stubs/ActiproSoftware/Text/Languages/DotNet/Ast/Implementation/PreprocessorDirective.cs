// Stand-in for ActiproSoftware.Text.Languages.DotNet.Ast.Implementation.PreprocessorDirective (a code editor library; not served on NuGet for net48 here): a #directive of the parsed code.
namespace ActiproSoftware.Text.Languages.DotNet.Ast.Implementation
{
    public class PreprocessorDirective
    {
    }
}

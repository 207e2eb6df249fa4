// Stand-in for ActiproSoftware.Text.Languages.CSharp.Implementation.CSharpSyntaxLanguage (a code editor library; not served on NuGet for net48 here): the C# language.
using ActiproSoftware.Text.Implementation;

namespace ActiproSoftware.Text.Languages.CSharp.Implementation
{
    public class CSharpSyntaxLanguage : SyntaxLanguage
    {
    }
}

// Stand-in for ActiproSoftware.Text.Languages.VB.Implementation.VBSyntaxLanguage (a code editor library; not served on NuGet for net48 here): the Visual Basic language.
using ActiproSoftware.Text.Implementation;

namespace ActiproSoftware.Text.Languages.VB.Implementation
{
    public class VBSyntaxLanguage : SyntaxLanguage
    {
    }
}

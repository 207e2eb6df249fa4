// Stand-in for ActiproSoftware.Text.Languages.CSharp.Implementation.CSharpSyntaxLanguage (a code editor library; not served on NuGet for net48 here): the C# language,
// with its lexer (its default state, which other languages' states move into; the stand-in makes no tokens) and its parser.
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Lexing;
using ActiproSoftware.Text.Lexing.Implementation;

namespace ActiproSoftware.Text.Languages.CSharp.Implementation
{
    public class CSharpSyntaxLanguage : SyntaxLanguage
    {
        public CSharpSyntaxLanguage()
            : base("CSharp")
        {
            RegisterService<ILexer>(new DynamicLexer());
            this.RegisterParser(new CSharpParser());
        }
    }
}

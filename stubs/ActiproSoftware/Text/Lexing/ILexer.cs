// Stand-in for ActiproSoftware.Text.Lexing.ILexer (a code editor library; not served on NuGet for net48 here): the lexer service of a language.
namespace ActiproSoftware.Text.Lexing
{
    public interface ILexer
    {
    }
}

// Stand-in for ActiproSoftware.Text.Lexing.IToken (a code editor library; not served on NuGet for net48 here): a token a lexer made.
namespace ActiproSoftware.Text.Lexing
{
    public interface IToken
    {
        int EndOffset { get; }
    }
}

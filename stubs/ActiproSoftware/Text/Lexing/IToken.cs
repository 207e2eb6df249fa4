// Stand-in for ActiproSoftware.Text.Lexing.IToken (a code editor library; not served on NuGet for net48 here): a token a lexer made, with its language's token id.
namespace ActiproSoftware.Text.Lexing
{
    public interface IToken
    {
        int Id { get; }

        int EndOffset { get; }
    }
}

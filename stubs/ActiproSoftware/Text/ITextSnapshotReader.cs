// Stand-in for ActiproSoftware.Text.ITextSnapshotReader (a code editor library; not served on NuGet for net48 here):
// a reader moving through a document's text and the tokens its language's lexer makes (the stand-in has no lexer: no tokens).
using ActiproSoftware.Text.Lexing;

namespace ActiproSoftware.Text
{
    public interface ITextSnapshotReader
    {
        /// <summary>The token at the reader's offset; null where no lexer made one.</summary>
        IToken Token { get; }

        string TokenText { get; }

        bool GoToPreviousCharacter(char character);

        bool GoToNextToken();

        IToken ReadToken();
    }
}

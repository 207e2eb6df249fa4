// Stand-in for ActiproSoftware.Text.Lexing.IMergableLexer (a code editor library; not served on NuGet for net48 here): a lexer whose lexical states other languages'
// states can be entered from (its default state and, below it, the states its text can move into).
using System;

namespace ActiproSoftware.Text.Lexing
{
    public interface IMergableLexer : ILexer
    {
        ILexicalState DefaultLexicalState { get; }

        /// <summary>Groups changes of the lexer's states into one change, made when the batch is disposed.</summary>
        IDisposable CreateChangeBatch();
    }
}

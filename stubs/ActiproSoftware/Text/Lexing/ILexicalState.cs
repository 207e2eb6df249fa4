// Stand-in for ActiproSoftware.Text.Lexing.ILexicalState (a code editor library; not served on NuGet for net48 here): a state of a lexer, by key, the states its text can
// move into, and where its text is lexed by another language (its transition).
using System.Collections.Generic;

namespace ActiproSoftware.Text.Lexing
{
    public interface ILexicalState
    {
        string Key { get; }

        IList<ILexicalState> ChildLexicalStates { get; }

        ILexicalStateTransition Transition { get; set; }
    }
}

// Stand-in for ActiproSoftware.Text.Lexing.ILexicalStateTransition (a code editor library; not served on NuGet for net48 here): a move from a state into another language's state.
namespace ActiproSoftware.Text.Lexing
{
    public interface ILexicalStateTransition
    {
        ISyntaxLanguage TransitionLanguage { get; }

        ILexicalState TransitionLexicalState { get; }
    }
}

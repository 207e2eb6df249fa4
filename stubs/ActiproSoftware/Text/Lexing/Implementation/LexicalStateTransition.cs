// Stand-in for ActiproSoftware.Text.Lexing.Implementation.LexicalStateTransition (a code editor library; not served on NuGet for net48 here): the language and state a state's
// text is lexed in, and the scope that ends it (none: the state's own).
namespace ActiproSoftware.Text.Lexing.Implementation
{
    public class LexicalStateTransition : ILexicalStateTransition
    {
        public LexicalStateTransition(ISyntaxLanguage transitionLanguage, ILexicalState transitionLexicalState, ILexicalScope exitScope)
        {
            TransitionLanguage = transitionLanguage;
            TransitionLexicalState = transitionLexicalState;
            ExitScope = exitScope;
        }

        public ISyntaxLanguage TransitionLanguage { get; private set; }

        public ILexicalState TransitionLexicalState { get; private set; }

        public ILexicalScope ExitScope { get; private set; }
    }
}

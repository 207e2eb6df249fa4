// Stand-in for ActiproSoftware.Text.Lexing.Implementation.DynamicLexicalState (a code editor library; not served on NuGet for net48 here): a lexical state of a dynamic lexer.
using System.Collections.Generic;

namespace ActiproSoftware.Text.Lexing.Implementation
{
    public class DynamicLexicalState : ILexicalState
    {
        private readonly List<ILexicalState> childLexicalStates = new List<ILexicalState>();

        public DynamicLexicalState(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }

        public IList<ILexicalState> ChildLexicalStates
        {
            get { return childLexicalStates; }
        }

        public ILexicalStateTransition Transition { get; set; }
    }
}

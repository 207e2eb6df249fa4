// Stand-in for ActiproSoftware.Text.Lexing.Implementation.DynamicLexer (a code editor library; not served on NuGet for net48 here): the lexer a language definition
// (.langdef) describes, with its lexical states. The stand-in keeps the states; it makes no tokens.
using System;

namespace ActiproSoftware.Text.Lexing.Implementation
{
    public class DynamicLexer : IMergableLexer
    {
        public DynamicLexer()
        {
            DefaultLexicalState = new DynamicLexicalState("Default");
        }

        public ILexicalState DefaultLexicalState { get; private set; }

        public IDisposable CreateChangeBatch()
        {
            return new Batch();
        }

        private class Batch : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}

/*
 * The Token3 form of a FunctionDefinition, with kind TokenKind.Function and the definition's
 * Symbol as its bounds.
 */
namespace CodeParsing {
    internal sealed class FunctionValue : Token3 {
        public readonly FunctionDefinition Definition;

        public FunctionValue(FunctionDefinition definition) : base(TokenKind.Function, definition.Symbol) {
            Definition = definition;
        }
    }
}

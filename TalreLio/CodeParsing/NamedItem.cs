/*
 * Pairs a declared Variable with its bounds. TypedItem extends it, and SymbolTable keeps a list of
 * them.
 */
namespace CodeParsing {
    internal class NamedItem {
        public readonly Bounds Symbol;
        public readonly Variable Declared;

        public NamedItem(Variable declared, Bounds symbol) {
            Declared = declared;
            Symbol = symbol;
        }
    }
}

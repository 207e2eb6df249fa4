/*
 * Ties a RootNode to a bounds value; it only stores the two and adds no behavior.
 */
namespace CodeParsing {
    internal sealed class ScopedReference {
        public readonly RootNode Root;
        public readonly Bounds Symbol;

        public ScopedReference(RootNode root, Bounds symbol) {
            Root = root;
            Symbol = symbol;
        }
    }
}

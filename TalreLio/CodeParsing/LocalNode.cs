/*
 * Refers to a Variable from the tree. Unlike most nodes here, the caller chooses the kind.
 */
namespace CodeParsing {
    internal sealed class LocalNode : Node {
        private Handle handle;
        public readonly Variable Variable;

        public LocalNode(NodeKind kind, Variable variable, Bounds symbol, Handle handle) : base(kind, symbol) {
            Variable = variable;
            this.handle = handle;
        }
    }
}

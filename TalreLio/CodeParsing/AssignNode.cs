/*
 * Holds an assignment in the tree: the target Variable and the Source node whose value it takes,
 * plus its symbol bounds.
 */
namespace CodeParsing {
    internal sealed class AssignNode : Node {
        public readonly Variable Variable;
        public readonly Node Source;
        private readonly Handle handle;

        /// <summary>
        /// The kind is fixed to NodeKind.Local.
        /// </summary>
        public AssignNode(Variable variable, Node source, Bounds symbol, Handle handle) : base(NodeKind.Local, symbol) {
            Variable = variable;
            Source = source;
            this.handle = handle;
        }
    }
}

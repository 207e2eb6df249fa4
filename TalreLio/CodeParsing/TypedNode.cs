/*
 * Abstract base for nodes with one child node plus start and end handles; BinaryNode,
 * ExpressionNode4 and GuardNode build on it.
 */
namespace CodeParsing {
    internal abstract class TypedNode : Node {
        public readonly Node Child;
        private Handle startHandle;
        private Handle endHandle;

        public TypedNode(NodeKind kind, Node child, Bounds symbol, Handle startHandle, Handle endHandle) : base(kind, symbol) {
            Child = child;
            this.startHandle = startHandle;
            this.endHandle = endHandle;
        }
    }
}

/*
 * An ExpressionNode4 of kind NodeKind.Named that also links to the NamedItem it refers to; every
 * other argument passes through unchanged.
 */
namespace CodeParsing {
    internal sealed class NamedNode : ExpressionNode4 {
        public readonly NamedItem Item;

        public NamedNode(NamedItem item, Token3 value, Node child, Bounds symbol, Bounds label, Handle handle, Handle startHandle, Handle endHandle) : base(NodeKind.Named, value, child, symbol, label, handle, startHandle, endHandle) {
            Item = item;
        }
    }
}

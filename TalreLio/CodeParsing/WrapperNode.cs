/*
 * An ExpressionNode4 of kind NodeKind.Assign that holds one more Token3, Inner, beside the
 * inherited Value.
 */
namespace CodeParsing {
    internal sealed class WrapperNode : ExpressionNode4 {
        public readonly Token3 Inner;

        public WrapperNode(Token3 inner, Token3 value, Node child, Bounds symbol, Bounds label, Handle handle, Handle startHandle, Handle endHandle) : base(NodeKind.Assign, value, child, symbol, label, handle, startHandle, endHandle) {
            Inner = inner;
        }
    }
}

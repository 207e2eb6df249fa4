/*
 * Abstract base for TypedNode subclasses that add one Token3 value and a label. NamedNode and
 * WrapperNode derive from it, and each fixes its own kind.
 */
namespace CodeParsing {
    internal abstract class ExpressionNode4 : TypedNode {
        public readonly Token3 Value;
        public readonly Bounds Label;
        private Handle handle;

        public ExpressionNode4(NodeKind kind, Token3 value, Node child, Bounds symbol, Bounds label, Handle handle, Handle startHandle, Handle endHandle) : base(kind, child, symbol, startHandle, endHandle) {
            Value = value;
            Label = label;
            this.handle = handle;
        }
    }
}

/*
 * Wraps a constant Token3 as a leaf node of kind NodeKind.Constant.
 */
namespace CodeParsing {
    internal sealed class LiteralNode : Node {
        public readonly Token3 Constant;

        public LiteralNode(Token3 constant, Bounds symbol) : base(NodeKind.Constant, symbol) {
            Constant = constant;
        }
    }
}

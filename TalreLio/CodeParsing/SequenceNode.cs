/*
 * A BinaryNode that adds a Parts token; the kind is fixed to NodeKind.Assign, and the rest passes
 * to BinaryNode unchanged.
 */
namespace CodeParsing {
    internal sealed class SequenceNode : BinaryNode {
        public readonly Token3 Parts;

        public SequenceNode(Token3 parts, Token3 left, Token3 right, Node child, Bounds symbol, Bounds label, Handle firstHandle, Handle secondHandle, Handle startHandle, Handle endHandle) : base(NodeKind.Assign, left, right, child, symbol, label, firstHandle, secondHandle, startHandle, endHandle) {
            Parts = parts;
        }
    }
}

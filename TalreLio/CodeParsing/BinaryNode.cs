/*
 * Abstract base for nodes with two Token3 operands, Left and Right, and a label. TypedNode keeps
 * the child and the start and end handles.
 */
namespace CodeParsing {
    internal abstract class BinaryNode : TypedNode {
        public readonly Token3 Left;
        public readonly Bounds Label;
        public readonly Token3 Right;
        private readonly Handle firstHandle;
        private readonly Handle secondHandle;

        /// <summary>
        /// The kind comes from the subclass, so BlockNode and SequenceNode each fix their own kind.
        /// The two operand handles stay private here.
        /// </summary>
        public BinaryNode(NodeKind kind, Token3 left, Token3 right, Node child, Bounds symbol, Bounds label, Handle firstHandle, Handle secondHandle, Handle startHandle, Handle endHandle) : base(kind, child, symbol, startHandle, endHandle) {
            Left = left;
            Right = right;
            Label = label;
            this.firstHandle = firstHandle;
            this.secondHandle = secondHandle;
        }
    }
}

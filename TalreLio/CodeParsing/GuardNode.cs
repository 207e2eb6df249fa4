/*
 * A TypedNode that pairs a child node with a Token3 condition and a label, under the fixed kind
 * NodeKind.Unary.
 */
namespace CodeParsing {
    internal sealed class GuardNode : TypedNode {
        public readonly Token3 Condition;
        public readonly Bounds Label;
        private readonly Handle handle;

        /// <summary>
        /// The extra handle is stored apart from the start and end handles that TypedNode keeps.
        /// </summary>
        public GuardNode(Node child, Token3 condition, Bounds symbol, Bounds label, Handle handle, Handle startHandle, Handle endHandle) : base(NodeKind.Unary, child, symbol, startHandle, endHandle) {
            this.handle = handle;
            Condition = condition;
            Label = label;
        }
    }
}

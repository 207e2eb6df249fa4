/*
 * A conditional node: a Token3 condition, a then branch, an else branch, a label and three private
 * handles. It derives straight from Node, not from TypedNode.
 */
namespace CodeParsing {
    internal sealed class IfNode : Node {
        public readonly Token3 Condition;
        public readonly Node ThenBranch;
        public readonly Bounds Label;
        public readonly Node ElseBranch;
        private readonly Handle firstHandle;
        private readonly Handle secondHandle;
        private readonly Handle thirdHandle;

        /// <summary>
        /// The constructor takes elseBranch before thenBranch, the reverse of the field order, so
        /// callers must pass them in that order. The kind is NodeKind.Argument.
        /// </summary>
        public IfNode(Token3 condition, Node elseBranch, Node thenBranch, Bounds symbol, Bounds label, Handle firstHandle, Handle secondHandle, Handle thirdHandle) : base(NodeKind.Argument, symbol) {
            Condition = condition;
            ElseBranch = elseBranch;
            ThenBranch = thenBranch;
            Label = label;
            this.firstHandle = firstHandle;
            this.secondHandle = secondHandle;
            this.thirdHandle = thirdHandle;
        }
    }
}

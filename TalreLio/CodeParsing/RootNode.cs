/*
 * The top node of a function body, of kind NodeKind.Default and linked both ways with its
 * LinkedChain entry.
 */
namespace CodeParsing {
    internal sealed class RootNode : Node {
        public readonly LinkedChain
            <Node, RootNode>
            Owner;

        public RootNode(LinkedChain<Node, RootNode> owner, Bounds symbol) : base(NodeKind.Default, symbol) {
            Owner = owner;
            // Replaces any earlier Value in the chain entry.
            owner.Value = this;
        }
    }
}

/*
 * The concrete ChildNode; it adds nothing and passes every argument to ChildNode.
 */
namespace CodeParsing {
    internal sealed class OwnedChildNode : ChildNode {
        public OwnedChildNode(LinkedChain<Node, ChildNode> owner, Bounds bounds, Bounds label, Handle handle) : base(owner, bounds, label, handle) {
        }
    }
}

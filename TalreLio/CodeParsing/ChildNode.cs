/*
 * Abstract node tied to an entry of a LinkedChain: building one links that chain entry back to the
 * new node.
 */
namespace CodeParsing {
    internal abstract class ChildNode {
        private Handle handle;
        private Bounds bounds;
        public readonly LinkedChain<Node, ChildNode>
            Owner;
        public readonly Bounds Label;
        public ChildNode(LinkedChain<Node, ChildNode> owner, Bounds bounds, Bounds label, Handle handle) {
            this.handle = handle;
            this.bounds = bounds;
            Owner = owner;
            // Writes the back-link and replaces any earlier Value; a null owner throws here, after
            // the other fields are set.
            owner.Value = this;
            Label = label;
        }
    }
}

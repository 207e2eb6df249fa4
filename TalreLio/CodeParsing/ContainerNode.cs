namespace CodeParsing {
    /// <summary>
    /// A switch statement: the tested value and one section per case.
    /// </summary>
    internal sealed class ContainerNode : Node {
        public readonly Token3 Parent;
        public readonly LinkedChain<ChildNode, ContainerNode> Items;

        public ContainerNode(Token3 parent, LinkedChain<ChildNode, ContainerNode> items, Bounds symbol) : base(NodeKind.Block, symbol) {
            Parent = parent;
            Items = items;
            items.Value = this;
        }
    }
}

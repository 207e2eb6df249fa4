/*
 * Puts a FunctionDefinition into the tree and takes its Symbol as the node's bounds; a null
 * definition throws in the base call.
 */
namespace CodeParsing {
    internal sealed class FunctionNode : Node {
        public readonly FunctionDefinition Definition;

        public FunctionNode(FunctionDefinition definition) : base(NodeKind.Function, definition.Symbol) {
            Definition = definition;
        }
    }
}

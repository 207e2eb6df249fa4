/*
 * Base of every tree node here: a kind and bounds that are set once in the constructor and never
 * change.
 */
namespace CodeParsing {
    internal class Node {
        public readonly Bounds Symbol;
        public readonly NodeKind Kind;

        public Node(NodeKind kind, Bounds symbol) {
            Kind = kind;
            Symbol = symbol;
        }

        /// <summary>
        /// The values are implicit ints from Default = 0 to Try = 21, so inserting a member in the
        /// middle renumbers every later member.
        /// </summary>
        public enum NodeKind : int {
            Default,
            Literal,
            Identifier,
            Constant,
            Argument,
            Unary,
            Binary,
            Assign,
            Call,
            Index,
            Named,
            Member,
            Cast,
            Conditional,
            Lambda,
            Local,
            Block,
            Loop,
            Return,
            Function,
            Throw,
            Try
        }
    }
}

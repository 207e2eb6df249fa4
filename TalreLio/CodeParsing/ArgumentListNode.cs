using System.Collections.Generic;

namespace CodeParsing {
    /// <summary>
    /// A var/let/const statement: one entry per declared item.
    /// </summary>
    internal sealed class ArgumentListNode : Node {
        public readonly List<ArgumentEntry> Arguments;

        public ArgumentListNode(List<ArgumentEntry> arguments, Bounds symbol) : base(NodeKind.Local, symbol) {
            Arguments = arguments;
        }
    }
}

/*
 * A BinaryNode that also carries a list of ArgumentEntry statements. Every other constructor
 * argument passes straight to BinaryNode, with the kind fixed to NodeKind.Call.
 */
using System.Collections.Generic;

namespace CodeParsing {
    internal sealed class BlockNode : BinaryNode {
        /// <summary>
        /// The list is kept by reference, not copied, so later changes the caller makes to it show
        /// here.
        /// </summary>
        public readonly List<ArgumentEntry> Statements;

        public BlockNode(List<ArgumentEntry> statements, Token3 left, Token3 right, Node child, Bounds symbol, Bounds label, Handle firstHandle, Handle secondHandle, Handle startHandle, Handle endHandle) : base(NodeKind.Call, left, right, child, symbol, label, firstHandle, secondHandle, startHandle, endHandle) {
            Statements = statements;
        }
    }
}

/*
 * Defines two token subclasses that carry child data. A binary token pairs a left and a right
 * Token3 under a kind chosen by the caller, and a sequence token wraps a list of ValueSlot items
 * with its kind fixed to Sequence.
 */
using System.Collections.Generic;

namespace CodeParsing
{
    internal sealed class BinaryToken : Token3
    {
        public readonly Token3 Left;
        public readonly Token3 Right;
        private readonly Handle handle;

        public BinaryToken(Token3 left, Token3 right, Token3.TokenKind kind, Bounds span, Handle handle) : 
            base(kind, span)
        {
            Left = left;
            Right = right;
            this.handle = handle;
        }
    }
    internal sealed class SequenceToken : Token3
    {
        public readonly List<ValueSlot> Items;

        public SequenceToken(List<ValueSlot> items, Bounds span) : 
            base(Token3.TokenKind.Sequence, span)
        {
            Items = items;
        }

    }
}

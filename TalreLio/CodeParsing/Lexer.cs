/*
 * Declares the base token type, which holds a kind and a source span, and a TokenGroup value that
 * pairs a list of ValueSlot items with a span. The nested TokenKind enum lists the token kinds.
 * Subclasses such as BinaryToken and SequenceToken pass their kind to the base constructor.
 */
using System;
using System.Collections.Generic;

namespace CodeParsing
{
    /// <summary>
    /// This is a struct, so a copy shares the same Items list reference with the original.
    /// </summary>
    internal struct TokenGroup
    {

        public readonly List<ValueSlot> Items;
        public readonly Bounds Span;

        public TokenGroup(List<ValueSlot> items, Bounds span)
        {
            Items = items;
            Span = span;
        }
    }

    /// <summary>
    /// Kind and Span are readonly and set only in the constructor, so a token's kind cannot change
    /// after the token is created.
    /// </summary>
    internal class Token3
    {

        public readonly Bounds Span;
        public readonly TokenKind Kind;

        public Token3(TokenKind kind, Bounds span)
        {
            Kind = kind;
            Span = span;
        }
        /// <summary>
        /// Members are numbered from zero in declaration order, so Sequence is 10 and
        /// BinaryOperator is 11. Reordering or inserting members changes these values.
        /// </summary>
        public enum TokenKind
        {
            Kind0,
            Kind1,
            Kind2,
            Kind3,
            Identifier,
            StringLiteral,
            NumberLiteral,
            Kind7,
            Kind8,
            MemberAccess,
            Sequence,
            BinaryOperator,
            Kind12,
            Kind13,
            UnaryOperator,
            ObjectLiteral,
            New,
            Function,
            Kind18,
            Kind19,
            Kind20,
            Kind21,
            Kind22,
            Kind23,
            Kind24,
            Kind25,
            Kind26,
            Kind27,
            Kind28,
            Kind29,
            Kind30,
            Kind31,
            Kind32,
            Kind33,
            Kind34,
            Kind35,
            Kind36,
            Kind37,
            Kind38,
            Kind39,
            Kind40,
            Kind41,
            Kind42,
            Kind43,
            Kind44,
            Kind45,
            Kind46,
            Kind47,
            Kind48,
            Kind49,
            Kind50,
            Kind51,
            Kind52,
            Kind53,
            Kind54,
            Kind55,
            Kind56,
            Kind57,
            Kind58,
            Kind59,
            Kind60,
            Kind61,
            Kind62,
            Kind63,
            Kind64,
            Kind65,
            Kind66
        }
    }
}

/*
 * A Token3 for an operator applied to one operand. The caller supplies the token kind instead of
 * having it fixed.
 */
namespace CodeParsing {
    internal sealed class UnaryValue : Token3 {
        public readonly Token3 Operand;
        public readonly TokenGroup Operator;

        public UnaryValue(Token3 operand, TokenGroup op, TokenKind kind, Bounds span) : base(kind, span) {
            Operand = operand;
            Operator = op;
        }
    }
}

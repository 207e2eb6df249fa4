namespace CodeParsing {
    /// <summary>
    /// A member access: the object and the member name after the dot.
    /// </summary>
    internal sealed class BindingNode : Token3 {
        public readonly Token3 Target;
        public readonly Variable Mode;

        public BindingNode(Token3 target, Variable mode, Bounds span) : base(TokenKind.MemberAccess, span) {
            Target = target;
            Mode = mode;
        }
    }
}

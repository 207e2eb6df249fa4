namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A token of the source text; tokens compare equal by kind and value.
    /// </summary>
    public interface IToken
    {
        /// <summary>
        /// The kind code (see <see cref="TokenType"/>).
        /// </summary>
        int Type { get; }

        object Value { get; }

        /// <summary>
        /// The text as written in the source.
        /// </summary>
        string OriginalValue { get; set; }

        IRegion Region { get; }

        bool IsLiteral();

        LiteralType GetLiteralType();

        /// <summary>
        /// The literal the lexer read inside this token, or null.
        /// </summary>
        IToken LiteralToken { get; }

        /// <summary>
        /// Copies the end of this token's region to the given region.
        /// </summary>
        void UpdateEndOfRegion(IRegion region);

        /// <summary>
        /// Compares kind and value, not the position.
        /// </summary>
        bool Equals(IToken token);

        string GetStringRepresentation(bool original);
    }
}

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// The token stream a parser reads.
    /// </summary>
    public interface ITokenList
    {
        /// <summary>
        /// Peeks the token i positions ahead of the current one without consuming it.
        /// </summary>
        IToken Lookup(int i);

        /// <summary>
        /// Consumes and returns the next token.
        /// </summary>
        IToken GetNext();

        void SetStartToken(IToken token);

        void Clear();
    }
}

namespace CodeParsing
{
    /// <summary>
    /// One syntax error of a script: what was wrong and the lexeme it was met at.
    /// </summary>
    internal sealed class ScriptParseError
    {
        public readonly string Message;
        public readonly Lexicon Symbol;

        public ScriptParseError(string message, Lexicon symbol)
        {
            Message = message;
            Symbol = symbol;
        }
    }
}

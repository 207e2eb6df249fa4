namespace TalreLio.Parser.TypeScript.TSObjectModel
{
    /// <summary>
    /// A name node: escapedText is the identifier, text the literal text where the name is a string or number literal.
    /// </summary>
    public class Identifier : TSNode
    {
        public string escapedText;
        public string text;
    }
}

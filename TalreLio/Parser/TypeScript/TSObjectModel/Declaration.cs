namespace TalreLio.Parser.TypeScript.TSObjectModel
{
    /// <summary>
    /// One declarator of a variable statement.
    /// </summary>
    public class Declaration : TSNode
    {
        public Identifier name;
        public Type type;
    }
}

namespace TalreLio.Parser.TypeScript.TSObjectModel
{
    /// <summary>
    /// A type parameter of a class, interface or function.
    /// </summary>
    public class TypeParameter : TSNode
    {
        public Identifier name;
    }
}

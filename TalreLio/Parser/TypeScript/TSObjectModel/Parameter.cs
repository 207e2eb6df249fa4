namespace TalreLio.Parser.TypeScript.TSObjectModel
{
    /// <summary>
    /// A parameter of a function, method, constructor or index signature.
    /// </summary>
    public class Parameter : TSNode
    {
        public Identifier name;
        public Type type;
    }
}

namespace TalreLio.Parser.TypeScript.TSObjectModel
{
    /// <summary>
    /// One JSDoc tag (@param, @returns ...).
    /// </summary>
    public class Tag : TSNode
    {
        public Identifier tagName;
        public Identifier name;
        public string comment;
    }
}

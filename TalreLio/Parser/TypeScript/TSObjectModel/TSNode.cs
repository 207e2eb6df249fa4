namespace TalreLio.Parser.TypeScript.TSObjectModel
{
    /// <summary>
    /// Fields every node of the TypeScript syntax tree carries in the JSON that TypeScriptService.GetAST returns: the SyntaxKind code and the start and end character offsets.
    /// </summary>
    public class TSNode
    {
        public int kind;
        public int pos;
        public int end;
    }
}

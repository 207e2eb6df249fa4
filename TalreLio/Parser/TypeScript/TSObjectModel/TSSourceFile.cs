using System.Collections.Generic;

namespace TalreLio.Parser.TypeScript.TSObjectModel
{
    /// <summary>
    /// Root of the syntax tree of one TypeScript file, as TypeScriptParser deserializes it.
    /// </summary>
    public class TSSourceFile : TSNode
    {
        public List<Statement> statements;
    }
}

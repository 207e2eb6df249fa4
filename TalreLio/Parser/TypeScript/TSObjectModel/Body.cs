using System.Collections.Generic;

namespace TalreLio.Parser.TypeScript.TSObjectModel
{
    /// <summary>
    /// The block of a module or function: its statements.
    /// </summary>
    public class Body : TSNode
    {
        public List<Statement> statements;
    }
}

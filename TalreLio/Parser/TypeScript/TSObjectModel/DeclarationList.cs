using System.Collections.Generic;

namespace TalreLio.Parser.TypeScript.TSObjectModel
{
    /// <summary>
    /// The declarator list of a variable statement.
    /// </summary>
    public class DeclarationList : TSNode
    {
        public List<Declaration> declarations;
    }
}

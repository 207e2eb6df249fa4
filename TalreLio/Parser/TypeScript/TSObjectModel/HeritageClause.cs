using System.Collections.Generic;

namespace TalreLio.Parser.TypeScript.TSObjectModel
{
    /// <summary>
    /// An extends or implements clause.
    /// </summary>
    public class HeritageClause : TSNode
    {
        public List<HeritageClauseType> types;
    }
}

namespace TalreLio.Parser.TypeScript.TSObjectModel
{
    /// <summary>
    /// One type named in a heritage clause.
    /// </summary>
    public class HeritageClauseType : TSNode
    {
        public Expression expression;
    }
}

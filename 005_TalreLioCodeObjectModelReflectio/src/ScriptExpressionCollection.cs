/*
 * A Collection of IScriptExpression adding only a public parameterless constructor to base
 * behavior.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
    public sealed class ScriptExpressionCollection : System.Collections.ObjectModel.Collection<IScriptExpression>
    {
        public ScriptExpressionCollection() : 
                base()
        {
            // Do nothing.
        }
    }
}

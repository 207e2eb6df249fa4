/*
 * A Collection of IScriptStatement adding only a public parameterless constructor to base
 * behavior.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
    public sealed class ScriptStatementCollection : System.Collections.ObjectModel.Collection<IScriptStatement>
    {
        public ScriptStatementCollection() :
                base()
        {
            // Do nothing.
        }
    }
}

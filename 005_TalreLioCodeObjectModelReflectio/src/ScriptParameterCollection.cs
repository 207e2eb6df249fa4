/*
 * A Collection of IScriptParameter adding only a public parameterless constructor to base
 * behavior.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
    public sealed class ScriptParameterCollection : System.Collections.ObjectModel.Collection<IScriptParameter>
    {
        public ScriptParameterCollection() : 
                base()
        {
            // Do nothing.
        }
    }
}

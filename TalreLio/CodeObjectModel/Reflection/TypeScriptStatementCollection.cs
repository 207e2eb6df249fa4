namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Represents a type script statement collection.
    /// </summary>
    public sealed class TypeScriptStatementCollection : System.Collections.ObjectModel.Collection<ITypeScriptStatement>
    {
        /// <summary>
        /// Plain Collection wrapper for statements; it offers no position search.
        /// </summary>
        public TypeScriptStatementCollection() : 
                base()
        {
            // Do nothing.
        }
    }
}

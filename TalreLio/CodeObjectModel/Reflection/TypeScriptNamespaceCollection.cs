namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Represents a type script namespace collection.
    /// </summary>
    public sealed class TypeScriptNamespaceCollection : System.Collections.ObjectModel.Collection<ITypeScriptNamespace>
    {
        /// <summary>
        /// Plain Collection wrapper; it adds no search or ordering rules.
        /// </summary>
        public TypeScriptNamespaceCollection() : 
                base()
        {
            // Do nothing.
        }
    }
}

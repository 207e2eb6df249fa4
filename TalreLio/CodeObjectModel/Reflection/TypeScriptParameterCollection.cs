namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Represents a type script parameter collection.
    /// </summary>
    public sealed class TypeScriptParameterCollection : System.Collections.ObjectModel.Collection<ITypeScriptParameter>
    {
        /// <summary>
        /// Plain Collection wrapper for parameters, with no extra members.
        /// </summary>
        public TypeScriptParameterCollection() : 
                base()
        {
            // Do nothing.
        }
    }
}

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Represents a type script expression collection.
    /// </summary>
    public sealed class TypeScriptExpressionCollection : System.Collections.ObjectModel.Collection<ITypeScriptExpression>
    {
        /// <summary>
        /// Plain Collection wrapper with no added behaviour; the distinct type keeps signatures
        /// typed.
        /// </summary>
        public TypeScriptExpressionCollection() : base()
        {
            // Do nothing.
        }
    }
}

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Represents a script function collection.
    /// </summary>
    public sealed class ScriptFunctionCollection : System.Collections.ObjectModel.Collection<IScriptFunction>
    {
        /// <summary>
        /// The collection starts empty; SearchByLineAndColumn is its only addition.
        /// </summary>
        public ScriptFunctionCollection() : 
                base()
        {
            // Do nothing.
        }

        /// <summary>
        /// Searches the collection for the function that is in the specified line and column.
        /// </summary>
        public IScriptFunction SearchByLineAndColumn(int line, int column)
        {
            if ((this.Count == 0))
            {
                return null;
            }
            // Searching from the end returns the last-added function whose region holds the point,
            // such as an inner function added after its outer one. A zero from IsInsideRegion
            // means inside; it takes column first.
            for (int i = (this.Count - 1); (i >= 0); i = (i - 1))
            {
                IScriptFunction scriptFunction = this[i];
                if ((scriptFunction.Region.IsInsideRegion(column, line) == 0))
                {
                    return scriptFunction;
                }
            }
            return null;
        }
    }
}

namespace TalreLio.CodeObjectModel.Reflection
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a script variable collection.
    /// </summary>
    public sealed class ScriptVariableCollection : System.Collections.ObjectModel.Collection<IScriptVariable>
    {
        public ScriptVariableCollection() : 
                base()
        {
            // Do nothing.
        }

        /// <summary>
        /// Searches the collection for the variable that is in the specified line and column.
        /// </summary>
        public IScriptVariable SearchByLineAndColumn(int line, int column)
        {
            if ((this.Count == 0))
            {
                return null;
            }
            // The last-added match wins on overlap. IsInsideRegion returns 0 for inside, and its
            // order is column, then line.
            for (int i = (this.Count - 1); (i >= 0); i = (i - 1))
            {
                IScriptVariable scriptVariable = this[i];
                if ((scriptVariable.Region.IsInsideRegion(column, line) == 0))
                {
                    return scriptVariable;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the collection as an array.
        /// </summary>
        public IScriptVariable[] GetArray()
        {
            // This copies into a new array sized to Count.
            IScriptVariable[] references = new IScriptVariable[this.Count];
            this.CopyTo(references, 0);
            return references;
        }
    }
}

/*
 * A Collection of ITypeScriptVariable that finds the variable covering a source position, by line
 * and column or by character offset, and copies its contents to an array. Both lookups scan from
 * the last item to the first and return the first hit, so the variable stored latest wins when
 * regions overlap. An empty collection yields null from either lookup.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a type script variable collection.
    /// </summary>
    public sealed class TypeScriptVariableCollection : System.Collections.ObjectModel.Collection<ITypeScriptVariable>
    {
        public TypeScriptVariableCollection() : 
                base()
        {
        }
        
        /// <summary>
        /// Seraches the collection for the variable that is in the specified line and column.
        /// </summary>
        public ITypeScriptVariable SearchByLineAndColumn(int line, int column)
        {
            if ((this.Count == 0))
            {
                return null;
            }
            for (int i = (this.Count - 1); (i >= 0); i = (i - 1))
            {
                ITypeScriptVariable typeScriptVariable = this[i];
                // IsInsideRegion takes column before line, and only a result of 0 counts as a hit.
                if ((typeScriptVariable.Region.IsInsideRegion(column, line) == 0))
                {
                    return typeScriptVariable;
                }
            }
            return null;
        }

        public ITypeScriptVariable SearchByOffset(int offset)
        {
            if ((this.Count == 0))
            {
                return null;
            }
            for (int i = (this.Count - 1); (i >= 0); i = (i - 1))
            {
                ITypeScriptVariable typeScriptVariable = this[i];
                // Start and end offsets are both inclusive, so offset 20 matches a region ending
                // at 20.
                if (((offset >= typeScriptVariable.Region.StartOffset)
                            && (offset <= typeScriptVariable.Region.EndOffset)))
                {
                    return typeScriptVariable;
                }
            }
            return null;
        }

        public ITypeScriptVariable[] GetArray()
        {
            // A fresh array of exactly Count items; writing to its slots leaves the collection
            // unchanged.
            ITypeScriptVariable[] references = new ITypeScriptVariable[this.Count];
            this.CopyTo(references, 0);
            return references;
        }
    }
}

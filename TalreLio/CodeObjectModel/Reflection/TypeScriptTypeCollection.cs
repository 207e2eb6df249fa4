/*
 * A Collection of ITypeScriptType with linear lookups for the type covering a source position, by
 * line and column or by character offset.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Represents a type script type collection.
    /// </summary>
    public sealed class TypeScriptTypeCollection : System.Collections.ObjectModel.Collection<ITypeScriptType>
    {
        public TypeScriptTypeCollection() : 
                base()
        {
            // Do nothing.
        }

        public ITypeScriptType SearchByLineAndColumn(int line, int column)
        {
            if ((this.Count == 0))
            {
                return null;
            }
            // Walks backward so the latest-stored match is returned; IsInsideRegion gets column
            // first and 0 means a hit.
            for (int i = (this.Count - 1); (i >= 0); i = (i - 1))
            {
                ITypeScriptType typeScriptType = this[i];
                if ((typeScriptType.Region.IsInsideRegion(column, line) == 0))
                {
                    return typeScriptType;
                }
            }
            return null;
        }

        public ITypeScriptType SearchByOffset(int offset)
        {
            if ((this.Count == 0))
            {
                return null;
            }
            for (int i = (this.Count - 1); (i >= 0); i = (i - 1))
            {
                ITypeScriptType typeScriptType = this[i];
                // Inclusive at both ends: start 5 and end 9 match offsets 5 through 9.
                if (((offset >= typeScriptType.Region.StartOffset)
                            && (offset <= typeScriptType.Region.EndOffset)))
                {
                    return typeScriptType;
                }
            }
            return null;
        }
    }
}

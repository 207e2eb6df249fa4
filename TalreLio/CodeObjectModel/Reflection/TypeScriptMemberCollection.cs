/*
 * A Collection of ITypeScriptMember with two linear lookups for the member covering a source
 * position, one by line and column, the other by character offset.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Represents a type script member collection.
    /// </summary>
    public sealed class TypeScriptMemberCollection : System.Collections.ObjectModel.Collection<ITypeScriptMember>
    {
        public TypeScriptMemberCollection() : 
                base()
        {
            // Do nothing.
        }

        public ITypeScriptMember SearchByLineAndColumn(int line, int column)
        {
            if ((this.Count == 0))
            {
                return null;
            }
            // Scans from last to first, so when several members match, the one stored latest wins;
            // an IsInsideRegion result of 0, with column passed before line, counts as a hit.
            for (int i = (this.Count - 1); (i >= 0); i = (i - 1))
            {
                ITypeScriptMember typeScriptMember = this[i];
                if ((typeScriptMember.Region.IsInsideRegion(column, line) == 0))
                {
                    return typeScriptMember;
                }
            }
            return null;
        }

        public ITypeScriptMember SearchByOffset(int offset)
        {
            if ((this.Count == 0))
            {
                return null;
            }
            for (int i = (this.Count - 1); (i >= 0); i = (i - 1))
            {
                ITypeScriptMember typeScriptMember = this[i];
                // Both ends are inclusive: a region from 10 to 20 matches offsets 10 and 20 but
                // not 21.
                if (((offset >= typeScriptMember.Region.StartOffset)
                            && (offset <= typeScriptMember.Region.EndOffset)))
                {
                    return typeScriptMember;
                }
            }
            return null;
        }
    }
}

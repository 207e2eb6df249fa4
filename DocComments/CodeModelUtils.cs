using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;

namespace DocComments
{
    /// <summary>
    /// Reads the parsed model for the documentation rules.
    /// </summary>
    internal static class CodeModelUtils
    {
        /// <summary>
        /// The accessors a property or indexer declares.
        /// </summary>
        public static Accessors GetAccessModifier(IPropertyBase property)
        {
            Accessors accessors = Accessors.None;
            if (property.CanGet)
            {
                accessors |= Accessors.Get;
            }
            if (property.CanSet)
            {
                accessors |= Accessors.Set;
            }
            return accessors;
        }
    }
}

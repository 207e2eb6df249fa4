using System;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class AttributeUtil
    {
        public static bool Invoke(ITypeInfo first, ITypeInfo second)
        {
            return object.Equals(first, second);
        }

        public static bool Invoke(ITypeInfo first, Type second)
        {
            return first.FullName() == second.FullName;
        }

        /// <summary>
        /// True when one of the type's custom attributes is of the attribute type (by full name).
        /// </summary>
        public static bool HasAttribute(ITypeInfo type, ITypeInfo attributeType)
        {
            foreach (CustomAttribute attribute in type.GetValues())
            {
                if (attribute.AttributeType() != null && attribute.AttributeType().FullName() == attributeType.FullName())
                {
                    return true;
                }
            }
            return false;
        }
    }
}

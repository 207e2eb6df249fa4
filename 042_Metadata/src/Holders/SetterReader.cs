using System.Reflection;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class SetterReader
    {
        public static MethodInfo Invoke(PropertyInfo property, bool nonPublic)
        {
            return property.GetSetMethod(nonPublic);
        }
    }
}

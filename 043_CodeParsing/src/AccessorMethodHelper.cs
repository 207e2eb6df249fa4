using System.Reflection;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the set accessor of a property.
    /// </summary>
    internal static class AccessorMethodHelper
    {
        public static MethodInfo Invoke(PropertyInfo property, bool nonPublic)
        {
            return property.GetSetMethod(nonPublic);
        }
    }
}

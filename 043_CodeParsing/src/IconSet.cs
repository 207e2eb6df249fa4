using System.Reflection;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: whether a property can be read.
    /// </summary>
    internal static class IconSet
    {
        public static bool Invoke(PropertyInfo property)
        {
            return property.CanRead;
        }
    }
}

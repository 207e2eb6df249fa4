using System.Reflection;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: whether a property can be written.
    /// </summary>
    internal static class InstanceHolder34
    {
        public static bool Invoke(PropertyInfo property)
        {
            return property.CanWrite;
        }
    }
}

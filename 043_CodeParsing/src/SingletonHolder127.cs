using System.Reflection;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the name of a property.
    /// </summary>
    internal static class SingletonHolder127
    {
        public static string Invoke(PropertyInfo property)
        {
            return property.Name;
        }
    }
}

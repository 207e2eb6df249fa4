using System.Reflection;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the get accessor of a property.
    /// </summary>
    internal static class InstanceHolder19
    {
        public static MethodInfo Invoke(PropertyInfo property, bool nonPublic)
        {
            return property.GetGetMethod(nonPublic);
        }
    }
}

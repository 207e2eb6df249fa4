using System.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for member.Name (of a type or a method).
    /// </summary>
    internal static class InstanceHolder1382
    {
        public static string GetName(MemberInfo member)
        {
            return member.Name;
        }

        public static string Get(MemberInfo member)
        {
            return member.Name;
        }
    }
}

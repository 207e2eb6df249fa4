using System.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for PropertyInfo.GetValue(obj, index).
    /// </summary>
    internal static class MemberInvoker
    {
        public static object GetValue(PropertyInfo property, object obj, object[] index)
        {
            return property.GetValue(obj, index);
        }

        public static object Invoke(PropertyInfo property, object obj, object[] index)
        {
            return property.GetValue(obj, index);
        }
    }
}

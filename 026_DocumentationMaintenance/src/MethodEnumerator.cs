using System;
using System.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for type.GetMethods(bindingAttr).
    /// </summary>
    internal static class MethodEnumerator
    {
        public static MethodInfo[] GetMethods(Type type, BindingFlags bindingAttr)
        {
            return type.GetMethods(bindingAttr);
        }
    }
}

using System;
using System.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Type.GetMethod(name, bindingAttr).
    /// </summary>
    internal static class SingletonHolder61
    {
        public static MethodInfo GetMethod(Type type, string name, BindingFlags bindingAttr)
        {
            return type.GetMethod(name, bindingAttr);
        }
    }
}

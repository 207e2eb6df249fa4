using System;
using System.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Type.GetProperty(name, bindingAttr).
    /// </summary>
    internal static class MixedHolder02
    {
        public static PropertyInfo GetProperty(Type type, string name, BindingFlags bindingAttr)
        {
            return type.GetProperty(name, bindingAttr);
        }
    }
}

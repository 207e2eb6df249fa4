using System;
using System.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Type.GetMember(name, bindingAttr).
    /// </summary>
    internal static class SingletonHolder029
    {
        public static MemberInfo[] GetMembers(Type type, string name, BindingFlags bindingAttr)
        {
            return type.GetMember(name, bindingAttr);
        }
    }
}

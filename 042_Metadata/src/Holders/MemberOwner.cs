using System;
using System.Reflection;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class MemberOwner
    {
        public static Type Invoke(MemberInfo member)
        {
            return member.DeclaringType;
        }
    }
}

using System;

namespace DocComments
{
    /// <summary>
    /// Stands for type.FullName.
    /// </summary>
    internal static class InstanceHolder1422
    {
        public static string CallVirtual(Type type)
        {
            return type.FullName;
        }
    }
}

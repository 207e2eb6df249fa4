using System.Reflection;

namespace DocComments
{
    /// <summary>
    /// Stands for assembly.CodeBase.
    /// </summary>
    internal static class SorrelHolder
    {
        public static string CallVirtual(Assembly assembly)
        {
            return assembly.CodeBase;
        }
    }
}

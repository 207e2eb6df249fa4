using System;

namespace DocComments
{
    /// <summary>
    /// Stands for Type.GetTypeFromHandle(handle).
    /// </summary>
    internal static class ConfigHolder029
    {
        public static Type InvokeStatic(RuntimeTypeHandle handle)
        {
            return Type.GetTypeFromHandle(handle);
        }

        public static Type Call(RuntimeTypeHandle handle)
        {
            return Type.GetTypeFromHandle(handle);
        }
    }
}

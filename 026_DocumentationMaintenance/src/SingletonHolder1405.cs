using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for handle.ToInt32().
    /// </summary>
    internal static class SingletonHolder1405
    {
        public static int ToInt32(ref IntPtr handle)
        {
            return handle.ToInt32();
        }
    }
}

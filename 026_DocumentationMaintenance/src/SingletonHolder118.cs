using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for string.Format(format, arg0, arg1).
    /// </summary>
    internal static class SingletonHolder118
    {
        public static string Format(string format, object arg0, object arg1)
        {
            return string.Format(format, arg0, arg1);
        }
    }
}

using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Convert.ToByte(value).
    /// </summary>
    internal static class Holder041
    {
        public static byte ToByte(string value)
        {
            return Convert.ToByte(value);
        }
    }
}

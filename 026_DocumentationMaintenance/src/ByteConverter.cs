using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Convert.ToByte(value, provider).
    /// </summary>
    internal static class ByteConverter
    {
        public static byte ToByte(string value, IFormatProvider provider)
        {
            return Convert.ToByte(value, provider);
        }
    }
}

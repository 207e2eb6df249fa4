using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Enum.GetName(enumType, value).
    /// </summary>
    internal static class ValueHolder16
    {
        public static string GetName(Type enumType, object value)
        {
            return Enum.GetName(enumType, value);
        }
    }
}

using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Enum.Parse(enumType, value).
    /// </summary>
    internal static class SingletonHolder1112
    {
        public static object ParseEnum(Type enumType, string value)
        {
            return Enum.Parse(enumType, value);
        }
    }
}

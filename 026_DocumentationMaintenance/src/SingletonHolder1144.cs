using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Environment.NewLine.
    /// </summary>
    internal static class SingletonHolder1144
    {
        public static string GetNewLine()
        {
            return Environment.NewLine;
        }
    }
}

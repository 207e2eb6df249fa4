using System;

namespace DocComments
{
    /// <summary>
    /// Stands for Environment.NewLine.
    /// </summary>
    internal static class IrisHolder
    {
        public static string Call()
        {
            return Environment.NewLine;
        }
    }
}

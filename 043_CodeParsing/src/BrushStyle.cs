using System;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the absolute value of a number.
    /// </summary>
    internal static class BrushStyle
    {
        public static int Invoke(int value)
        {
            return Math.Abs(value);
        }
    }
}

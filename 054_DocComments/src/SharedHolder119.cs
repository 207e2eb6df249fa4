using System;

namespace DocComments
{
    /// <summary>
    /// Stands for Math.Max(a, b).
    /// </summary>
    internal static class SharedHolder119
    {
        public static int InvokeStatic(int a, int b)
        {
            return Math.Max(a, b);
        }
    }
}

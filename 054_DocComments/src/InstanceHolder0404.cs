using System;

namespace DocComments
{
    /// <summary>
    /// Stands for span.Hours.
    /// </summary>
    internal static class InstanceHolder0404
    {
        public static int Call(ref TimeSpan span)
        {
            return span.Hours;
        }
    }
}

using System;

namespace DocComments
{
    /// <summary>
    /// Stands for new Uri(uriString).
    /// </summary>
    internal static class SelfInstanceHolder47
    {
        public static Uri Call(string uriString)
        {
            return new Uri(uriString);
        }
    }
}

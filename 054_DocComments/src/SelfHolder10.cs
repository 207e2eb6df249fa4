using System;

namespace DocComments
{
    /// <summary>
    /// Stands for uri.LocalPath.
    /// </summary>
    internal static class SelfHolder10
    {
        public static string CallVirtual(Uri uri)
        {
            return uri.LocalPath;
        }
    }
}

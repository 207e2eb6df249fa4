using System;

namespace DocComments
{
    /// <summary>
    /// Stands for version.ToString().
    /// </summary>
    internal static class Beacon
    {
        public static string CallVirtual(Version version)
        {
            return version.ToString();
        }
    }
}

using System;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class VersionFactory
    {
        public static Version Call(int major, int minor, int build, int revision)
        {
            return new Version(major, minor, build, revision);
        }
    }
}

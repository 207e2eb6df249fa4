using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for guid.ToString(format).
    /// </summary>
    internal static class SingletonHolder0352
    {
        public static string GuidToString(ref Guid guid, string format)
        {
            return guid.ToString(format);
        }
    }
}

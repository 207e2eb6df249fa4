using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new NotImplementedException().
    /// </summary>
    internal static class SingletonHolder0164
    {
        public static Exception CreateException()
        {
            return new NotImplementedException();
        }
    }
}

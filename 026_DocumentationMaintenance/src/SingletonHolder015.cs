using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for exception.FusionLog.
    /// </summary>
    internal static class SingletonHolder015
    {
        public static string GetFusionLog(FileNotFoundException exception)
        {
            return exception.FusionLog;
        }
    }
}

using System.Diagnostics;

namespace DocComments
{
    /// <summary>
    /// Stands for info.FileName = fileName.
    /// </summary>
    internal static class QuasarHolder
    {
        public static void CallVirtual(ProcessStartInfo info, string fileName)
        {
            info.FileName = fileName;
        }
    }
}

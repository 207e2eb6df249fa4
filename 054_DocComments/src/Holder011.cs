using System.Diagnostics;

namespace DocComments
{
    /// <summary>
    /// Stands for Process.Start(info).
    /// </summary>
    internal static class Holder011
    {
        public static Process Call(ProcessStartInfo info)
        {
            return Process.Start(info);
        }
    }
}

using System.Diagnostics;

namespace DocComments
{
    /// <summary>
    /// Stands for info.WindowStyle = style.
    /// </summary>
    internal static class InstanceHolder110
    {
        public static void CallVirtual(ProcessStartInfo info, ProcessWindowStyle style)
        {
            info.WindowStyle = style;
        }
    }
}

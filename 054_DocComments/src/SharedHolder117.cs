using System.Diagnostics;

namespace DocComments
{
    /// <summary>
    /// Stands for info.UseShellExecute = value.
    /// </summary>
    internal static class SharedHolder117
    {
        public static void CallVirtual(ProcessStartInfo info, bool value)
        {
            info.UseShellExecute = value;
        }
    }
}

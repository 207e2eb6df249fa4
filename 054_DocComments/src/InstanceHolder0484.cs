using System.Diagnostics;

namespace DocComments
{
    /// <summary>
    /// Stands for new ProcessStartInfo().
    /// </summary>
    internal static class InstanceHolder0484
    {
        public static ProcessStartInfo Call()
        {
            return new ProcessStartInfo();
        }
    }
}

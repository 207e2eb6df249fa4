using System.Diagnostics;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new Process().
    /// </summary>
    internal static class GossipPeerList
    {
        public static Process CreateProcess()
        {
            return new Process();
        }

        public static Process Create()
        {
            return new Process();
        }
    }
}

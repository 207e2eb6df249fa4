using Microsoft.VisualStudio.Shell.Interop;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for frame.Show().
    /// </summary>
    internal static class Holder0612
    {
        public static int Show(IVsWindowFrame frame)
        {
            return frame.Show();
        }
    }
}

using Microsoft.VisualStudio.Shell;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for pane.Frame.
    /// </summary>
    internal static class Holder0422
    {
        public static object GetFrame(ToolWindowPane pane)
        {
            return pane.Frame;
        }
    }
}

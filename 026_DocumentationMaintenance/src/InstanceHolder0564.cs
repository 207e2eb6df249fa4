using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for control.AutoScaleMode = mode.
    /// </summary>
    internal static class InstanceHolder0564
    {
        public static void SetAutoScaleMode(ContainerControl control, AutoScaleMode mode)
        {
            control.AutoScaleMode = mode;
        }
    }
}

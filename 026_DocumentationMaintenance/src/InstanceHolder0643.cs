using System;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for control.Click += handler.
    /// </summary>
    internal static class InstanceHolder0643
    {
        public static void AddClick(Control control, EventHandler handler)
        {
            control.Click += handler;
        }

        public static void AddHandler(Control control, EventHandler handler)
        {
            control.Click += handler;
        }
    }
}

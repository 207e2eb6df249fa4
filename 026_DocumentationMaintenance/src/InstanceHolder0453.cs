using System;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for form.Load += handler.
    /// </summary>
    internal static class InstanceHolder0453
    {
        public static void AddHandler(Form form, EventHandler handler)
        {
            form.Load += handler;
        }
    }
}

using System;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for control.Resize += handler.
    /// </summary>
    internal static class SingletonHolder070
    {
        public static void c9495450a44f85fef6ae7cb241984a67a(Control control, EventHandler handler)
        {
            control.Resize += handler;
        }
    }
}

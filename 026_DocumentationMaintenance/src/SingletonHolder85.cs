using System;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for checkBox.CheckedChanged += handler.
    /// </summary>
    internal static class SingletonHolder85
    {
        public static void AddHandler(CheckBox checkBox, EventHandler handler)
        {
            checkBox.CheckedChanged += handler;
        }
    }
}

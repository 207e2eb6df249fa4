using System;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for comboBox.SelectedIndexChanged += handler.
    /// </summary>
    internal static class Holder0652
    {
        public static void AddHandler(ComboBox comboBox, EventHandler handler)
        {
            comboBox.SelectedIndexChanged += handler;
        }
    }
}

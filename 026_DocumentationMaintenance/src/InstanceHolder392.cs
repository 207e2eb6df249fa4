using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for comboBox.FindStringExact(text).
    /// </summary>
    internal static class InstanceHolder392
    {
        public static int FindStringExact(ComboBox comboBox, string text)
        {
            return comboBox.FindStringExact(text);
        }
    }
}

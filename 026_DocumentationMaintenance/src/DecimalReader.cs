using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for upDown.Value.
    /// </summary>
    internal static class DecimalReader
    {
        public static decimal GetValue(NumericUpDown upDown)
        {
            return upDown.Value;
        }
    }
}

using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for form.ShowInTaskbar = value.
    /// </summary>
    internal static class HarborFerry
    {
        public static void Apply(Form form, bool value)
        {
            form.ShowInTaskbar = value;
        }
    }
}

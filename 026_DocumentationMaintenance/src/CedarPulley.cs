using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for form.MaximizeBox = value.
    /// </summary>
    internal static class CedarPulley
    {
        public static void Apply(Form form, bool value)
        {
            form.MaximizeBox = value;
        }
    }
}

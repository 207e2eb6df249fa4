using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for form.MinimizeBox = value.
    /// </summary>
    internal static class StaticHolder111
    {
        public static void Apply(Form form, bool value)
        {
            form.MinimizeBox = value;
        }
    }
}

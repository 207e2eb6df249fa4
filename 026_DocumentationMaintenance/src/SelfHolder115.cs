using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for form.ShowIcon = value.
    /// </summary>
    internal static class SelfHolder115
    {
        public static void Apply(Form form, bool value)
        {
            form.ShowIcon = value;
        }
    }
}

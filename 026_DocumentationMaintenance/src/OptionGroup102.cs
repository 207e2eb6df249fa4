using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for form.ShowDialog(owner).
    /// </summary>
    internal static class OptionGroup102
    {
        public static DialogResult ShowDialog(Form form, IWin32Window owner)
        {
            return form.ShowDialog(owner);
        }
    }
}

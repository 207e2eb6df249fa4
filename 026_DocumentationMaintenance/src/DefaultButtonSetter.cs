using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for form.CancelButton = button.
    /// </summary>
    internal static class DefaultButtonSetter
    {
        public static void SetCancelButton(Form form, IButtonControl button)
        {
            form.CancelButton = button;
        }

        public static void Apply(Form form, IButtonControl button)
        {
            form.CancelButton = button;
        }
    }
}

using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for form.AcceptButton = button.
    /// </summary>
    internal static class SingletonHolder033
    {
        public static void SetAcceptButton(Form form, IButtonControl button)
        {
            form.AcceptButton = button;
        }

        public static void Apply(Form form, IButtonControl button)
        {
            form.AcceptButton = button;
        }
    }
}

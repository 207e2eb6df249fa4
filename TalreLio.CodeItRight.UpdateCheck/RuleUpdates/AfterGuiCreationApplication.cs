using System.Drawing;
using System.Windows.Forms;

namespace RuleUpdates
{
    /// <summary>
    /// Finishes a window of the update program once its controls exist.
    /// </summary>
    internal static class AfterGuiCreationApplication
    {
        /// <summary>
        /// Gives the window the program's icon.
        /// </summary>
        internal static void UpdateGui(Form form, Icon icon)
        {
            form.Icon = icon;
        }
    }
}

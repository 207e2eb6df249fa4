using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for checkBox.CheckState = state.
    /// </summary>
    internal static class CheckStateSetter
    {
        public static void Apply(CheckBox checkBox, CheckState state)
        {
            checkBox.CheckState = state;
        }
    }
}

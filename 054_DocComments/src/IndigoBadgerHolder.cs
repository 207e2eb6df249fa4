using System.Windows.Forms;

namespace DocComments
{
    /// <summary>
    /// Stands for checkBox.Checked = value.
    /// </summary>
    internal static class IndigoBadgerHolder
    {
        public static void Invoke(CheckBox checkBox, bool value)
        {
            checkBox.Checked = value;
        }
    }
}

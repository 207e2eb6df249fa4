using System.Windows.Forms;

namespace DocComments
{
    /// <summary>
    /// Stands for control.Enabled = value.
    /// </summary>
    internal static class SingletonHolder112
    {
        public static void Invoke(Control control, bool value)
        {
            control.Enabled = value;
        }
    }
}

using System.Drawing;
using System.Windows.Forms;

namespace DocComments
{
    /// <summary>
    /// Stands for form.Location = location.
    /// </summary>
    internal static class InstanceHolder1084
    {
        public static void Invoke(Form form, Point location)
        {
            form.Location = location;
        }
    }
}

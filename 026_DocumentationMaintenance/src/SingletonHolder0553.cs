using System.Drawing;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for form.ClientSize = size.
    /// </summary>
    internal static class SingletonHolder0553
    {
        public static void SetClientSize(Form form, Size size)
        {
            form.ClientSize = size;
        }
    }
}

using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for form.StartPosition = position.
    /// </summary>
    internal static class SingletonHolder0704
    {
        public static void SetStartPosition(Form form, FormStartPosition position)
        {
            form.StartPosition = position;
        }
    }
}

using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new Label().
    /// </summary>
    internal static class ValueHolder09
    {
        public static Label CreateLabel()
        {
            return new Label();
        }

        public static Label Create()
        {
            return new Label();
        }
    }
}

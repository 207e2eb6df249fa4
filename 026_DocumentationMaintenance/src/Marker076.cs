using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new Button().
    /// </summary>
    internal static class Marker076
    {
        public static Button CreateButton()
        {
            return new Button();
        }

        public static Button Create()
        {
            return new Button();
        }
    }
}

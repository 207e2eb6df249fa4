using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new ComboBox().
    /// </summary>
    internal static class SingletonHolder072
    {
        public static ComboBox CreateComboBox()
        {
            return new ComboBox();
        }

        public static ComboBox Create()
        {
            return new ComboBox();
        }
    }
}

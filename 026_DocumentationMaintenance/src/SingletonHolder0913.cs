using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for items.AddRange(values).
    /// </summary>
    internal static class SingletonHolder0913
    {
        public static void AddRange(ComboBox.ObjectCollection items, object[] values)
        {
            items.AddRange(values);
        }
    }
}

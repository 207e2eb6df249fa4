using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new CheckBox().
    /// </summary>
    internal static class DeltaPulley
    {
        public static CheckBox Create()
        {
            return new CheckBox();
        }
    }
}

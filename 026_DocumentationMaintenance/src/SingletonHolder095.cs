using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for button.UseVisualStyleBackColor = value.
    /// </summary>
    internal static class SingletonHolder095
    {
        public static void SetUseVisualStyleBackColor(ButtonBase button, bool value)
        {
            button.UseVisualStyleBackColor = value;
        }

        public static void Apply(ButtonBase button, bool value)
        {
            button.UseVisualStyleBackColor = value;
        }
    }
}

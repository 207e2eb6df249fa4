using System.Windows.Forms;

namespace RuleUpdates
{
    /// <summary>
    /// What the update program takes from the system it runs on.
    /// </summary>
    internal static class OSInfo
    {
        /// <summary>
        /// Readies the program's windows for the system: they are drawn with its visual styles where it has them.
        /// </summary>
        internal static void CheckOS()
        {
            if (OSFeature.Feature.IsPresent(OSFeature.Themes))
            {
                Application.EnableVisualStyles();
            }
        }
    }
}

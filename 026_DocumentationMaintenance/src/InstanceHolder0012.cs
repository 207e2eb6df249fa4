using DevComponents.DotNetBar;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Balloon.Show(balloonFocus): shows the growl balloon, with or without the focus.
    /// </summary>
    internal static class InstanceHolder0012
    {
        public static void Show(Balloon balloon, bool balloonFocus)
        {
            balloon.Show(balloonFocus);
        }
    }
}

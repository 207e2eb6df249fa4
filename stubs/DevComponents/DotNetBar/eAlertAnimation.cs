// Stand-in for DevComponents.DotNetBar.eAlertAnimation (DotNetBar, not served by any registry): how a balloon slides in.
namespace DevComponents.DotNetBar
{
    public enum eAlertAnimation
    {
        None,
        BottomToTop
    }
}

// Stand-in for DevComponents.DotNetBar.eBallonStyle (DotNetBar, not served by any registry): the look of a balloon.
namespace DevComponents.DotNetBar
{
    public enum eBallonStyle
    {
        Balloon,
        Office2007Alert
    }
}

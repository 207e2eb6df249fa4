// Stand-in for DevComponents.DotNetBar.MarkupLinkClickEventHandler (DotNetBar, not served by any registry).
namespace DevComponents.DotNetBar
{
    public delegate void MarkupLinkClickEventHandler(object sender, MarkupLinkClickEventArgs e);
}

// Stand-in for Infragistics.Win.UIElementEventHandler (Infragistics NetAdvantage, not served by any registry).
namespace Infragistics.Win
{
    public delegate void UIElementEventHandler(object sender, UIElementEventArgs e);
}

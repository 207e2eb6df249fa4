// Stand-in for Infragistics.Win.IUIElementDrawFilter (Infragistics NetAdvantage, not served by any registry): a hook that takes over steps of a control's painting.
namespace Infragistics.Win
{
    public interface IUIElementDrawFilter
    {
        DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams);

        bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams);
    }
}

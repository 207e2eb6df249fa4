// Stand-in for Infragistics.Win.AppStyling.StyleSettings (Infragistics NetAdvantage, not served by any registry): a role's style, with an appearance per state.
namespace Infragistics.Win.AppStyling
{
    public class StyleSettings
    {
        public StateSettingsCollection States { get; } = new StateSettingsCollection();
    }
}

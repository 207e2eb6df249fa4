// Stand-in for Infragistics.Win.AppStyling.Runtime.StyleSettings (Infragistics NetAdvantage, not served by any registry): the style of a role, per state.
namespace Infragistics.Win.AppStyling.Runtime
{
    public class StyleSettings
    {
        private readonly StateSettingsCollection states = new StateSettingsCollection();

        public StateSettingsCollection States
        {
            get { return states; }
        }
    }
}

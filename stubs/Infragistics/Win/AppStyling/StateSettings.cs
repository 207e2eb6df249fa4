// Stand-in for Infragistics.Win.AppStyling.StateSettings (Infragistics NetAdvantage, not served by any registry): the appearance of a role in one state.
namespace Infragistics.Win.AppStyling
{
    public class StateSettings
    {
        public Appearance Appearance { get; } = new Appearance();
    }
}

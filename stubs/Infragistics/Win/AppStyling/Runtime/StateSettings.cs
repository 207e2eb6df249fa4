// Stand-in for Infragistics.Win.AppStyling.Runtime.StateSettings (Infragistics NetAdvantage, not served by any registry): the appearance of a role in one state.
namespace Infragistics.Win.AppStyling.Runtime
{
    public class StateSettings
    {
        private readonly Appearance appearance = new Appearance();

        public Appearance Appearance
        {
            get { return appearance; }
        }
    }
}

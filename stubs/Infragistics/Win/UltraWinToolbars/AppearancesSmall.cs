// Stand-in for Infragistics.Win.UltraWinToolbars.AppearancesSmall (Infragistics NetAdvantage, not served by any registry): the appearance of a tool with small images.
namespace Infragistics.Win.UltraWinToolbars
{
    public class AppearancesSmall
    {
        public Infragistics.Win.Appearance Appearance { get; set; } = new Infragistics.Win.Appearance();
    }
}

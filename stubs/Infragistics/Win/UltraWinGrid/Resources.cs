// Stand-in for Infragistics.Win.UltraWinGrid.Resources (Infragistics NetAdvantage, not served by any registry): the grid's replaceable texts.
namespace Infragistics.Win.UltraWinGrid
{
    using Infragistics.Shared;

    public static class Resources
    {
        public static ResourceCustomizer Customizer { get; } = new ResourceCustomizer();
    }
}

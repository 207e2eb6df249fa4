// Stand-in for Infragistics.Win.UltraWinGrid.PropertyCategories (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win.UltraWinGrid
{
    using System;

    [Flags]
    public enum PropertyCategories
    {
        ColScrollRegions = 1,
        RowScrollRegions = 2,
        All = -1
    }
}

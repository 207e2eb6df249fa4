// Stand-in for Infragistics.Win.UltraWinToolbars.RuntimeCustomizationOptions (Infragistics NetAdvantage, not served by any registry): what a user may change on the toolbars.
namespace Infragistics.Win.UltraWinToolbars
{
    using System;

    [Flags]
    public enum RuntimeCustomizationOptions
    {
        None = 0
    }
}

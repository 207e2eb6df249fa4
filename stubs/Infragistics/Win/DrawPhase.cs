// Stand-in for Infragistics.Win.DrawPhase (Infragistics NetAdvantage, not served by any registry): the painting steps a draw filter can take over.
namespace Infragistics.Win
{
    using System;

    [Flags]
    public enum DrawPhase
    {
        None = 0,
        BeforeDrawElement = 1,
        BeforeDrawChildElements = 2,
        BeforeDrawForeground = 4,
        BeforeDrawImage = 8,
        BeforeDrawFocus = 16,
        AfterDrawElement = 32
    }
}

// Stand-in for Infragistics.Win.UltraWinToolbars.ToolbarSettings (Infragistics NetAdvantage, not served by any registry): the look of a toolbar or of all toolbars of a manager.
namespace Infragistics.Win.UltraWinToolbars
{
    using Infragistics.Win;
    using Appearance = Infragistics.Win.Appearance;

    public class ToolbarSettings
    {
        public int ToolSpacing { get; set; }

        public ToolDisplayStyle ToolDisplayStyle { get; set; }

        public DefaultableBoolean UseLargeImages { get; set; }

        public UIElementBorderStyle BorderStyleDocked { get; set; }

        public Appearance Appearance { get; set; } = new Appearance();

        public Appearance DockedAppearance { get; set; } = new Appearance();

        public Appearance CaptionAppearance { get; set; } = new Appearance();
    }
}

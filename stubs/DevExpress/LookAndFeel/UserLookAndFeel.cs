// Stand-in for DevExpress.LookAndFeel.UserLookAndFeel (not served by any registry): the paint style and skin a control is drawn with; Default is the one of the whole program.
namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel
    {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();

        public bool UseDefaultLookAndFeel { get; set; } = true;

        public bool UseWindowsXPTheme { get; set; }

        public LookAndFeelStyle Style { get; set; } = LookAndFeelStyle.Flat;

        public string SkinName { get; set; } = "DevExpress Style";

        public void SetDefaultStyle()
        {
            this.UseDefaultLookAndFeel = true;
            this.Style = LookAndFeelStyle.Flat;
        }

        public void SetSkinStyle(string skinName)
        {
            this.UseDefaultLookAndFeel = false;
            this.Style = LookAndFeelStyle.Skin;
            this.SkinName = skinName;
        }
    }
}

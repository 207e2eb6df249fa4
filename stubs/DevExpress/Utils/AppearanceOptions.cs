// Stand-in for DevExpress.Utils.AppearanceOptions (not served by any registry): which colours of an appearance are used.
namespace DevExpress.Utils
{
    public class AppearanceOptions
    {
        public bool UseForeColor { get; set; }

        public bool UseBackColor { get; set; }
    }
}

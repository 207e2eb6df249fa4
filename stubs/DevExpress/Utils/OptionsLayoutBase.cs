// Stand-in for DevExpress.Utils.OptionsLayoutBase (not served by any registry): which parts of a layout are saved and restored; FullLayout: all of it.
namespace DevExpress.Utils
{
    public class OptionsLayoutBase
    {
        public static readonly OptionsLayoutBase FullLayout = new OptionsLayoutBase();
    }
}

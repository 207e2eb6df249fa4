// Stand-in for DevExpress.XtraPivotGrid.PivotGridFieldOptions (not served by any registry): what the user may do with a field.
namespace DevExpress.XtraPivotGrid
{
    using DevExpress.Utils;

    public class PivotGridFieldOptions
    {
        public DefaultBoolean AllowSort { get; set; } = DefaultBoolean.Default;
    }
}

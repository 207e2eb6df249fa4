// Stand-in for DevExpress.Utils.FormatInfo (not served by any registry): the format of a pivot field's cells.
namespace DevExpress.Utils
{
    public class FormatInfo
    {
        public FormatType FormatType { get; set; }

        public string FormatString { get; set; } = string.Empty;
    }
}

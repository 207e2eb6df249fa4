// Stand-in for DevComponents.DotNetBar.ElementStyle (DotNetBar, not served by any registry): the background style of a LabelX.
namespace DevComponents.DotNetBar
{
    public class ElementStyle
    {
        public string Class { get; set; }

        public bool WordWrap { get; set; }
    }
}

// Stand-in for the colour extensions of ActiproSoftware (a code editor library; not served on NuGet for net48 here): a colour as HTML text (#RRGGBBAA).
using System.Drawing;

namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting
{
    public static class ColorExtensions
    {
        public static string GetHtmlRgbaString(this Color color)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color.R, color.G, color.B, color.A);
        }
    }
}

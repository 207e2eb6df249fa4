// Stand-in for DevExpress.XtraEditors.Controls.ButtonPredefines (not served by any registry): the kinds of editor buttons.
namespace DevExpress.XtraEditors.Controls
{

    public enum ButtonPredefines
    {
        Combo,
        Ellipsis,
        Glyph
    }
}

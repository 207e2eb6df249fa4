// Stand-in for DevExpress.LookAndFeel.LookAndFeelStyle (not served by any registry): the paint styles of a control.
namespace DevExpress.LookAndFeel
{

    public enum LookAndFeelStyle
    {
        Flat,
        UltraFlat,
        Style3D,
        Office2003,
        Skin
    }
}

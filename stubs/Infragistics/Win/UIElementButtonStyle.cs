// Stand-in for Infragistics.Win.UIElementButtonStyle (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win
{
    public enum UIElementButtonStyle
    {
        Default,
        Button,
        Borderless,
        Flat,
        FlatBorderless,
        Office,
        PopupBorderless,
        WindowsVista,
        WindowsVistaButton,
        Button3D,
        Office2007RibbonButton
    }
}

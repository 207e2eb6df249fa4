// Stand-in for Infragistics.Win.Misc.UltraDropDownButton (Infragistics NetAdvantage, not served by any registry):
// a button that shows its PopupItem (an UltraPopupControlContainer) below itself when clicked.
namespace Infragistics.Win.Misc
{
    using System;

    public partial class UltraDropDownButton : UltraButton
    {
        public object PopupItem { get; set; }

        public string PopupItemKey { get; set; }

        public SplitButtonDisplayStyle Style { get; set; }

        public bool SupportThemes { get; set; } = true;

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            UltraPopupControlContainer popup = this.PopupItem as UltraPopupControlContainer;
            if (popup != null)
            {
                popup.Show(this);
            }
        }
    }
}

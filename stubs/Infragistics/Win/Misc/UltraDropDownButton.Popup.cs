// Stand-in for Infragistics.Win.Misc.UltraDropDownButton (Infragistics NetAdvantage, not served by any registry), the rest:
// the popup provider under its own name and dropping the popup down from code.
namespace Infragistics.Win.Misc
{
    public partial class UltraDropDownButton
    {
        /// <summary>The popup the button shows (the same as PopupItem).</summary>
        public object PopupItemProvider
        {
            get { return this.PopupItem; }
            set { this.PopupItem = value; }
        }

        /// <summary>Shows the popup below the button, as a click on its arrow does.</summary>
        public void DropDown()
        {
            UltraPopupControlContainer popup = this.PopupItem as UltraPopupControlContainer;
            if (popup != null)
            {
                popup.Show(this);
            }
        }
    }
}

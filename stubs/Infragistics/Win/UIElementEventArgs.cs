// Stand-in for Infragistics.Win.UIElementEventArgs (Infragistics NetAdvantage, not served by any registry): the element the mouse entered or left.
namespace Infragistics.Win
{
    using System;

    public class UIElementEventArgs : EventArgs
    {
        public UIElementEventArgs(UIElement element)
        {
            this.Element = element;
        }

        public UIElement Element { get; private set; }
    }
}

// Stand-in for DevComponents.DotNetBar.MarkupLinkClickEventArgs (DotNetBar, not served by any registry): the link of a LabelX's markup that was clicked.
namespace DevComponents.DotNetBar
{
    using System;

    public class MarkupLinkClickEventArgs : EventArgs
    {
        public MarkupLinkClickEventArgs(string name, string hRef)
        {
            this.Name = name;
            this.HRef = hRef;
        }

        public string Name { get; private set; }

        public string HRef { get; private set; }
    }
}

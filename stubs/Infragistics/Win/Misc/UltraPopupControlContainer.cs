// Stand-in for Infragistics.Win.Misc.UltraPopupControlContainer (Infragistics NetAdvantage, not served by any registry):
// shows its PopupControl in a drop-down, raising Opening (cancelable), Opened and Closed.
namespace Infragistics.Win.Misc
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class UltraPopupControlContainer : Component
    {
        private ToolStripDropDown dropDown;

        public event CancelEventHandler Opening;

        public event EventHandler Opened;

        public event EventHandler Closed;

        public Control PopupControl { get; set; }

        /// <summary>Shows the popup control below <paramref name="owner"/>, unless an Opening handler cancels.</summary>
        public void Show(Control owner)
        {
            CancelEventArgs args = new CancelEventArgs();
            if (this.Opening != null)
            {
                this.Opening(this, args);
            }

            if (args.Cancel || this.PopupControl == null)
            {
                return;
            }

            this.Close();
            this.dropDown = new ToolStripDropDown { Padding = Padding.Empty };
            this.dropDown.Items.Add(new ToolStripControlHost(this.PopupControl) { Padding = Padding.Empty, Margin = Padding.Empty, AutoSize = false, Size = this.PopupControl.Size });
            this.dropDown.Closed += (sender, e) => { if (this.Closed != null) { this.Closed(this, EventArgs.Empty); } };
            this.dropDown.Show(owner, new Point(0, owner.Height));
            if (this.Opened != null)
            {
                this.Opened(this, EventArgs.Empty);
            }
        }

        public void Close()
        {
            if (this.dropDown != null && this.dropDown.Visible)
            {
                this.dropDown.Close();
            }
        }
    }
}

using System.Windows.Forms;

namespace TalreLio.CodeItRight.Gui
{
	/// <summary>
	/// A borderless panel hosted in a FramedViewControl. Its background shows whether it is
	/// enabled.
	/// </summary>
	public sealed class FlatPanel : FramedViewControl
	{

        private Panel panel;

        public FlatPanel()
        {
            this.panel = new Panel();
            this.panel.BorderStyle = BorderStyle.None;
            Control = this.panel;
        }

        public Panel Panel
        {
            get
            {
                return this.panel;
            }

        }
        /// <summary>
        /// this is a override to the enabled property so that we can use the value to adjust the colours
        /// </summary>
        public new bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                base.Enabled = value;

                // keep these lines they adjust the color
                Panel panel = this.panel;
                FlatPanel flatPanel = this;
                // The Control colour is used when disabled and the Window colour when enabled, on
                // both the frame and the inner panel.
                System.Drawing.Color background = (!value) ? System.Drawing.SystemColors.Control : System.Drawing.SystemColors.Window;
                flatPanel.BackColor = background;
                panel.BackColor = background;
            }
        }
    }
}

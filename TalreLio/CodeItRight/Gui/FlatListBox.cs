/*
 * Frames a borderless ListBox and ties the background colour to the enabled state: Window when
 * enabled, Control when disabled. Both the Enabled setter and OnResize work out the colour and
 * apply it to this control and to the inner list box.
 */
using System;
using System.Windows.Forms;

namespace TalreLio.CodeItRight.Gui
{
	public sealed class FlatListBox : FramedViewControl
	{
        private ListBox listBox;

		public FlatListBox()
        {
            listBox = new ListBox ();
            listBox.BorderStyle = BorderStyle.None;
            Control = listBox;
        }

        public ListBox ListBox
        {
            get{return this.listBox;}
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
                // Because this property hides the base one with new, the colour change runs only
                // when it is set through a FlatListBox reference; setting it through a Control
                // reference skips the colour change.
                base.Enabled = value;

                // keep these lines they adjust the color
                ListBox listBox = this.ListBox;
                FlatListBox flatLIstBox = this;
                System.Drawing.Color background = (!value) ? System.Drawing.SystemColors.Control : System.Drawing.SystemColors.Window;
                flatLIstBox.BackColor = background;
                listBox.BackColor = background;
            }
	    }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ListBox lb = this.ListBox;
            FlatListBox flatLIstBox = this;
            // Resizing applies the colour again from the current state, so a disabled box stays
            // grey after a resize.
            System.Drawing.Color background = (Enabled) ? System.Drawing.SystemColors.Window : System.Drawing.SystemColors.Control;
            flatLIstBox.BackColor = background;
            lb.BackColor = background;
        }
    }
}

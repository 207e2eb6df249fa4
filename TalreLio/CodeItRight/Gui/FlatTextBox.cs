using System.Windows.Forms;

namespace TalreLio.CodeItRight.Gui
{
	/// <summary>
	/// A borderless text box hosted in a FramedViewControl. Its background shows whether it is
	/// enabled.
	/// </summary>
	public sealed class FlatTextBox : FramedViewControl
	{

        private TextBox textBox;

        public FlatTextBox()
        {
            this.textBox = new TextBox();
            this.textBox.BorderStyle = BorderStyle.None;
            Control = this.textBox;
        }

        public TextBox TextBox
        {
            get
            {
                return this.textBox;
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
                TextBox textBox = this.TextBox;
                // The frame and the text box share one colour, so the missing border leaves no
                // visible seam.
                System.Drawing.Color background = (!value) ? System.Drawing.SystemColors.Control : System.Drawing.SystemColors.Window;
                this.BackColor = background;
                textBox.BackColor = background;
            }
        }

        public void SelectText()
        {
            // Selects the whole text, from index 0 for its full length. Empty text gives an empty
            // selection.
            this.TextBox.Select(0, this.TextBox.Text.Length);
            bool tb = this.TextBox.Focused;
        }
    }
    

}

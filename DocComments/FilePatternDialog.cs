using System.Drawing;
using System.Windows.Forms;

namespace DocComments
{
    /// <summary>
    /// Asks for one file pattern of the solution's ignore list (SolutionIgnoreListPanel: add and
    /// edit), such as "*.Designer.cs".
    /// </summary>
    internal class FilePatternDialog : Form
    {
        private readonly TextBox patternTextBox = new TextBox();

        public FilePatternDialog()
        {
            Text = "File Pattern";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 72);
            patternTextBox.SetBounds(8, 8, 304, 20);
            Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(156, 40, 75, 23) };
            Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(237, 40, 75, 23) };
            Controls.AddRange(new Control[] { patternTextBox, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        public string IgnoreItem
        {
            get { return patternTextBox.Text.Trim(); }
            set { patternTextBox.Text = value; }
        }
    }
}

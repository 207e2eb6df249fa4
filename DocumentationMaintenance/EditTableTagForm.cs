using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Asks for the rows and columns of a table the comment editor inserts into the page.
    /// </summary>
    internal sealed class EditTableTagForm : Form
    {
        private readonly NumericUpDown rowsUpDown = new NumericUpDown();
        private readonly NumericUpDown columnsUpDown = new NumericUpDown();

        public EditTableTagForm()
        {
            Text = "Insert Table";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(220, 110);

            Label rowsLabel = new Label { Text = "Rows:", Location = new Point(12, 15), AutoSize = true };
            Label columnsLabel = new Label { Text = "Columns:", Location = new Point(12, 45), AutoSize = true };
            rowsUpDown.SetBounds(90, 12, 118, 20);
            rowsUpDown.Minimum = 1;
            rowsUpDown.Value = 2;
            columnsUpDown.SetBounds(90, 42, 118, 20);
            columnsUpDown.Minimum = 1;
            columnsUpDown.Value = 2;

            Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
            okButton.SetBounds(52, 76, 75, 23);
            Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            cancelButton.SetBounds(133, 76, 75, 23);
            AcceptButton = okButton;
            CancelButton = cancelButton;

            Controls.AddRange(new Control[] { rowsLabel, rowsUpDown, columnsLabel, columnsUpDown, okButton, cancelButton });
        }

        /// <summary>
        /// An HTML table of the chosen size with empty cells.
        /// </summary>
        public string GenerateTableHtml()
        {
            StringBuilder html = new StringBuilder("<table>");
            for (int row = 0; row < (int)rowsUpDown.Value; row++)
            {
                html.Append("<tr>");
                for (int column = 0; column < (int)columnsUpDown.Value; column++)
                {
                    html.Append("<td>&nbsp;</td>");
                }

                html.Append("</tr>");
            }

            return html.Append("</table>").ToString();
        }
    }
}

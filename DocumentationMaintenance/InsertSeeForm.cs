/*
 * Runs a small dialog that edits the target and display text of a documentation see link and turns
 * them into an HTML anchor. The constructor fills both boxes from a cref or an existing anchor,
 * and UpdateButtons keeps Insert enabled only while the target is non-blank. Insert fills a blank
 * title and closes with OK. BuildSeeTag then reads the two boxes directly.
 */
using System;

using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.Misc;

namespace DocumentationMaintenance
{
    internal sealed class InsertSeeForm : Form
    {
        private System.Windows.Forms.Label urlLabel;

        private TalreLio.CodeItRight.Gui.FlatTextBox urlTextBox;

        private System.Windows.Forms.Label textLabel;

        private TalreLio.CodeItRight.Gui.FlatTextBox titleTextBox;

        private UltraButton okButton;
        private UltraButton cancelButton;

        /// <summary>
        /// Read only in the constructor; later edits live in the text boxes.
        /// </summary>
        private string crefValue;

        /// <summary>
        /// An anchor, when given, overrides both fields filled from cref. A null cref leaves the
        /// title empty, while an empty cref gives the normalized empty text.
        /// </summary>
        public InsertSeeForm(mshtml.HTMLAnchorElementClass anchor, string cref)
        {
            this.crefValue = cref;

            InitializeComponent();

            if (string.IsNullOrEmpty(cref) == false)
            {
                urlTextBox.TextBox.Text = this.crefValue.Trim();
            }

            titleTextBox.TextBox.Text = ((this.crefValue != null) ? this.crefValue.Trim() : string.Empty);

            if (anchor != null)
            {
                // The href is trimmed but innerText is kept as is.
                urlTextBox.TextBox.Text = anchor.href.Trim();
                titleTextBox.TextBox.Text = anchor.innerText;
            }

            // Called here as well as on text changes, so Insert starts disabled when the target
            // box is blank.
            UpdateButtons();
        }

        /// <summary>
        /// Returns null when the normalized target is empty. The href is normalized, but the title
        /// is not; both are HTML-encoded.
        /// </summary>
        public string BuildSeeTag()
        {
            // A target of only spaces counts as empty here, as it does in UpdateButtons.
            if (string.IsNullOrEmpty(this.urlTextBox.TextBox.Text.Trim()))
            {
                return null;
            }

            System.Text.StringBuilder builder = new System.Text.StringBuilder();

            // originalTag marks this anchor as a see tag, and the onclick keeps the editor from
            // following the link.
            builder.AppendFormat("<a onclick=\"return false;\" href =\"{0}\" originalTag=\"see\">", System.Net.WebUtility.HtmlEncode(this.urlTextBox.TextBox.Text.Trim()));
            // The title keeps its spaces, so " Foo " displays with them.
            builder.AppendFormat("{0}</a>", System.Net.WebUtility.HtmlEncode(this.titleTextBox.TextBox.Text));

            return builder.ToString();
        }

        /// <summary>
        /// Insert starts disabled. Enter activates it only once it is enabled, and Escape maps to
        /// Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.okButton = new UltraButton();
            this.cancelButton = new UltraButton();
            this.titleTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
            this.urlLabel = new System.Windows.Forms.Label();
            this.urlTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
            this.textLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Enabled = false;
            this.okButton.Location = new System.Drawing.Point(178, 110);
            this.okButton.Name = "OKButton";
            this.okButton.Size = new System.Drawing.Size(74, 25);
            this.okButton.TabIndex = 7;
            this.okButton.Text = "Insert";
            this.okButton.Click += new System.EventHandler(OkButton_Click);
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(260, 110);
            this.cancelButton.Name = "CancelBtn";
            this.cancelButton.Size = new System.Drawing.Size(74, 25);
            this.cancelButton.TabIndex = 8;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(CancelButton_Click);
            this.titleTextBox.BackColor = SystemColors.Window;
            this.titleTextBox.Location = new System.Drawing.Point(8, 73);
            this.titleTextBox.Name = "TitleTextBox";
            this.titleTextBox.Size = new System.Drawing.Size(326, 22);
            this.titleTextBox.TabIndex = 6;
            this.urlLabel.AutoSize = true;
            this.urlLabel.Location = new System.Drawing.Point(8, 8);
            this.urlLabel.Name = "UrlLabel";
            this.urlLabel.Size = new System.Drawing.Size(76, 13);
            this.urlLabel.TabIndex = 1;
            this.urlLabel.Text = "&cref Attribute:";
            this.urlTextBox.BackColor = SystemColors.Window;
            this.urlTextBox.Location = new System.Drawing.Point(8, 26);
            this.urlTextBox.Name = "UrlTextBox";
            this.urlTextBox.Size = new System.Drawing.Size(326, 22);
            this.urlTextBox.TabIndex = 2;
            this.urlTextBox.TextBox.TextChanged += new System.EventHandler(UrlTextBox_TextChanged);
            this.textLabel.AutoSize = true;
            this.textLabel.Location = new System.Drawing.Point(8, 55);
            this.textLabel.Name = "TextLabel";
            this.textLabel.Size = new System.Drawing.Size(109, 13);
            this.textLabel.TabIndex = 5;
            this.textLabel.Text = "&Text to be displayed:";
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(344, 144);
            this.Controls.Add(this.urlTextBox);
            this.Controls.Add(this.urlLabel);
            this.Controls.Add(this.textLabel);
            this.Controls.Add(this.titleTextBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InsertSeeForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Insert See tag";
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ShowIcon = false;
            this.ResumeLayout();
        }

        private void OkButton_Click(System.Object sender, System.EventArgs e)
        {
            // Untrimmed, so a target of " T:Foo " yields the title " T:Foo " while the href
            // becomes "T:Foo".
            string url = this.urlTextBox.TextBox.Text;

            // A blank title falls back to the raw target text. This is set before Close, so
            // BuildSeeTag run afterwards still has a title.
            if (string.IsNullOrEmpty(this.titleTextBox.TextBox.Text.Trim()))
            {
                this.titleTextBox.TextBox.Text = url;
            }

            // Set before Close so the modal call reports OK.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void UrlTextBox_TextChanged(System.Object sender, System.EventArgs e)
        {
            UpdateButtons();
        }

        private void CancelButton_Click(System.Object sender, System.EventArgs e)
        {
            // Cancel result comes from the button's DialogResult, set in InitializeComponent.
            this.Close();
        }

        private void UpdateButtons()
        {
            this.okButton.Enabled = this.urlTextBox.TextBox.Text.Trim().Length > 0;
        }
    }
}

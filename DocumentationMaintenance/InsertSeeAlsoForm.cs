/*
 * Dialog that collects a link target and display text, keeps Insert enabled only while the target
 * has non-blank text, and renders the entry as an XML seealso element or an HTML anchor. The
 * constructor prefills both boxes and sets the button state, and each edit of the target box
 * repeats that check. On Insert, a blank display text is replaced with the raw target before the
 * dialog closes with OK. Callers read the properties after the dialog returns.
 */
using System;
using System.Drawing;
using System.Security;
using System.Text;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using TalreLio.GhostDoc.Gui;
using TalreLio.CodeItRight.Gui;

namespace DocumentationMaintenance
{
    internal sealed class InsertSeeAlsoForm : Form
    {
        #region Controls

        private UltraButton OKButton;
        private UltraButton CancelBtn;
        private FlatTextBox TitleTextBox;
        private Label UrlLabel;
        private FlatTextBox UrlTextBox;
        private Label TextLabel;

        #endregion

        #region Constructors

        public InsertSeeAlsoForm(string steUrl, string selectedText)
        {
            InitializeComponent();
            UrlTextBox.TextBox.Text = steUrl;
            TitleTextBox.TextBox.Text = selectedText;

            // Aligns Insert with the prefilled target, since the designer creates the button
            // disabled.
            UpdateOKButton();
        }
                #endregion Constructors

        #region Properties

        public string Url
        {
            get { return this.UrlTextBox.TextBox.Text.Trim(); }
        }

        /// <summary>
        /// Gives the trimmed display text, or empty when it is blank or matches Url ignoring case
        /// under the current culture, e.g. Url "a.htm" and text "A.HTM" give empty.
        /// </summary>
        public string Title
        {
            get
            {
                if (!String.IsNullOrEmpty(TitleTextBox.TextBox.Text.Trim()))
                    if (String.Compare(Url, TitleTextBox.TextBox.Text.Trim(), StringComparison.CurrentCultureIgnoreCase) != 0)
                        return TitleTextBox.TextBox.Text.Trim();

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the see also reference as an HTML link.
        /// </summary>
        public string LinkHtml
        {
            get
            {
                if (String.IsNullOrEmpty(this.UrlTextBox.TextBox.Text.Trim()))
                    return null;

                StringBuilder sbuilder = new StringBuilder();

                // Only the target is trimmed before HTML encoding. The display text is encoded as
                // typed, so a blank title yields an anchor with no visible text.
                sbuilder.AppendFormat("<a href=\"{0}\" originalTag=\"seealso\">", System.Net.WebUtility.HtmlEncode(this.UrlTextBox.TextBox.Text.Trim()));

                sbuilder.AppendFormat("{0}</a>", System.Net.WebUtility.HtmlEncode(this.TitleTextBox.TextBox.Text));

                return sbuilder.ToString();
            }
        }

        /// <summary>
        /// Gets the xml string to be inserted.
        /// </summary>
        public string SeeAlsoXml
        {
            get
            {
                if (String.IsNullOrEmpty(this.UrlTextBox.TextBox.Text.Trim()))
                    return null;

                StringBuilder sbuilder = new StringBuilder();

                // A title that is blank or equal to the target ignoring case collapses to the
                // self-closing form. For example, target "x" with title "X" gives <seealso
                // href="x" />. Both values are XML-escaped.
                if (this.TitleTextBox.TextBox.Text.Trim().Length > 0)
                {
                    if (String.Compare(this.UrlTextBox.TextBox.Text.Trim(), this.TitleTextBox.TextBox.Text.Trim(), StringComparison.CurrentCultureIgnoreCase) != 0)
                        sbuilder.AppendFormat("<seealso href=\"{0}\">{1}</seealso>", SecurityElement.Escape(this.UrlTextBox.TextBox.Text.Trim()),
                                              SecurityElement.Escape(this.TitleTextBox.TextBox.Text.Trim()));
                    else
                        sbuilder.AppendFormat("<seealso href=\"{0}\" />", SecurityElement.Escape(this.UrlTextBox.TextBox.Text.Trim()));
                }
                else
                    sbuilder.AppendFormat("<seealso href=\"{0}\" />", SecurityElement.Escape(this.UrlTextBox.TextBox.Text.Trim()));

                return sbuilder.ToString();
            }
        }

        
        #endregion

        #region Designer

        private void InitializeComponent()
        {
            this.OKButton = new UltraButton();
            this.CancelBtn = new UltraButton();
            this.TitleTextBox = new FlatTextBox();
            this.UrlLabel = new Label();
            this.UrlTextBox = new FlatTextBox();
            this.TextLabel = new Label();
            this.SuspendLayout();
            // 
            // OKButton
            // 
            this.OKButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.OKButton.Enabled = false;
            this.OKButton.Location = new Point(178, 110);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new Size(74, 25);
            this.OKButton.TabIndex = 7;
            this.OKButton.Text = "Insert";
            this.OKButton.Click += new EventHandler(this.OnOKButton_Click);
            // 
            // CancelBtn
            // 
            this.CancelBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.CancelBtn.DialogResult = DialogResult.Cancel;
            this.CancelBtn.Location = new Point(260, 110);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new Size(74, 25);
            this.CancelBtn.TabIndex = 8;
            this.CancelBtn.Text = "Cancel";
            this.CancelBtn.Click += new EventHandler(this.OnCancelBtn_Click);
            // 
            // TitleTextBox
            // 
            this.TitleTextBox.BackColor = SystemColors.Window;
            this.TitleTextBox.Location = new Point(8, 73);
            this.TitleTextBox.Name = "TitleTextBox";
            this.TitleTextBox.Size = new Size(326, 22);
            this.TitleTextBox.TabIndex = 6;
            // 
            // UrlLabel
            // 
            this.UrlLabel.AutoSize = true;
            this.UrlLabel.Location = new Point(8, 8);
            this.UrlLabel.Name = "UrlLabel";
            this.UrlLabel.Size = new Size(76, 13);
            this.UrlLabel.TabIndex = 1;
            this.UrlLabel.Text = "&cref Attribute:";
            // 
            // UrlTextBox
            // 
            this.UrlTextBox.BackColor = SystemColors.Window;
            this.UrlTextBox.Location = new Point(8, 26);
            this.UrlTextBox.Name = "UrlTextBox";
            this.UrlTextBox.Size = new Size(326, 22);
            this.UrlTextBox.TabIndex = 2;
            this.UrlTextBox.TextBox.TextChanged += new EventHandler(this.OnUrlTextBoxChanged);
            // 
            // TextLabel
            // 
            this.TextLabel.AutoSize = true;
            this.TextLabel.Location = new Point(8, 55);
            this.TextLabel.Name = "TextLabel";
            this.TextLabel.Size = new Size(109, 13);
            this.TextLabel.TabIndex = 5;
            this.TextLabel.Text = "&Text to be displayed:";
            // 
            // InsertSeeAlsoForm
            // 
            this.AcceptButton = this.OKButton;
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new Size(344, 144);
            this.Controls.Add(this.UrlTextBox);
            this.Controls.Add(this.UrlLabel);
            this.Controls.Add(this.TextLabel);
            this.Controls.Add(this.TitleTextBox);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.CancelBtn);
            this.Font = new Font("Tahoma", 8.25f);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InsertSeeAlsoForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Insert SeeAlso tag";
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScroll = false;
            this.ResumeLayout(false);
        }

        #endregion

        #region Event Handlers

        private void OnOKButton_Click(object sender, EventArgs eventArgs)
        {
            // Copying the untrimmed target into the title makes Title return empty and SeeAlsoXml
            // choose the self-closing form. LinkHtml then shows the target as its text.
            string s = UrlTextBox.TextBox.Text;
            if (String.IsNullOrEmpty(TitleTextBox.TextBox.Text.Trim()))
                TitleTextBox.TextBox.Text = s;

            
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void OnTextChanged(object sender, EventArgs eventArgs)
        {
            UpdateOKButton();
        }

        private void OnCancelBtn_Click(object sender, EventArgs eventArgs)
        {
            this.Close();
        }

        private void OnUrlTextBoxChanged(object sender, EventArgs eventArgs)
        {
            UpdateOKButton();
        }
        #endregion

        private void UpdateOKButton()
        {
            // Uses the same blank test that makes LinkHtml and SeeAlsoXml return null, so Insert
            // is off whenever they would yield nothing.
            OKButton.Enabled = (this.UrlTextBox.TextBox.Text.Trim().Length > 0);
        }
    }
}

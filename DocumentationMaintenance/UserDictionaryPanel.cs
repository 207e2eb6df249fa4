/*
 * Shows the spell checker's user dictionary as editable text, one entry per line, and writes edits
 * back. The constructor builds the controls, then ReadDictionary fills the text box from the
 * SpellCheckerService found through ServiceManager. Refresh goes the other way: it replaces the
 * kernel's UserDictionary with a new collection built from the text, or with null when the text is
 * blank. The Resize handler keeps the group box, text box and hint icon placed relative to the
 * panel's current size.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using TalreLio.Core.Services;
using TalreLio.GhostDoc.Gui;
using TalreLio.Spelling.State;

namespace DocumentationMaintenance
{
    /// <summary>
    /// User control that is used to edit the solution user dictionary.
    /// </summary>
    internal class UserDictionaryPanel : UserControl, IDescribable
    {
        /// <summary>
        /// The title of the dictionary.
        /// </summary>
        private const string title = "User Dictionary";

        /// <summary>
        /// Buffer for the dictionary text.
        /// </summary>
        private static readonly StringBuilder dictionaryBuffer = new StringBuilder(1024 * 1024);

        private System.Windows.Forms.GroupBox dictionaryGroupBox;
        private TalreLio.CodeItRight.Gui.FlatTextBox dictionaryTextBox;
        private System.Windows.Forms.PictureBox dictionaryHintPictureBox;
        private DevComponents.DotNetBar.SuperTooltip superTooltip;
        private System.ComponentModel.Container components;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserDictionaryPanel"/> class.
        /// </summary>
        public UserDictionaryPanel()
        {
            // The controls must exist before ReadDictionary writes into the text box.
            InitializeComponent();
            ReadDictionary();
        }

        /// <summary>
        /// See <see cref="IDescribable.Description2"/>.
        /// </summary>
        public string Description2()
        {
            return title;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>This method populates the components area with the required components.</summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.dictionaryGroupBox = new System.Windows.Forms.GroupBox();
            this.dictionaryTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
            this.dictionaryHintPictureBox = new System.Windows.Forms.PictureBox();
            this.superTooltip = new DevComponents.DotNetBar.SuperTooltip();
            this.SuspendLayout();

            Dock = DockStyle.Fill;
            Font = new System.Drawing.Font("Tahoma", 8.25F);
            Name = "SolutionDictionaryPanel";
            Size = new System.Drawing.Size(424, 280);
            Resize += new EventHandler(this.UserDictionaryPanel_Resize);

            dictionaryGroupBox.Location = new System.Drawing.Point(18, 12);
            dictionaryGroupBox.Name = "DictionaryGroupBox";
            dictionaryGroupBox.Size = new System.Drawing.Size(252, 270);
            dictionaryGroupBox.TabIndex = 1;
            dictionaryGroupBox.TabStop = false;
            dictionaryGroupBox.Text = "User Dictionary:";
            dictionaryGroupBox.Controls.Add(this.dictionaryTextBox);

            this.dictionaryTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dictionaryTextBox.Location = new System.Drawing.Point(8, 20);
            this.dictionaryTextBox.BackColor = SystemColors.Window;
            this.dictionaryTextBox.Name = "DictionaryTextBox";
            this.dictionaryTextBox.Size = new System.Drawing.Size(242, 239);
            this.dictionaryTextBox.TabIndex = 2;
            this.dictionaryTextBox.TextBox.Multiline = true;
            this.dictionaryTextBox.TextBox.AcceptsReturn = true;
            this.dictionaryTextBox.TextBox.Text = String.Empty;
            this.dictionaryTextBox.TextBox.WordWrap = false;
            this.dictionaryTextBox.BackColor = SystemColors.Window;
            this.dictionaryTextBox.TextBox.BackColor = SystemColors.Window;
            this.dictionaryTextBox.TextBox.ScrollBars = ScrollBars.Vertical;

            dictionaryHintPictureBox.Location = new Point(10, 12);
            dictionaryHintPictureBox.Name = "DictionaryHintPictureBox";
            dictionaryHintPictureBox.Size = new Size(16, 16);
            dictionaryHintPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            dictionaryHintPictureBox.Image = UiResources.Hint;
            DevComponents.DotNetBar.SuperTooltipInfo info = new DevComponents.DotNetBar.SuperTooltipInfo();
            info.FooterVisible = false;
            info.HeaderText = " ";
            info.HeaderVisible = true;
            info.BodyText = "<p>Add one dictionary entry per line.</p>";
            superTooltip.SetSuperTooltip(this.dictionaryHintPictureBox, info);

            superTooltip.PositionBelowControl = false;
            superTooltip.DefaultFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            superTooltip.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";

            this.Controls.Add(this.dictionaryGroupBox);
            this.Controls.Add(dictionaryHintPictureBox);

            this.dictionaryGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// See <see cref="IDescribable.Refresh"/>.
        /// </summary>
        public new void Refresh()
        {
            // The service is fetched on each call rather than cached, so the current kernel
            // receives the edited list.
            var data = (SpellCheckerService)ServiceManager.Services.GetService(typeof(SpellCheckerService));

            // Blank or whitespace-only text clears the dictionary by setting it to null instead of
            // assigning an empty collection.
            if (this.dictionaryTextBox.TextBox.Text.Trim().Length > 0)
            {
                // Only Environment.NewLine separates entries, and RemoveEmptyEntries drops
                // zero-length lines, so blank lines between words are skipped.
                string[] words = this.dictionaryTextBox.TextBox.Text.Split(
                    new[] { Environment.NewLine }, 
                    StringSplitOptions.RemoveEmptyEntries);

                if (words != null && words.Length > 0)
                {
                    Collection<IgnoreWord> userDict = new Collection<IgnoreWord>();

                    foreach (string w in words)
                        userDict.Add(new IgnoreWord(w.Trim()));

                    // The whole list is replaced, not merged, so words deleted from the text box
                    // leave the dictionary.
                    data.SpellKernel.UserDictionary = userDict;
                }
            }
            else
                data.SpellKernel.UserDictionary = null;
        }

        /// <summary>
        /// Reads the dictionary.
        /// </summary>
        private void ReadDictionary()
        {
            this.dictionaryTextBox.TextBox.Text = String.Empty;
            // The buffer is static and shared by every panel instance, so it is cleared before
            // each read.
            dictionaryBuffer.Length = 0;

            foreach (IgnoreWord w in ((SpellCheckerService)ServiceManager.Services
                .GetService(typeof(SpellCheckerService))).SpellKernel.UserDictionary)
            {
                // A separator goes before every word except the first; for example, entries "foo"
                // and "bar" give "foo", a newline, then "bar".
                if (dictionaryBuffer.Length > 0)
                    dictionaryBuffer.Append(Environment.NewLine);

                dictionaryBuffer.Append(w.Word);
            }

            this.dictionaryTextBox.TextBox.Text = dictionaryBuffer.ToString();
        }

        /// <summary>
        /// For a 424 by 280 panel with the group box at X 18, this gives a 388 by 230 group box, a
        /// 368 by 195 text box, and an icon at 408, 20.
        /// </summary>
        private void UserDictionaryPanel_Resize(object sender, EventArgs e)
        {
            this.dictionaryGroupBox.Size = new System.Drawing.Size(
                Width - this.dictionaryGroupBox.Location.X - 18, Height - 50);

            this.dictionaryTextBox.Size = new System.Drawing.Size(
                this.dictionaryGroupBox.Width - this.dictionaryTextBox.Location.X - 12, this.dictionaryGroupBox.Height - 35);

            // The hint icon sits 2 pixels to the right of the group box and 8 pixels below its
            // top.
            this.dictionaryHintPictureBox.Location = new Point(dictionaryGroupBox.Location.X + dictionaryGroupBox.Width + 2,
                dictionaryGroupBox.Location.Y + 8);
        }
    }
}

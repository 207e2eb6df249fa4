/*
 * Edits the open solution's spelling-ignore list as a multiline text box holding one entry per
 * line. The constructor builds the controls and then calls LoadOptions, which joins the spell
 * checker kernel's SolutionDictionary into the box with newlines. Refresh does the reverse: it
 * splits the box text into IgnoreWord objects and assigns them back to the kernel. Both methods
 * first ask the project service for the open solution and stop when there is none; in that case
 * loading also disables the text box. The resize handler keeps the group box, text box and hint
 * icon fitted to the panel.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;
    using DevComponents.DotNetBar;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;
    using TalreLio.Core.Utils;
    using TalreLio.GhostDoc.Gui;
    using TalreLio.Spelling.State;
    using TalreLio.CodeItRight.Gui;

    /// <summary>
    /// The class represents the options dictionary page.
    /// </summary>
    internal class SolutionDictionaryPanel : UserControl, IDescribable
    {
        private const string SolutionDictionaryHeader = "Solution Dictionary";
        private const string SolutionWord = "<empty>";
        private GroupBox solutionDictionaryGroupBox;
        private FlatTextBox solutionWordTextBox;
        private PictureBox pictureBox1;
        private SuperTooltip superTooltip1;
        private SuperTooltipInfo pictureBox1Tooltip;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="SolutionDictionaryPanel"/> class.
        /// </summary>
        public SolutionDictionaryPanel()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because it writes into solutionWordTextBox,
            // which exists only once the designer code has created it.
            LoadOptions();
        }

        #region IDescribable Members

        #region Properties

        /// <summary>
        /// Static, so every instance of the panel shares this one buffer; LoadOptions empties it
        /// before each use instead of allocating a new one.
        /// </summary>
        private static readonly StringBuilder wordCollection = new StringBuilder(1048576);

        public string Description2()
        {
            return SolutionDictionaryHeader;
        }

        #endregion Properties

        #endregion IDescribable Members

        #region Overridings

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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

        #endregion Overridings

        #region Methods

        #region Design

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.solutionDictionaryGroupBox = new System.Windows.Forms.GroupBox();
            this.solutionWordTextBox = new FlatTextBox();
            this.pictureBox1 = new PictureBox();
            this.superTooltip1 = new DevComponents.DotNetBar.SuperTooltip();

            this.SuspendLayout();
            // 
            // solutionDictionaryGroupBox
            // 
            this.solutionDictionaryGroupBox.Location = new System.Drawing.Point(18, 12);
            this.solutionDictionaryGroupBox.Name = "DictionaryGroupBox";
            this.solutionDictionaryGroupBox.Size = new System.Drawing.Size(252, 270);
            this.solutionDictionaryGroupBox.TabIndex = 1;
            this.solutionDictionaryGroupBox.TabStop = false;
            this.solutionDictionaryGroupBox.Text = "Solution Dictionary:";
            this.solutionDictionaryGroupBox.Controls.Add(this.solutionWordTextBox);
            // 
            // solutionWordTextBox
            // 
            this.solutionWordTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.solutionWordTextBox.Location = new System.Drawing.Point(8, 20);
            this.solutionWordTextBox.BackColor = System.Drawing.Color.WhiteSmoke;
            this.solutionWordTextBox.Name = "DictionaryTextBox";
            this.solutionWordTextBox.Size = new System.Drawing.Size(242, 239);
            this.solutionWordTextBox.TabIndex = 2;
            this.solutionWordTextBox.TextBox.Multiline = true;
            this.solutionWordTextBox.TextBox.AcceptsReturn = true;
            this.solutionWordTextBox.TextBox.Text = "";
            this.solutionWordTextBox.TextBox.HideSelection = false;
            this.solutionWordTextBox.BackColor = Color.WhiteSmoke;
            this.solutionWordTextBox.TextBox.BackColor = Color.WhiteSmoke;
            this.solutionWordTextBox.TextBox.ScrollBars = ScrollBars.Vertical;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(10, 12);
            this.pictureBox1.Name = "DictionaryHintPictureBox";
            this.pictureBox1.Size = new System.Drawing.Size(16, 16);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            this.pictureBox1.Image = UiResources.Hint;

            // pictureBox1Tooltip
            this.pictureBox1Tooltip = new SuperTooltipInfo();
            this.pictureBox1Tooltip.FooterVisible = false;
            this.pictureBox1Tooltip.HeaderText = " ";
            this.pictureBox1Tooltip.HeaderVisible = true;
            this.pictureBox1Tooltip.BodyText = "<p>Add one dictionary entry per line.</p>";

            // add superTooltip to pictureBox1
            this.superTooltip1.SetSuperTooltip(this.pictureBox1, this.pictureBox1Tooltip);

            // superTooltip1
            this.superTooltip1.Enabled = false;
            this.superTooltip1.DefaultFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            this.superTooltip1.LicenseKey = "F962CEC7-CD8F-4911-A9E9-CAB39962FC1F";

            // SolutionDictionaryPanel
            // 
            this.Controls.Add(this.solutionDictionaryGroupBox);
            this.Controls.Add(this.pictureBox1);
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.Name = "SolutionDictionaryPanel";
            this.Size = new System.Drawing.Size(424, 280);
            this.Resize += new System.EventHandler(this.SolutionDictionaryPanel_Resize);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);

            this.solutionDictionaryGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Handles proper resizes of the child controls.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void SolutionDictionaryPanel_Resize(object sender, EventArgs e)
        {
            // The group box fills the width left of the hint icon and the height minus a bottom
            // margin. With the 424x280 design size and DPI returning its argument, that gives a
            // width of 424-18-16-2=388 and a height of 280-50=230.
            this.solutionDictionaryGroupBox.Size = new Size(
                this.Width - this.solutionDictionaryGroupBox.Left - this.pictureBox1.Width - ControlScale.DPI(2),
                this.Height - ControlScale.DPI(50));

            // The text box is sized from the group box just computed, so this step has to follow
            // the group box step.
            this.solutionWordTextBox.Size = new Size(
                this.solutionDictionaryGroupBox.Width - this.solutionWordTextBox.Left - ControlScale.DPI(12),
                this.solutionDictionaryGroupBox.Height - ControlScale.DPI(35));

            // Places the hint icon just right of the group box, near its bottom edge.
            this.pictureBox1.Location = new Point(
                this.solutionDictionaryGroupBox.Left + this.solutionDictionaryGroupBox.Width + ControlScale.DPI(2),
                this.solutionDictionaryGroupBox.Height + ControlScale.DPI(8));

            this.pictureBox1Tooltip.CustomSize = new Size(ControlScale.DPI(100), ControlScale.DPI(70));
        }

        #endregion Design

        #region Persistance

        /// <summary>
        /// Saves the page options.
        /// </summary>
        public new void Refresh()
        {
            // Declared with new, so this hides Control.Refresh only for callers that hold a
            // SolutionDictionaryPanel reference; a call made through a Control reference runs the
            // base method instead.
            if (((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).CurrentOpenSolution == null)
            {
                return;
            }

            SpellCheckerService spellingService = (SpellCheckerService)ServiceManager.Services.GetService(typeof(SpellCheckerService));

            // Empty or whitespace-only text clears the dictionary by setting it to null. Otherwise
            // each line becomes one trimmed IgnoreWord, so "foo\r\n bar " gives the entries "foo"
            // and "bar". Empty lines are dropped by RemoveEmptyEntries.
            if (this.solutionWordTextBox.TextBox.Text.Trim().Length > 0)
            {
                string[] words = this.solutionWordTextBox.TextBox.Text.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                if (words != null && words.Length > 0)
                {
                    Collection<IgnoreWord> ignoreWords = new Collection<IgnoreWord>();
                    foreach (string word in words)
                    {
                        ignoreWords.Add(new IgnoreWord(word.Trim()));
                    }

                    // Replaces the whole collection rather than merging into it, so words deleted
                    // from the box are also gone from the dictionary.
                    spellingService.SpellKernel.SolutionDictionary = ignoreWords;
                    return;
                }
            }
            else
            {
                spellingService.SpellKernel.SolutionDictionary = null;
            }
        }

        /// <summary>
        /// Loads the page options.
        /// </summary>
        private void LoadOptions()
        {
            if (((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).CurrentOpenSolution == null)
            {
                this.solutionWordTextBox.Enabled = false;
                return;
            }

            this.solutionWordTextBox.TextBox.Text = string.Empty;

            // Resets the shared buffer so that text left over from an earlier load is not
            // repeated.
            wordCollection.Length = 0;

            foreach (IgnoreWord solutionWord in ((SpellCheckerService)ServiceManager.Services.GetService(typeof(SpellCheckerService))).SpellKernel.SolutionDictionary)
            {
                // A newline goes in only before the second and later entries, so the joined text
                // has no trailing line break.
                if (wordCollection.Length > 0)
                {
                    wordCollection.Append(Environment.NewLine);
                }

                wordCollection.Append(solutionWord.Word);
            }

            this.solutionWordTextBox.TextBox.Text = wordCollection.ToString();
        }

        #endregion Persistance

        #endregion Methods
    }
}

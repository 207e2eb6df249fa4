/*
 * Provides a WinForms options page for spelling settings: twelve check boxes and a numeric minimum
 * word length inside one group box. The constructor builds the controls, then SetValues reads each
 * setting from the IPropertyService found through ServiceManager and fills the controls. Refresh
 * goes the other way and writes each control's state back under the same thirteen keys. The two
 * methods share no state besides the controls, and each resolves the service on its own. A Resize
 * handler on the panel re-measures label text to place the controls in two columns, and Dispose
 * releases the component container.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Spelling options panel.
    /// </summary>
    internal class SpellingOptionsPanel : UserControl, IDescribable
    {
        #region constants

        /// <summary>
        /// Read only by Description2, which returns it as the page's display name.
        /// </summary>
        private const string PageName = "Spelling Options";

        #endregion

        #region private fields

        /// <summary>
        /// Hosts every check box, the label and the numeric box; the Resize handler widens it to
        /// the panel's right edge but leaves its height at 208.
        /// </summary>
        private GroupBox settignsGroupBox;
        /// <summary>
        /// Top of the left column; its Left of 9 is the base from which the Resize handler computes
        /// the column gap sep.
        /// </summary>
        private CheckBox spellAsYouTypeCheckBox;
        private CheckBox ignoreEmailsCheckBox;
        private CheckBox ignoreNonLetterWordsCheckBox;
        private CheckBox ignoreUrlsCheckBox;
        /// <summary>
        /// The measured text of this box sets hoffset, which is both the left column's width and
        /// the offset of the right column.
        /// </summary>
        private CheckBox ignoreWordWithNumbersCheckBox;
        private CheckBox treatCamelCaseAsSeparatorCheckBox;
        private CheckBox checkCommentsCheckBox;
        /// <summary>
        /// Holds the string-literal setting, which is read and written under the key
        /// CheckSourceStringLiterals.
        /// </summary>
        private CheckBox checkCommentsCheckBox2;
        /// <summary>
        /// The measured text of this box sets yoffset, the width given to all six right-column
        /// check boxes.
        /// </summary>
        private CheckBox checkSymbolNamesCheckBox;
        private CheckBox checkXmlCommentsCheckBox;
        private CheckBox checkXmlContentCheckBox;
        private CheckBox checkXmlTagsCheckBox;
        /// <summary>
        /// The Resize handler does not move this label, so it stays at (9, 21) while the numeric
        /// box beside it shifts with hoffset.
        /// </summary>
        private Label minWordLengthLabel;
        /// <summary>
        /// Its range of 0 to 100000 is set in InitializeComponent, and its Value is saved under
        /// MinimumWordLength.
        /// </summary>
        private NumericUpDown minWordLengthNumericUpDown;
        /// <summary>
        /// Carries help text for the symbol-name box and the three XML boxes.
        /// </summary>
        private ToolTip ttHelp;
        private IPropertyService propService;
        /// <summary>
        /// Created first in InitializeComponent so that the tooltip can be built with it as its
        /// owner.
        /// </summary>
        private IContainer components;

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the panel.
        /// </summary>
        public SpellingOptionsPanel()
        {
            propService = (IPropertyService)
                ServiceManager.Services.GetService(typeof(IPropertyService));

            // The controls are created in InitializeComponent, so it must run before SetValues
            // fills them. Swapping the two calls throws NullReferenceException.
            this.InitializeComponent();
            this.SetValues();
        }

        #endregion

        public string Description2() => PageName;

        /// <summary>
        /// components owns ttHelp, so disposing it also releases the tooltip.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // True when called through Dispose() rather than from a finalizer; only then may other
            // managed objects such as the container be touched.
            if (disposing)
            {
                // Guards against disposal before InitializeComponent has created the container.
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            // Runs for both values of disposing so the base control releases its handle and its
            // child controls.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays the controls out in two columns. The left column's width comes from the measured
        /// text of one left-hand label, and the right column starts after it. This handler is
        /// hooked to the panel's Resize, not the group box's.
        /// </summary>
        private void settignsGroupBox_Resize(object sender, EventArgs e)
        {
            // Stretches the group box to the panel's right edge, whatever its anchor.
            this.settignsGroupBox.Width =
                this.Width - settignsGroupBox.Left;

            // Both starting values are current widths; the using block replaces both with measured
            // values before either is read.
            var hoffset = ignoreNonLetterWordsCheckBox.Width;
            var yoffset = checkSymbolNamesCheckBox.Width;
            // Widths are measured with this.Font, so they follow the font set in
            // InitializeComponent. The Graphics object is disposed right after measuring.
            using (var g = this.CreateGraphics())
            {
                // Text width plus 20 DPI-scaled pixels. For example, text measuring 180 px at 100%
                // scaling gives an hoffset of 200.
                hoffset =
                    (int)g.MeasureString(
                        ignoreNonLetterWordsCheckBox.Text,
                        this.Font).Width +
                    ControlScale.DPI(20);
                // Right-column width is the text of checkSymbolNamesCheckBox plus 20 scaled
                // pixels, and every check box in that column gets it.
                yoffset =
                    (int)
                    g.MeasureString(checkSymbolNamesCheckBox.Text, this.Font).Width +
                    ControlScale.DPI(20);
            }

            // With spellAsYouTypeCheckBox.Left at 9 and 20 unscaled, sep is 29, so an hoffset of
            // 200 puts the right column at 229.
            var sep = spellAsYouTypeCheckBox.Left + ControlScale.DPI(20);
            // The left-column check boxes share hoffset as their width, so the column has one
            // edge.
            this.spellAsYouTypeCheckBox.Width = hoffset;

            this.ignoreEmailsCheckBox.Width = hoffset;
            this.ignoreUrlsCheckBox.Width = hoffset;
            this.ignoreNonLetterWordsCheckBox.Width = hoffset;
            this.ignoreWordWithNumbersCheckBox.Width = hoffset;
            this.treatCamelCaseAsSeparatorCheckBox.Width = hoffset;

            // The right column starts at hoffset + sep, 229 in the worked example, which replaces
            // the initial position of 220 for the numeric box and 250 for the check boxes.
            this.minWordLengthNumericUpDown.Left = hoffset + sep;
            // All six right-column check boxes get the same Left and the width yoffset, so they
            // line up under the numeric box.
            this.checkCommentsCheckBox.Left = hoffset + sep;
            this.checkCommentsCheckBox.Width = yoffset;
            this.checkCommentsCheckBox2.Left = hoffset + sep;
            this.checkCommentsCheckBox2.Width = yoffset;
            this.checkSymbolNamesCheckBox.Left = hoffset + sep;
            this.checkSymbolNamesCheckBox.Width = yoffset;

            this.checkXmlCommentsCheckBox.Left = hoffset + sep;
            this.checkXmlCommentsCheckBox.Width = yoffset;
            this.checkXmlContentCheckBox.Left = hoffset + sep;
            this.checkXmlContentCheckBox.Width = yoffset;
            this.checkXmlTagsCheckBox.Left = hoffset + sep;
            this.checkXmlTagsCheckBox.Width = yoffset;
        }

        /// <summary>
        /// Writes every control's state to the property service and does not repaint. It hides
        /// Control.Refresh rather than overriding it, so only calls made through this type reach
        /// it.
        /// </summary>
        public void Refresh()
        {
            // Resolved on every call rather than cached, and calling ToString on a bool writes
            // True or False.
            var propertyService = (IPropertyService)
                ServiceManager.Services.GetService(typeof(IPropertyService));

            // Each key must match the one read in SetValues. Otherwise the setting falls back to
            // its default the next time the page opens.
            propertyService.SetProperty(
                "SpellCheckAsYouType", this.spellAsYouTypeCheckBox.Checked.ToString());

            propertyService.SetProperty(
                "IgnoreEmailAddresses", this.ignoreEmailsCheckBox.Checked.ToString());

            propertyService.SetProperty(
                "IgnoreNonLetterWordBoundaries",
                this.ignoreNonLetterWordsCheckBox.Checked.ToString());

            propertyService.SetProperty(
                "IgnoreUrls", this.ignoreUrlsCheckBox.Checked.ToString());

            propertyService.SetProperty(
                "IgnoreWordsWithNumbers",
                this.ignoreWordWithNumbersCheckBox.Checked.ToString());

            propertyService.SetProperty(
                "CamelCaseAsSeparator",
                this.treatCamelCaseAsSeparatorCheckBox.Checked.ToString());

            propertyService.SetProperty(
                "CheckSourceComments",
                this.checkCommentsCheckBox.Checked.ToString());

            // The string-literal key is written from checkCommentsCheckBox2, which matches the
            // read in SetValues.
            propertyService.SetProperty(
                "CheckSourceStringLiterals",
                this.checkCommentsCheckBox2.Checked.ToString());

            propertyService.SetProperty(
                "CheckSourceSymbolNames",
                this.checkSymbolNamesCheckBox.Checked.ToString());

            propertyService.SetProperty(
                "CheckXmlComments", this.checkXmlCommentsCheckBox.Checked.ToString());

            propertyService.SetProperty(
                "CheckXmlContent", this.checkXmlContentCheckBox.Checked.ToString());

            propertyService.SetProperty(
                "CheckXmlTags", this.checkXmlTagsCheckBox.Checked.ToString());

            // NumericUpDown.Value is a decimal, so a decimal is stored here, not an int.
            propertyService.SetProperty(
                "MinimumWordLength",
                this.minWordLengthNumericUpDown.Value.ToString());
        }

        /// <summary>
        /// Loads the stored values into the controls.
        /// </summary>
        private void SetValues()
        {
            // Runs once from the constructor after InitializeComponent, and any later call would
            // overwrite unsaved edits with the stored values.
            var propertyService = (IPropertyService)
                ServiceManager.Services.GetService(typeof(IPropertyService));

            // Every flag defaults to true when nothing is stored. The cast throws
            // InvalidCastException if the stored value is not a bool.
            this.spellAsYouTypeCheckBox.Checked = 
                                                  propertyService.GetProperty(
                                                      "SpellCheckAsYouType",
                                                      true);

            this.ignoreEmailsCheckBox.Checked = 
                                                propertyService.GetProperty(
                                                    "IgnoreEmailAddresses",
                                                    true);

            this.ignoreNonLetterWordsCheckBox.Checked = 
                                                        propertyService.GetProperty(
                                                            "IgnoreNonLetterWordBoundaries",
                                                            true);

            this.ignoreUrlsCheckBox.Checked = 
                                              propertyService.GetProperty(
                                                  "IgnoreUrls", true);

            this.ignoreWordWithNumbersCheckBox.Checked = 
                                                         propertyService.GetProperty(
                                                             "IgnoreWordsWithNumbers",
                                                             true);

            this.treatCamelCaseAsSeparatorCheckBox.Checked = 
                                                             propertyService.GetProperty(
                                                                 "CamelCaseAsSeparator",
                                                                 true);

            this.checkCommentsCheckBox.Checked = 
                                                 propertyService.GetProperty(
                                                     "CheckSourceComments",
                                                     true);
            // Read into checkCommentsCheckBox2, the box labelled for string literals.
            this.checkCommentsCheckBox2.Checked = 
                                                  propertyService.GetProperty(
                                                      "CheckSourceStringLiterals",
                                                      true);

            this.checkSymbolNamesCheckBox.Checked = 
                                                    propertyService.GetProperty(
                                                        "CheckSourceSymbolNames",
                                                        true);

            this.checkXmlCommentsCheckBox.Checked = 
                                                    propertyService.GetProperty(
                                                        "CheckXmlComments", true);

            this.checkXmlContentCheckBox.Checked = 
                                                   propertyService.GetProperty(
                                                       "CheckXmlContent", true);

            // The last flag; the numeric value below is handled separately because it is not a
            // bool.
            this.checkXmlTagsCheckBox.Checked = 
                                                propertyService.GetProperty(
                                                    "CheckXmlTags", true);

            // Convert.ToDecimal accepts both the decimal that Refresh stores and the int default
            // 4. The control allows 0 to 100000, and setting NumericUpDown.Value to a stored value
            // outside that range throws ArgumentOutOfRangeException.
            this.minWordLengthNumericUpDown.Value = Convert.ToDecimal(
                propertyService.GetProperty("MinimumWordLength", 4));
        }

        /// <summary>
        /// Resize is hooked before Size is set, so assigning 424x280 raises it and the two-column
        /// layout runs during construction.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.settignsGroupBox = new GroupBox();
            this.spellAsYouTypeCheckBox = new CheckBox();
            this.ignoreEmailsCheckBox = new CheckBox();
            this.ignoreUrlsCheckBox = new CheckBox();
            this.ignoreNonLetterWordsCheckBox = new CheckBox();
            this.ignoreWordWithNumbersCheckBox = new CheckBox();
            this.treatCamelCaseAsSeparatorCheckBox = new CheckBox();
            this.checkCommentsCheckBox = new CheckBox();
            this.checkCommentsCheckBox2 = new CheckBox();
            this.checkSymbolNamesCheckBox = new CheckBox();
            this.checkXmlCommentsCheckBox = new CheckBox();
            this.checkXmlContentCheckBox = new CheckBox();
            this.checkXmlTagsCheckBox = new CheckBox();
            this.minWordLengthLabel = new Label();
            this.minWordLengthNumericUpDown = new NumericUpDown();
            this.ttHelp = new ToolTip(this.components);
            this.settignsGroupBox.SuspendLayout();
            this.SuspendLayout();
            //
            // settignsGroupBox
            //
            this.settignsGroupBox.Anchor = AnchorStyles.Right | AnchorStyles.Left | AnchorStyles.Top;
            this.settignsGroupBox.Controls.Add(this.spellAsYouTypeCheckBox);
            this.settignsGroupBox.Controls.Add(this.ignoreEmailsCheckBox);
            this.settignsGroupBox.Controls.Add(this.ignoreUrlsCheckBox);
            this.settignsGroupBox.Controls.Add(this.ignoreNonLetterWordsCheckBox);
            this.settignsGroupBox.Controls.Add(this.ignoreWordWithNumbersCheckBox);
            this.settignsGroupBox.Controls.Add(this.treatCamelCaseAsSeparatorCheckBox);
            this.settignsGroupBox.Controls.Add(this.checkCommentsCheckBox);
            this.settignsGroupBox.Controls.Add(this.checkCommentsCheckBox2);
            this.settignsGroupBox.Controls.Add(this.checkSymbolNamesCheckBox);
            this.settignsGroupBox.Controls.Add(this.checkXmlCommentsCheckBox);
            this.settignsGroupBox.Controls.Add(this.checkXmlContentCheckBox);
            this.settignsGroupBox.Controls.Add(this.checkXmlTagsCheckBox);
            this.settignsGroupBox.Controls.Add(this.minWordLengthLabel);
            this.settignsGroupBox.Controls.Add(this.minWordLengthNumericUpDown);
            this.settignsGroupBox.Location = new Point(18, 12);
            this.settignsGroupBox.Name = "SpellingSettingsGroupBox";
            this.settignsGroupBox.Size = new Size(286, 208);
            this.settignsGroupBox.TabIndex = 30;
            this.settignsGroupBox.TabStop = true;
            this.settignsGroupBox.Text = "Spelling settings";
            //
            // spellAsYouTypeCheckBox
            //
            this.spellAsYouTypeCheckBox.AutoSize = true;
            this.spellAsYouTypeCheckBox.Location = new Point(9, 46);
            this.spellAsYouTypeCheckBox.Name = "SpellAsYouTypeCheckBox";
            this.spellAsYouTypeCheckBox.Size = new Size(250, 22);
            this.spellAsYouTypeCheckBox.TabIndex = 33;
            this.spellAsYouTypeCheckBox.Text = "Check spelling as you type";
            //
            // ignoreEmailsCheckBox
            //
            this.ignoreEmailsCheckBox.AutoSize = true;
            this.ignoreEmailsCheckBox.Location = new Point(9, 72);
            this.ignoreEmailsCheckBox.Name = "IgnoreEmailsCheckBox";
            this.ignoreEmailsCheckBox.Size = new Size(250, 22);
            this.ignoreEmailsCheckBox.TabIndex = 34;
            this.ignoreEmailsCheckBox.Text = "Ignore Email addresses";
            //
            // ignoreUrlsCheckBox
            //
            this.ignoreUrlsCheckBox.AutoSize = true;
            this.ignoreUrlsCheckBox.Location = new Point(9, 98);
            this.ignoreUrlsCheckBox.Name = "IgnoreUrlsCheckBox";
            this.ignoreUrlsCheckBox.Size = new Size(250, 22);
            this.ignoreUrlsCheckBox.TabIndex = 35;
            this.ignoreUrlsCheckBox.Text = "Ignore Internet and file addresses";
            //
            // ignoreNonLetterWordsCheckBox
            //
            this.ignoreNonLetterWordsCheckBox.AutoSize = true;
            this.ignoreNonLetterWordsCheckBox.Location = new Point(9, 124);
            this.ignoreNonLetterWordsCheckBox.Name = "IgnoreNonLetterWordsCheckBox";
            this.ignoreNonLetterWordsCheckBox.Size = new Size(250, 22);
            this.ignoreNonLetterWordsCheckBox.TabIndex = 36;
            this.ignoreNonLetterWordsCheckBox.Text = "Ignore non-letter word boundaries";
            //
            // ignoreWordWithNumbersCheckBox
            //
            this.ignoreWordWithNumbersCheckBox.AutoSize = true;
            this.ignoreWordWithNumbersCheckBox.Location = new Point(9, 150);
            this.ignoreWordWithNumbersCheckBox.Name = "IgnoreWordWithNumbersCheckBox";
            this.ignoreWordWithNumbersCheckBox.Size = new Size(250, 22);
            this.ignoreWordWithNumbersCheckBox.TabIndex = 37;
            this.ignoreWordWithNumbersCheckBox.Text = "Ignore words with numbers";
            //
            // treatCamelCaseAsSeparatorCheckBox
            //
            this.treatCamelCaseAsSeparatorCheckBox.AutoSize = true;
            this.treatCamelCaseAsSeparatorCheckBox.Location = new Point(9, 176);
            this.treatCamelCaseAsSeparatorCheckBox.Name = "TreatCamelCaseAsSeparatorCheckBox";
            this.treatCamelCaseAsSeparatorCheckBox.Size = new Size(250, 22);
            this.treatCamelCaseAsSeparatorCheckBox.TabIndex = 38;
            this.treatCamelCaseAsSeparatorCheckBox.Text = "Treat camel case as a separator";
            //
            // checkCommentsCheckBox
            //
            this.checkCommentsCheckBox.AutoSize = true;
            this.checkCommentsCheckBox.Location = new Point(250, 46);
            this.checkCommentsCheckBox.Name = "CheckCommentsCheckBox";
            this.checkCommentsCheckBox.Size = new Size(250, 22);
            this.checkCommentsCheckBox.TabIndex = 39;
            this.checkCommentsCheckBox.Text = "Check comments";
            //
            // checkCommentsCheckBox2
            //
            this.checkCommentsCheckBox2.AutoSize = true;
            this.checkCommentsCheckBox2.Location = new Point(250, 72);
            this.checkCommentsCheckBox2.Name = "CheckCommentsCheckBox";
            this.checkCommentsCheckBox2.Size = new Size(250, 22);
            this.checkCommentsCheckBox2.TabIndex = 40;
            this.checkCommentsCheckBox2.Text = "Check String Literals";
            //
            // checkSymbolNamesCheckBox
            //
            this.checkSymbolNamesCheckBox.AutoSize = true;
            this.checkSymbolNamesCheckBox.Location = new Point(250, 98);
            this.checkSymbolNamesCheckBox.Name = "CheckSymbolNamesCheckBox";
            this.checkSymbolNamesCheckBox.Size = new Size(250, 22);
            this.checkSymbolNamesCheckBox.TabIndex = 41;
            this.checkSymbolNamesCheckBox.Text = "Check Symbol Names";
            this.ttHelp.SetToolTip(
                this.checkSymbolNamesCheckBox,
                "Code elements - variables, method/property/class names, etc");
            //
            // checkXmlCommentsCheckBox
            //
            this.checkXmlCommentsCheckBox.AutoSize = true;
            this.checkXmlCommentsCheckBox.Location = new Point(250, 124);
            this.checkXmlCommentsCheckBox.Name = "CheckXmlCommentsCheckBox";
            this.checkXmlCommentsCheckBox.Size = new Size(250, 22);
            this.checkXmlCommentsCheckBox.TabIndex = 42;
            this.checkXmlCommentsCheckBox.Text = "Check Xml comments";
            this.ttHelp.SetToolTip(
                this.checkXmlCommentsCheckBox, "Check XML Comments in C# and VB.NET files");
            //
            // checkXmlContentCheckBox
            //
            this.checkXmlContentCheckBox.AutoSize = true;
            this.checkXmlContentCheckBox.Location = new Point(250, 150);
            this.checkXmlContentCheckBox.Name = "CheckXmlContentCheckBox";
            this.checkXmlContentCheckBox.Size = new Size(250, 22);
            this.checkXmlContentCheckBox.TabIndex = 43;
            this.checkXmlContentCheckBox.Text = "Check Xml content";
            this.ttHelp.SetToolTip(
                this.checkXmlContentCheckBox, "Check text inside XML elements within XML files");
            //
            // checkXmlTagsCheckBox
            //
            this.checkXmlTagsCheckBox.AutoSize = true;
            this.checkXmlTagsCheckBox.Location = new Point(250, 176);
            this.checkXmlTagsCheckBox.Name = "CheckXmlTagsCheckBox";
            this.checkXmlTagsCheckBox.Size = new Size(250, 22);
            this.checkXmlTagsCheckBox.TabIndex = 44;
            this.checkXmlTagsCheckBox.Text = "Check Xml tags";
            this.ttHelp.SetToolTip(this.checkXmlTagsCheckBox, "Check XML tags within XML files");
            //
            // minWordLengthLabel
            //
            this.minWordLengthLabel.AutoSize = true;
            this.minWordLengthLabel.Location = new Point(9, 21);
            this.minWordLengthLabel.Name = "MinWordLengthLabel";
            this.minWordLengthLabel.Size = new Size(120, 22);
            this.minWordLengthLabel.TabIndex = 23;
            this.minWordLengthLabel.Text = "Minimum word length: ";
            //
            // minWordLengthNumericUpDown
            //
            this.minWordLengthNumericUpDown.Location = new Point(220, 18);
            this.minWordLengthNumericUpDown.Name = "MinWordLengthNumericUpDown";
            this.minWordLengthNumericUpDown.Size = new Size(65, 22);
            this.minWordLengthNumericUpDown.TabIndex = 24;
            this.minWordLengthNumericUpDown.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.minWordLengthNumericUpDown.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            //
            // SpellingOptionsPanel
            //
            this.Controls.Add(this.settignsGroupBox);
            this.Font = new Font("Tahoma", 8.25F);
            this.Name = "SpellingPanel";
            this.Resize += new EventHandler(this.settignsGroupBox_Resize);
            this.Size = new Size(424, 280);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.ResumeLayout(false);
        }
    }
}

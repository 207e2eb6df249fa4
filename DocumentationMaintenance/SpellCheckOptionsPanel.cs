/*
 * Builds and runs a spell-check options page whose controls sit in three docked group boxes inside
 * the inherited WorkspacePanel. When the page is activated, OnActivate reads each setting from the
 * property service, falling back to a default when none is stored, and fills the dictionary list
 * from the spell checker service. OnDeactivate writes every value back as a string. Change
 * handlers are attached only after loading, so a user edit, and not the initial fill, calls
 * OnContentChanged. Activation must therefore come before deactivation, because deactivation saves
 * whatever the controls currently hold.
 */
namespace DocumentationMaintenance {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;
    
    /// <summary>
    /// Options page for spell checking; the controls themselves are the only store of the edited
    /// values between activation and deactivation.
    /// </summary>
    internal class SpellCheckOptionsPanel : RtfHelpPage {
        
        private System.Windows.Forms.GroupBox spellingDictionaryGroupBox;
        
        private System.Windows.Forms.GroupBox spellingSettingsGroupBox;
        
        private System.Windows.Forms.CheckBox spellAsYouTypeCheckBox;
        
        private System.Windows.Forms.CheckBox ignoreEmailsCheckBox;
        
        private System.Windows.Forms.CheckBox ignoreNonLetterWordsCheckBox;
        
        private System.Windows.Forms.CheckBox ignoreUrlsCheckBox;
        
        private System.Windows.Forms.CheckBox ignoreWordWithNumbersCheckBox;
        
        private System.Windows.Forms.CheckBox treatCamelCaseAsSeparatorCheckBox;
        
        private System.Windows.Forms.CheckBox checkCommentsCheckBox;
        
        private System.Windows.Forms.CheckBox checkStringLiteralsCheckBox;
        
        private System.Windows.Forms.CheckBox checkSymbolNamesCheckBox;
        
        private System.Windows.Forms.CheckBox checkXmlCommentsCheckBox;
        
        private System.Windows.Forms.CheckBox checkXmlContentCheckBox;
        
        private System.Windows.Forms.CheckBox checkXmlTagsCheckBox;
        
        private System.Windows.Forms.Label maxErrorsPerDocumentLabel;
        
        /// <summary>
        /// Range is 0 to 100000 and the stored default is 1000; setting Value outside the range
        /// throws ArgumentOutOfRangeException when the page loads.
        /// </summary>
        private System.Windows.Forms.NumericUpDown maxErrorsPerDocumentNumericUpDown;
        
        private System.Windows.Forms.Label maxSuggestionNumberLabel;
        
        /// <summary>
        /// Range is 0 to 100 and the default is 10.
        /// </summary>
        private System.Windows.Forms.NumericUpDown maxSuggestionNumberNumericUpDown;
        
        private System.Windows.Forms.Label spellingErrorColorLabel;
        
        /// <summary>
        /// Its BackColor is the chosen spelling error color, so this field is both the preview and
        /// the value that OnDeactivate saves.
        /// </summary>
        private System.Windows.Forms.PictureBox spellingErrorColorPictureBox;
        
        private System.Windows.Forms.Button spellingErrorColorButton;
        
        private System.Windows.Forms.GroupBox spellingAppearanceGroupBox;
        
        private System.Windows.Forms.Label spellingDictionaryLabel;
        
        /// <summary>
        /// DropDownList style limits the choice to the listed dictionaries, and OnActivate refills
        /// the list each time the page is activated.
        /// </summary>
        private System.Windows.Forms.ComboBox spellingDictionaryComboBox;
        
        private System.Windows.Forms.Label minWordLengthLabel;
        
        /// <summary>
        /// Range is 0 to 100000 and the stored default is 4.
        /// </summary>
        private System.Windows.Forms.NumericUpDown minWordLengthNumericUpDown;
        
        private System.ComponentModel.IContainer components;
        
        public SpellCheckOptionsPanel() {
            // Only builds the controls; no settings are read until OnActivate runs.
            this.InitializeComponent();
        }
        
        /// <summary>
        /// Layout is suspended on the group boxes, the workspace panel and the page before children
        /// are added, and resumed at the end. With DockStyle.Top, the control added last is docked
        /// highest, so the dictionary box appears above appearance, and appearance above settings.
        /// Docking overrides the Location values given to the three group boxes.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.spellingDictionaryGroupBox = new System.Windows.Forms.GroupBox();
            this.spellingSettingsGroupBox = new System.Windows.Forms.GroupBox();
            this.spellingAppearanceGroupBox = new System.Windows.Forms.GroupBox();
            this.spellAsYouTypeCheckBox = new System.Windows.Forms.CheckBox();
            this.ignoreEmailsCheckBox = new System.Windows.Forms.CheckBox();
            this.ignoreUrlsCheckBox = new System.Windows.Forms.CheckBox();
            this.ignoreNonLetterWordsCheckBox = new System.Windows.Forms.CheckBox();
            this.ignoreWordWithNumbersCheckBox = new System.Windows.Forms.CheckBox();
            this.treatCamelCaseAsSeparatorCheckBox = new System.Windows.Forms.CheckBox();
            this.checkCommentsCheckBox = new System.Windows.Forms.CheckBox();
            this.checkStringLiteralsCheckBox = new System.Windows.Forms.CheckBox();
            this.checkSymbolNamesCheckBox = new System.Windows.Forms.CheckBox();
            this.checkXmlCommentsCheckBox = new System.Windows.Forms.CheckBox();
            this.checkXmlContentCheckBox = new System.Windows.Forms.CheckBox();
            this.checkXmlTagsCheckBox = new System.Windows.Forms.CheckBox();
            this.maxErrorsPerDocumentLabel = new System.Windows.Forms.Label();
            this.maxErrorsPerDocumentNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.maxSuggestionNumberLabel = new System.Windows.Forms.Label();
            this.maxSuggestionNumberNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.spellingErrorColorLabel = new System.Windows.Forms.Label();
            this.spellingErrorColorPictureBox = new System.Windows.Forms.PictureBox();
            this.spellingErrorColorButton = new System.Windows.Forms.Button();
            this.spellingDictionaryLabel = new System.Windows.Forms.Label();
            this.spellingDictionaryComboBox = new System.Windows.Forms.ComboBox();
            this.minWordLengthLabel = new System.Windows.Forms.Label();
            this.minWordLengthNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.spellingDictionaryGroupBox.SuspendLayout();
            this.spellingSettingsGroupBox.SuspendLayout();
            this.spellingAppearanceGroupBox.SuspendLayout();
            this.WorkspacePanel.SuspendLayout();
            this.SuspendLayout();
            this.WorkspacePanel.Controls.Add(this.spellingSettingsGroupBox);
            this.WorkspacePanel.Controls.Add(this.spellingAppearanceGroupBox);
            this.WorkspacePanel.Controls.Add(this.spellingDictionaryGroupBox);
            this.WorkspacePanel.Padding = new System.Windows.Forms.Padding(8, 2, 6, 0);
            this.WorkspacePanel.Size = new System.Drawing.Size(300, 383);
            this.spellingDictionaryGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.spellingDictionaryGroupBox.Controls.Add(this.spellingDictionaryLabel);
            this.spellingDictionaryGroupBox.Controls.Add(this.spellingDictionaryComboBox);
            this.spellingDictionaryGroupBox.Location = new System.Drawing.Point(8, 274);
            this.spellingDictionaryGroupBox.Name = "SpellingDictionaryGroupBox";
            this.spellingDictionaryGroupBox.Size = new System.Drawing.Size(286, 50);
            this.spellingDictionaryGroupBox.TabIndex = 19;
            this.spellingDictionaryGroupBox.TabStop = true;
            this.spellingDictionaryGroupBox.Text = "Spelling dictionary";
            this.spellingSettingsGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.spellingSettingsGroupBox.Controls.Add(this.spellAsYouTypeCheckBox);
            this.spellingSettingsGroupBox.Controls.Add(this.ignoreEmailsCheckBox);
            this.spellingSettingsGroupBox.Controls.Add(this.ignoreUrlsCheckBox);
            this.spellingSettingsGroupBox.Controls.Add(this.ignoreNonLetterWordsCheckBox);
            this.spellingSettingsGroupBox.Controls.Add(this.ignoreWordWithNumbersCheckBox);
            this.spellingSettingsGroupBox.Controls.Add(this.treatCamelCaseAsSeparatorCheckBox);
            this.spellingSettingsGroupBox.Controls.Add(this.checkCommentsCheckBox);
            this.spellingSettingsGroupBox.Controls.Add(this.checkStringLiteralsCheckBox);
            this.spellingSettingsGroupBox.Controls.Add(this.checkSymbolNamesCheckBox);
            this.spellingSettingsGroupBox.Controls.Add(this.checkXmlCommentsCheckBox);
            this.spellingSettingsGroupBox.Controls.Add(this.checkXmlContentCheckBox);
            this.spellingSettingsGroupBox.Controls.Add(this.checkXmlTagsCheckBox);
            this.spellingSettingsGroupBox.Controls.Add(this.minWordLengthLabel);
            this.spellingSettingsGroupBox.Controls.Add(this.minWordLengthNumericUpDown);
            this.spellingSettingsGroupBox.Location = new System.Drawing.Point(8, 274);
            this.spellingSettingsGroupBox.Name = "SpellingSettingsGroupBox";
            this.spellingSettingsGroupBox.Size = new System.Drawing.Size(286, 198);
            this.spellingSettingsGroupBox.TabIndex = 30;
            this.spellingSettingsGroupBox.TabStop = true;
            this.spellingSettingsGroupBox.Text = "Spelling settings";
            this.spellingAppearanceGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.spellingAppearanceGroupBox.Controls.Add(this.maxErrorsPerDocumentLabel);
            this.spellingAppearanceGroupBox.Controls.Add(this.maxErrorsPerDocumentNumericUpDown);
            this.spellingAppearanceGroupBox.Controls.Add(this.maxSuggestionNumberLabel);
            this.spellingAppearanceGroupBox.Controls.Add(this.maxSuggestionNumberNumericUpDown);
            this.spellingAppearanceGroupBox.Controls.Add(this.spellingErrorColorLabel);
            this.spellingAppearanceGroupBox.Controls.Add(this.spellingErrorColorPictureBox);
            this.spellingAppearanceGroupBox.Controls.Add(this.spellingErrorColorButton);
            this.spellingAppearanceGroupBox.Location = new System.Drawing.Point(8, 274);
            this.spellingAppearanceGroupBox.Name = "SpellingAppearanceGroupBox";
            this.spellingAppearanceGroupBox.Size = new System.Drawing.Size(286, 102);
            this.spellingAppearanceGroupBox.TabIndex = 22;
            this.spellingAppearanceGroupBox.TabStop = true;
            this.spellingAppearanceGroupBox.Text = "Spelling appearance";
            this.spellAsYouTypeCheckBox.Location = new System.Drawing.Point(9, 44);
            this.spellAsYouTypeCheckBox.Name = "SpellAsYouTypeCheckBox";
            this.spellAsYouTypeCheckBox.Size = new System.Drawing.Size(250, 22);
            this.spellAsYouTypeCheckBox.TabIndex = 33;
            this.spellAsYouTypeCheckBox.Text = "Check spelling as you type";
            this.ignoreEmailsCheckBox.Location = new System.Drawing.Point(9, 70);
            this.ignoreEmailsCheckBox.Name = "IgnoreEmailsCheckBox";
            this.ignoreEmailsCheckBox.Size = new System.Drawing.Size(250, 22);
            this.ignoreEmailsCheckBox.TabIndex = 34;
            this.ignoreEmailsCheckBox.Text = "Ignore Email addresses";
            this.ignoreUrlsCheckBox.Location = new System.Drawing.Point(9, 96);
            this.ignoreUrlsCheckBox.Name = "IgnoreUrlsCheckBox";
            this.ignoreUrlsCheckBox.Size = new System.Drawing.Size(250, 22);
            this.ignoreUrlsCheckBox.TabIndex = 35;
            this.ignoreUrlsCheckBox.Text = "Ignore Internet and file addresses";
            this.ignoreNonLetterWordsCheckBox.Location = new System.Drawing.Point(9, 122);
            this.ignoreNonLetterWordsCheckBox.Name = "IgnoreNonLetterWordsCheckBox";
            this.ignoreNonLetterWordsCheckBox.Size = new System.Drawing.Size(250, 22);
            this.ignoreNonLetterWordsCheckBox.TabIndex = 36;
            this.ignoreNonLetterWordsCheckBox.Text = "Ignore non-letter word boundaries";
            this.ignoreWordWithNumbersCheckBox.Location = new System.Drawing.Point(9, 148);
            this.ignoreWordWithNumbersCheckBox.Name = "IgnoreWordWithNumbersCheckBox";
            this.ignoreWordWithNumbersCheckBox.Size = new System.Drawing.Size(250, 22);
            this.ignoreWordWithNumbersCheckBox.TabIndex = 37;
            this.ignoreWordWithNumbersCheckBox.Text = "Ignore words with numbers";
            this.treatCamelCaseAsSeparatorCheckBox.Location = new System.Drawing.Point(9, 174);
            this.treatCamelCaseAsSeparatorCheckBox.Name = "TreatCamelCaseAsSeparatorCheckBox";
            this.treatCamelCaseAsSeparatorCheckBox.Size = new System.Drawing.Size(250, 22);
            this.treatCamelCaseAsSeparatorCheckBox.TabIndex = 38;
            this.treatCamelCaseAsSeparatorCheckBox.Text = "Treat camel case as a separator";
            this.checkCommentsCheckBox.Location = new System.Drawing.Point(260, 44);
            this.checkCommentsCheckBox.Name = "CheckCommentsCheckBox";
            this.checkCommentsCheckBox.Size = new System.Drawing.Size(250, 22);
            this.checkCommentsCheckBox.TabIndex = 39;
            this.checkCommentsCheckBox.Text = "Check comments";
            this.checkStringLiteralsCheckBox.Location = new System.Drawing.Point(260, 70);
            this.checkStringLiteralsCheckBox.Name = "CheckCommentsCheckBox";
            this.checkStringLiteralsCheckBox.Size = new System.Drawing.Size(250, 22);
            this.checkStringLiteralsCheckBox.TabIndex = 40;
            this.checkStringLiteralsCheckBox.Text = "Check String Literals";
            this.checkSymbolNamesCheckBox.Location = new System.Drawing.Point(260, 96);
            this.checkSymbolNamesCheckBox.Name = "CheckSymbolNamesCheckBox";
            this.checkSymbolNamesCheckBox.Size = new System.Drawing.Size(250, 22);
            this.checkSymbolNamesCheckBox.TabIndex = 41;
            this.checkSymbolNamesCheckBox.Text = "Check Symbol Names";
            this.checkXmlCommentsCheckBox.Location = new System.Drawing.Point(260, 122);
            this.checkXmlCommentsCheckBox.Name = "CheckXmlCommentsCheckBox";
            this.checkXmlCommentsCheckBox.Size = new System.Drawing.Size(250, 22);
            this.checkXmlCommentsCheckBox.TabIndex = 42;
            this.checkXmlCommentsCheckBox.Text = "Check Xml comments";
            this.checkXmlContentCheckBox.Location = new System.Drawing.Point(260, 148);
            this.checkXmlContentCheckBox.Name = "CheckXmlContentCheckBox";
            this.checkXmlContentCheckBox.Size = new System.Drawing.Size(250, 22);
            this.checkXmlContentCheckBox.TabIndex = 43;
            this.checkXmlContentCheckBox.Text = "Check Xml content";
            this.checkXmlTagsCheckBox.Location = new System.Drawing.Point(260, 174);
            this.checkXmlTagsCheckBox.Name = "CheckXmlTagsCheckBox";
            this.checkXmlTagsCheckBox.Size = new System.Drawing.Size(250, 22);
            this.checkXmlTagsCheckBox.TabIndex = 44;
            this.checkXmlTagsCheckBox.Text = "Check Xml tags";
            this.maxErrorsPerDocumentLabel.AutoSize = true;
            this.maxErrorsPerDocumentLabel.Location = new System.Drawing.Point(9, 21);
            this.maxErrorsPerDocumentLabel.Name = "MaxErrorsPerDocumentLabel";
            this.maxErrorsPerDocumentLabel.Size = new System.Drawing.Size(120, 22);
            this.maxErrorsPerDocumentLabel.TabIndex = 23;
            this.maxErrorsPerDocumentLabel.Text = "Maximum errors per document: ";
            this.maxErrorsPerDocumentNumericUpDown.Location = new System.Drawing.Point(220, 18);
            this.maxErrorsPerDocumentNumericUpDown.Name = "MaxErrorsPerDocumentNumericUpDown";
            this.maxErrorsPerDocumentNumericUpDown.Size = new System.Drawing.Size(65, 22);
            this.maxErrorsPerDocumentNumericUpDown.Minimum = decimal.Zero;
            this.maxErrorsPerDocumentNumericUpDown.Maximum = new decimal(100000);
            this.maxErrorsPerDocumentNumericUpDown.TabIndex = 24;
            this.maxSuggestionNumberLabel.AutoSize = true;
            this.maxSuggestionNumberLabel.Location = new System.Drawing.Point(9, 47);
            this.maxSuggestionNumberLabel.Name = "MaxSuggestionNumberLabel";
            this.maxSuggestionNumberLabel.Size = new System.Drawing.Size(120, 22);
            this.maxSuggestionNumberLabel.TabIndex = 25;
            this.maxSuggestionNumberLabel.Text = "Maximum number of suggestions: ";
            this.maxSuggestionNumberNumericUpDown.Location = new System.Drawing.Point(220, 44);
            this.maxSuggestionNumberNumericUpDown.Name = "MaxSuggestionNumberNumericUpDown";
            this.maxSuggestionNumberNumericUpDown.Size = new System.Drawing.Size(45, 22);
            this.maxSuggestionNumberNumericUpDown.Minimum = decimal.Zero;
            this.maxSuggestionNumberNumericUpDown.Maximum = new decimal(100);
            this.maxSuggestionNumberNumericUpDown.TabIndex = 26;
            this.spellingErrorColorLabel.AutoSize = true;
            this.spellingErrorColorLabel.Location = new System.Drawing.Point(9, 73);
            this.spellingErrorColorLabel.Name = "SpellingErrorColorLabel";
            this.spellingErrorColorLabel.Size = new System.Drawing.Size(120, 22);
            this.spellingErrorColorLabel.TabIndex = 27;
            this.spellingErrorColorLabel.Text = "Spelling error color: ";
            this.spellingErrorColorPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.spellingErrorColorPictureBox.Location = new System.Drawing.Point(220, 71);
            this.spellingErrorColorPictureBox.Name = "SpellingErrorColorPictureBox";
            this.spellingErrorColorPictureBox.Size = new System.Drawing.Size(122, 21);
            this.spellingErrorColorPictureBox.TabIndex = 28;
            this.spellingErrorColorButton.Location = new System.Drawing.Point(347, 71);
            this.spellingErrorColorButton.Name = "SpellingErrorColorButton";
            this.spellingErrorColorButton.Size = new System.Drawing.Size(80, 22);
            this.spellingErrorColorButton.Text = "Custom...";
            this.spellingErrorColorButton.TabIndex = 29;
            this.spellingDictionaryLabel.AutoSize = true;
            this.spellingDictionaryLabel.Location = new System.Drawing.Point(9, 21);
            this.spellingDictionaryLabel.Name = "SpellingDictionaryLabel";
            this.spellingDictionaryLabel.Size = new System.Drawing.Size(120, 22);
            this.spellingDictionaryLabel.TabIndex = 20;
            this.spellingDictionaryLabel.Text = "Dictionary: ";
            this.spellingDictionaryComboBox.Location = new System.Drawing.Point(220, 18);
            this.spellingDictionaryComboBox.Name = "SpellingDictionaryComboBox";
            this.spellingDictionaryComboBox.Size = new System.Drawing.Size(85, 21);
            this.spellingDictionaryComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.spellingDictionaryComboBox.TabIndex = 21;
            this.minWordLengthLabel.AutoSize = true;
            this.minWordLengthLabel.Location = new System.Drawing.Point(9, 21);
            this.minWordLengthLabel.Name = "MinWordLengthLabel";
            this.minWordLengthLabel.Size = new System.Drawing.Size(120, 22);
            this.minWordLengthLabel.TabIndex = 23;
            this.minWordLengthLabel.Text = "Minimum word length: ";
            this.minWordLengthNumericUpDown.Location = new System.Drawing.Point(220, 18);
            this.minWordLengthNumericUpDown.Name = "MinWordLengthNumericUpDown";
            this.minWordLengthNumericUpDown.Size = new System.Drawing.Size(65, 22);
            this.minWordLengthNumericUpDown.Minimum = decimal.Zero;
            this.minWordLengthNumericUpDown.Maximum = new decimal(100000);
            this.minWordLengthNumericUpDown.TabIndex = 24;
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "OptionsPage";
            this.Size = new System.Drawing.Size(550, 397);
            this.spellingDictionaryGroupBox.ResumeLayout(false);
            this.spellingSettingsGroupBox.ResumeLayout(false);
            this.spellingAppearanceGroupBox.ResumeLayout(false);
            this.WorkspacePanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // disposing is true only on an explicit Dispose call, the one case where the managed
            // component container should be released.
            if (disposing) {
                if ((this.components != null)) {
                    this.components.Dispose();
                }
            }
            // The base class always gets to release its own resources, whether or not disposing is
            // true.
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Reloads every control from the stored properties each time the page becomes active, so
        /// edits that were never saved are replaced by stored values.
        /// </summary>
        protected override void OnActivate() {
            base.OnActivate();
            // Handlers from an earlier activation are detached before the values are loaded again.
            this.spellAsYouTypeCheckBox.CheckedChanged -= new System.EventHandler(this.OnOptionChanged);
            this.ignoreEmailsCheckBox.CheckedChanged -= new System.EventHandler(this.OnOptionChanged);
            this.ignoreUrlsCheckBox.CheckedChanged -= new System.EventHandler(this.OnOptionChanged);
            this.ignoreNonLetterWordsCheckBox.CheckedChanged -= new System.EventHandler(this.OnOptionChanged);
            this.ignoreWordWithNumbersCheckBox.CheckedChanged -= new System.EventHandler(this.OnOptionChanged);
            this.treatCamelCaseAsSeparatorCheckBox.CheckedChanged -= new System.EventHandler(this.OnOptionChanged);
            this.checkCommentsCheckBox.CheckedChanged -= new System.EventHandler(this.OnOptionChanged);
            this.checkStringLiteralsCheckBox.CheckedChanged -= new System.EventHandler(this.OnOptionChanged);
            this.checkSymbolNamesCheckBox.CheckedChanged -= new System.EventHandler(this.OnOptionChanged);
            this.checkXmlCommentsCheckBox.CheckedChanged -= new System.EventHandler(this.OnOptionChanged);
            this.checkXmlContentCheckBox.CheckedChanged -= new System.EventHandler(this.OnOptionChanged);
            this.checkXmlTagsCheckBox.CheckedChanged -= new System.EventHandler(this.OnOptionChanged);
            this.maxErrorsPerDocumentNumericUpDown.ValueChanged -= new System.EventHandler(this.OnOptionChanged);
            this.maxSuggestionNumberNumericUpDown.ValueChanged -= new System.EventHandler(this.OnOptionChanged);
            this.spellingErrorColorPictureBox.Click -= new System.EventHandler(this.OnSpellingErrorColorClick);
            this.spellingErrorColorButton.Click -= new System.EventHandler(this.OnSpellingErrorColorClick);
            this.spellingDictionaryComboBox.SelectedIndexChanged -= new System.EventHandler(this.OnOptionChanged);
            this.minWordLengthNumericUpDown.ValueChanged -= new System.EventHandler(this.OnOptionChanged);
            // The property service is looked up again on each activation. Each read passes a
            // default of the control's type: true for the check boxes, and ints for the numbers
            // and the color.
            TalreLio.CodeObjectModel.Reflection.IPropertyService propertyService = ((TalreLio.CodeObjectModel.Reflection.IPropertyService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService))));
            this.spellAsYouTypeCheckBox.Checked = propertyService.GetProperty("SpellCheckAsYouType", true);
            this.ignoreEmailsCheckBox.Checked = propertyService.GetProperty("IgnoreEmailAddresses", true);
            this.ignoreNonLetterWordsCheckBox.Checked = propertyService.GetProperty("IgnoreNonLetterWordBoundaries", true);
            this.ignoreUrlsCheckBox.Checked = propertyService.GetProperty("IgnoreUrls", true);
            this.ignoreWordWithNumbersCheckBox.Checked = propertyService.GetProperty("IgnoreWordsWithNumbers", true);
            this.treatCamelCaseAsSeparatorCheckBox.Checked = propertyService.GetProperty("CamelCaseAsSeparator", true);
            this.checkCommentsCheckBox.Checked = propertyService.GetProperty("CheckSourceComments", true);
            this.checkStringLiteralsCheckBox.Checked = propertyService.GetProperty("CheckSourceStringLiterals", true);
            this.checkSymbolNamesCheckBox.Checked = propertyService.GetProperty("CheckSourceSymbolNames", true);
            this.checkXmlCommentsCheckBox.Checked = propertyService.GetProperty("CheckXmlComments", true);
            this.checkXmlContentCheckBox.Checked = propertyService.GetProperty("CheckXmlContent", true);
            this.checkXmlTagsCheckBox.Checked = propertyService.GetProperty("CheckXmlTags", true);
            // The stored int is widened to decimal for NumericUpDown.Value.
            this.maxErrorsPerDocumentNumericUpDown.Value = ((decimal)(propertyService.GetProperty("MaximumErrorsPerDocument", ((int)(1000)))));
            this.maxSuggestionNumberNumericUpDown.Value = ((decimal)(propertyService.GetProperty("MaximumNumberOfSuggestions", ((int)(10)))));
            // The color is kept as an ARGB int and rebuilt with Color.FromArgb; red is used when
            // nothing is stored.
            this.spellingErrorColorPictureBox.BackColor = System.Drawing.Color.FromArgb(propertyService.GetProperty("SpellingErrorColor", System.Drawing.Color.Red.ToArgb()));
            this.minWordLengthNumericUpDown.Value = ((decimal)(propertyService.GetProperty("MinimumWordLength", ((int)(4)))));
            string currentDictionary = propertyService.GetProperty("CurrentSpellDictionary", "en_US");
            // Clearing first keeps repeated activations from adding the same dictionaries twice.
            this.spellingDictionaryComboBox.Items.Clear();
            // If the service is absent or returns no list, the combo box stays empty and nothing
            // is selected.
            SpellCheckerService spellCheckerService = ((SpellCheckerService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(SpellCheckerService))));
            if ((spellCheckerService != null)) {
                string[] dictionaries = spellCheckerService.LoadDictionaryFiles();
                if ((dictionaries != null)) {
                    for (int index = 0; (index < dictionaries.Length); index = (index + 1)) {
                        string dictionary = dictionaries[index];
                        this.spellingDictionaryComboBox.Items.Add(dictionary);
                        // Ordinal, case-sensitive match. For example, with files {"de_DE",
                        // "en_US"} and a stored "en_US", SelectedIndex becomes 1. With no match,
                        // nothing is selected. Because the handler is detached at this point, the
                        // selection does not raise OnOptionChanged.
                        if ((currentDictionary == dictionary)) {
                            this.spellingDictionaryComboBox.SelectedIndex = index;
                        }
                    }
                }
            }
            // Handlers are attached only after all values are set, so loading does not report the
            // page as changed.
            this.spellAsYouTypeCheckBox.CheckedChanged += new System.EventHandler(this.OnOptionChanged);
            this.ignoreEmailsCheckBox.CheckedChanged += new System.EventHandler(this.OnOptionChanged);
            this.ignoreUrlsCheckBox.CheckedChanged += new System.EventHandler(this.OnOptionChanged);
            this.ignoreNonLetterWordsCheckBox.CheckedChanged += new System.EventHandler(this.OnOptionChanged);
            this.ignoreWordWithNumbersCheckBox.CheckedChanged += new System.EventHandler(this.OnOptionChanged);
            this.treatCamelCaseAsSeparatorCheckBox.CheckedChanged += new System.EventHandler(this.OnOptionChanged);
            this.checkCommentsCheckBox.CheckedChanged += new System.EventHandler(this.OnOptionChanged);
            this.checkStringLiteralsCheckBox.CheckedChanged += new System.EventHandler(this.OnOptionChanged);
            this.checkSymbolNamesCheckBox.CheckedChanged += new System.EventHandler(this.OnOptionChanged);
            this.checkXmlCommentsCheckBox.CheckedChanged += new System.EventHandler(this.OnOptionChanged);
            this.checkXmlContentCheckBox.CheckedChanged += new System.EventHandler(this.OnOptionChanged);
            this.checkXmlTagsCheckBox.CheckedChanged += new System.EventHandler(this.OnOptionChanged);
            this.maxErrorsPerDocumentNumericUpDown.ValueChanged += new System.EventHandler(this.OnOptionChanged);
            this.maxSuggestionNumberNumericUpDown.ValueChanged += new System.EventHandler(this.OnOptionChanged);
            this.spellingErrorColorPictureBox.Click += new System.EventHandler(this.OnSpellingErrorColorClick);
            this.spellingErrorColorButton.Click += new System.EventHandler(this.OnSpellingErrorColorClick);
            this.spellingDictionaryComboBox.SelectedIndexChanged += new System.EventHandler(this.OnOptionChanged);
            this.minWordLengthNumericUpDown.ValueChanged += new System.EventHandler(this.OnOptionChanged);
        }
        
        /// <summary>
        /// Saves every control value as a string through SetProperty; booleans are written as
        /// "True" or "False".
        /// </summary>
        protected override void OnDeactivate() {
            base.OnDeactivate();
            TalreLio.CodeObjectModel.Reflection.IPropertyService propertyService = ((TalreLio.CodeObjectModel.Reflection.IPropertyService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService))));
            propertyService.SetProperty("SpellCheckAsYouType", this.spellAsYouTypeCheckBox.Checked.ToString());
            propertyService.SetProperty("IgnoreEmailAddresses", this.ignoreEmailsCheckBox.Checked.ToString());
            propertyService.SetProperty("IgnoreNonLetterWordBoundaries", this.ignoreNonLetterWordsCheckBox.Checked.ToString());
            propertyService.SetProperty("IgnoreUrls", this.ignoreUrlsCheckBox.Checked.ToString());
            propertyService.SetProperty("IgnoreWordsWithNumbers", this.ignoreWordWithNumbersCheckBox.Checked.ToString());
            propertyService.SetProperty("CamelCaseAsSeparator", this.treatCamelCaseAsSeparatorCheckBox.Checked.ToString());
            propertyService.SetProperty("CheckSourceComments", this.checkCommentsCheckBox.Checked.ToString());
            propertyService.SetProperty("CheckSourceStringLiterals", this.checkStringLiteralsCheckBox.Checked.ToString());
            propertyService.SetProperty("CheckSourceSymbolNames", this.checkSymbolNamesCheckBox.Checked.ToString());
            propertyService.SetProperty("CheckXmlComments", this.checkXmlCommentsCheckBox.Checked.ToString());
            propertyService.SetProperty("CheckXmlContent", this.checkXmlContentCheckBox.Checked.ToString());
            propertyService.SetProperty("CheckXmlTags", this.checkXmlTagsCheckBox.Checked.ToString());
            // The decimal is cast to int; with the default zero decimal places the value is
            // already whole, for example 1000m becomes "1000".
            propertyService.SetProperty("MaximumErrorsPerDocument", ((int)(this.maxErrorsPerDocumentNumericUpDown.Value)).ToString());
            propertyService.SetProperty("MaximumNumberOfSuggestions", ((int)(this.maxSuggestionNumberNumericUpDown.Value)).ToString());
            // Saved as the ARGB int in text form, the same form OnActivate turns back into a
            // Color.
            propertyService.SetProperty("SpellingErrorColor", this.spellingErrorColorPictureBox.BackColor.ToArgb().ToString());
            // Convert.ToString turns a null SelectedItem into an empty string, which is what gets
            // stored when no dictionary is selected.
            propertyService.SetProperty("CurrentSpellDictionary", Convert.ToString(this.spellingDictionaryComboBox.SelectedItem));
            propertyService.SetProperty("MinimumWordLength", ((int)(this.minWordLengthNumericUpDown.Value)).ToString());
        }
        
        /// <summary>
        /// Shared by the picture box and the Custom button. The dialog opens on the current color,
        /// and only an OK result changes the preview and reports a change; cancelling leaves both
        /// untouched.
        /// </summary>
        private void OnSpellingErrorColorClick(object sender, System.EventArgs e) {
            System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
            colorDialog.Color = this.spellingErrorColorPictureBox.BackColor;
            if ((colorDialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)) {
                this.spellingErrorColorPictureBox.BackColor = colorDialog.Color;
                this.OnContentChanged(e);
            }
        }
        
        /// <summary>
        /// Always reports the page as valid; the numeric ranges are held by the NumericUpDown
        /// limits, and the dictionary choice is held by the list style.
        /// </summary>
        protected override ValidationResult OnValidate() {
            return ValidationResult.Valid;
        }
        
        /// <summary>
        /// One handler serves every check box, numeric box and the dictionary list, passing the
        /// original event args on to OnContentChanged.
        /// </summary>
        private void OnOptionChanged(object sender, System.EventArgs e) {
            this.OnContentChanged(e);
        }
    }
}

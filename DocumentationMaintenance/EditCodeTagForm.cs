/*
 * A dialog for editing one code example: its source text, a title and a language. The constructor
 * copies a NoteTagData into the controls, HTML-decoding the content into a syntax editor. The
 * caller reads the results back through GetEditorText, GetTitle and GetLanguageId, which encode
 * and map them again. Edits in the editor set isModified, which the Cancel and closing handlers
 * check before asking whether to save. The static helpers map between the three columns of
 * LanguageTable, and UpdateLanguage attaches a C# or Visual Basic parser when one of those is
 * selected.
 */
using ActiproSoftware.Text.Languages.CSharp.Implementation;
using ActiproSoftware.Text.Languages.DotNet;
using ActiproSoftware.Text.Languages.VB.Implementation;
namespace DocumentationMaintenance
{
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Languages.DotNet.Reflection;
    using ActiproSoftware.UI.WinForms.Controls.SyntaxEditor;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    internal class EditCodeTagForm : Form
    {
        
        /// <summary>
        /// Replaced by UpdateLanguage each time C# or Visual Basic is selected. Its references are
        /// then filled in on a background worker.
        /// </summary>
        private IProjectAssembly projectAssembly;
        
        /// <summary>
        /// Set by any editor text change after construction, and cleared by OK and Cancel so
        /// OnFormClosing does not ask a second time.
        /// </summary>
        private bool isModified;
        
        private IContainer components;
        
        private SyntaxEditor exampleSyntaxEditor;
        
        private NavigableSymbolSelector exampleSymbolSelector;
        
        private Label languageLabel;
        
        private ComboBox languageComboBox;
        
        private CheckBox exampleEscapedCheckBox;
        
        private Button cancelButton;
        
        private Button okButton;
        
        private Button unescapeButton;
        
        private Label titleLabel;
        
        private TextBox titleTextBox;
        
        /// <summary>
        /// Selecting a combo box index here fires SelectedIndexChanged, which InitializeComponent
        /// has already wired, so UpdateLanguage runs before the text is loaded.
        /// </summary>
        public EditCodeTagForm(NoteTagData a)
        {
            string d = a.Content;
            InitializeComponent();
            bool e = false;
            // The first pass matches the third table column and the second pass matches the first.
            // A row only counts when its display name is in the combo box, so the loop keeps going
            // after a miss. For example, "VisualBasic" selects "Visual Basic" in the first pass,
            // and "vbnet" selects it in the second.
            foreach (string[] n in LanguageTable)
            {
                if (string.Equals(a.Languagle, n[2]))
                {
                    int r = languageComboBox.FindStringExact(n[1]);
                    if (r >= 0)
                    {
                        languageComboBox.SelectedIndex = r;
                        e = true;
                        break;
                    }
                }
            }
            if (!e)
            {
                foreach (string[] s in LanguageTable)
                {
                    if (string.Equals(a.Languagle, s[0]))
                    {
                        int t = languageComboBox.FindStringExact(s[1]);
                        if (t >= 0)
                        {
                            languageComboBox.SelectedIndex = t;
                            e = true;
                            break;
                        }
                    }
                }
            }
            // Neither pass found a listed entry, for instance "py", whose display name "Python" is
            // not in the combo box, so C# at index 0 is used.
            if (!e)
            {
                languageComboBox.SelectedIndex = 0;
            }
            // The text is set before the TextChanged handler is attached, so loading the content
            // does not count as an edit.
            exampleSyntaxEditor.Text = System.Net.WebUtility.HtmlDecode(d);
            titleTextBox.Text = a.Title;
            exampleSyntaxEditor.TextChanged += new System.EventHandler<EditorSnapshotChangedEventArgs>(OnEditorDocumentTextChanged);
            isModified = false;
        }
        
        /// <summary>
        /// Each row holds the short id that GetLanguageId and ResolveLanguageId return, the display
        /// name compared with combo box items, and the name matched by IsSupportedLanguage,
        /// MatchesLanguage and ResolveLanguageId. Where several rows match, the first one wins.
        /// </summary>
        private static readonly string[][] LanguageTable = new string[][] {
                new string[] {
                        "cs",
                        "C#",
                        "CSharp"},
                new string[] {
                        "cpp",
                        "C++",
                        "ManagedCPlusPlus"},
                new string[] {
                        "c",
                        "C",
                        ""},
                new string[] {
                        "fs",
                        "F#",
                        "F#"},
                new string[] {
                        "js",
                        "JavaScript",
                        ""},
                new string[] {
                        "jscript",
                        "JScript.NET",
                        ""},
                new string[] {
                        "vbnet",
                        "Visual Basic",
                        "VisualBasic"},
                new string[] {
                        "vbs",
                        "VBScript",
                        ""},
                new string[] {
                        "htm",
                        "XML",
                        ""},
                new string[] {
                        "XAML",
                        "XAML",
                        ""},
                new string[] {
                        "jsharp",
                        "J#",
                        ""},
                new string[] {
                        "sql",
                        "SQL script",
                        ""},
                new string[] {
                        "py",
                        "Python",
                        ""},
                new string[] {
                        "pshell",
                        "PowerShell script",
                        ""},
                new string[] {
                        "bat",
                        "batch file script",
                        ""},
                new string[] {
                        "none",
                        "No highlighting",
                        ""}};
        
        /// <summary>
        /// Replaces tabs with four spaces and then HTML-encodes, undoing the decode done in the
        /// constructor.
        /// </summary>
        public string GetEditorText()
        {
            return System.Net.WebUtility.HtmlEncode(exampleSyntaxEditor.Text.Replace("\t", "    "));
        }
        
        /// <summary>
        /// Maps the selected display name back to its short id, so "Visual Basic" gives "vbnet". It
        /// returns an empty string if no row has that name.
        /// </summary>
        public string GetLanguageId()
        {
            foreach (string[] e in LanguageTable)
            {
                if (string.Equals(languageComboBox.SelectedItem.ToString(), e[1]))
                {
                    return e[0];
                }
            }
            return string.Empty;
        }
        
        public string GetTitle()
        {
            return System.Net.WebUtility.HtmlEncode(titleTextBox.Text);
        }
        
        /// <summary>
        /// True only when the argument equals some row's third column.
        /// </summary>
        internal static bool IsSupportedLanguage(string a)
        {
            foreach (string[] i in LanguageTable)
            {
                if (string.Equals(a, i[2]))
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Accepts any display name in the table, plus "VB.NET", which no row contains.
        /// </summary>
        internal static bool IsLanguageName(string a)
        {
            if (string.Equals(a, "VB.NET"))
            {
                return true;
            }
            foreach (string[] i in LanguageTable)
            {
                if (string.Equals(a, i[1]))
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// The first argument is a third-column name and the second is a display name, and both
        /// must come from the same row. For example, ("CSharp", "C#") is true. "VisualBasic" also
        /// matches "VB.NET".
        /// </summary>
        internal static bool MatchesLanguage(string a, string d)
        {
            if (string.Equals(a, "VisualBasic"))
            {
                if (string.Equals(d, "VB.NET"))
                {
                    return true;
                }
            }
            foreach (string[] m in LanguageTable)
            {
                if (string.Equals(a, m[2]))
                {
                    if (string.Equals(d, m[1]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// Returns the short id for a third-column name, so "CSharp" gives "cs". Any other input is
        /// returned unchanged, so "cs" stays "cs".
        /// </summary>
        internal static string ResolveLanguageId(string a)
        {
            foreach (string[] i in LanguageTable)
            {
                if (string.Equals(a, i[2]))
                {
                    return i[0];
                }
            }
            return a;
        }
        
        /// <summary>
        /// Decodes one layer of entities per click, so "&amp;amp;lt;" becomes "&amp;lt;" on the
        /// first click and "&lt;" on the second. The text change marks the form modified.
        /// </summary>
        private void OnUnescapeButtonClick(object a, System.EventArgs d)
        {
            exampleSyntaxEditor.Text = System.Net.WebUtility.HtmlDecode(exampleSyntaxEditor.Text);
        }
        
        private void OnLanguageComboBoxSelectedIndexChanged(object a, System.EventArgs d)
        {
            UpdateLanguage();
        }
        
        /// <summary>
        /// When checked, the current text is encoded, and when unchecked it is decoded.
        /// InitializeComponent sets Checked before attaching this handler, so it does not run at
        /// startup.
        /// </summary>
        private void OnExampleEscapedCheckBoxCheckedChanged(object a, System.EventArgs d)
        {
            SyntaxEditor e = exampleSyntaxEditor;
            string r;
            if (!exampleEscapedCheckBox.Checked)
            {
                r = System.Net.WebUtility.HtmlDecode(exampleSyntaxEditor.Text);
            }
            else
            {
                r = System.Net.WebUtility.HtmlEncode(exampleSyntaxEditor.Text);
            }
            e.Text = r;
        }
        
        private void OnEditorDocumentTextChanged(object a, EditorSnapshotChangedEventArgs d)
        {
            isModified = true;
        }
        
        /// <summary>
        /// isModified is cleared before Close so that OnFormClosing does not prompt again.
        /// </summary>
        private void OnOkButtonClick(object a, System.EventArgs d)
        {
            isModified = false;
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }
        
        /// <summary>
        /// A yes answer turns the result into OK, so the caller keeps the edits. With no message
        /// service registered, the result stays Cancel.
        /// </summary>
        private void OnCancelButtonClick(object a, System.EventArgs d)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            if (isModified)
            {
                TalreLio.CodeObjectModel.Reflection.IMessageService e = ((TalreLio.CodeObjectModel.Reflection.IMessageService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IMessageService))));
                if ((null != e))
                {
                    if (e.AskQuestion(this, "Do you want to save the changes?", TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName))
                    {
                        this.DialogResult = System.Windows.Forms.DialogResult.OK;
                    }
                }
            }
            // This prevents OnFormClosing from asking the same question again during the Close
            // call below.
            isModified = false;
            this.Close();
        }
        
        private void OnFormLoaded(object a, System.EventArgs d)
        {
            exampleSyntaxEditor.Focus();
        }
        
        /// <summary>
        /// Handles closing from the title bar. It can only change the result to OK and never stops
        /// the form from closing.
        /// </summary>
        private void OnFormClosing(object a, System.Windows.Forms.FormClosingEventArgs d)
        {
            if (isModified)
            {
                TalreLio.CodeObjectModel.Reflection.IMessageService e = ((TalreLio.CodeObjectModel.Reflection.IMessageService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IMessageService))));
                if ((null != e))
                {
                    if (e.AskQuestion(this, "Do you want to save the changes?", TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName))
                    {
                        this.DialogResult = System.Windows.Forms.DialogResult.OK;
                    }
                }
            }
        }
        
        /// <summary>
        /// Only index 0 (C#) and index 1 (Visual Basic) get a parser language. Any other index,
        /// such as C++, returns early and leaves the previous language on the document.
        /// </summary>
        private void UpdateLanguage()
        {
            ISyntaxLanguage a = null;
            switch (languageComboBox.SelectedIndex)
            {
                case 0:
                    a = new CSharpSyntaxLanguage();
                    projectAssembly = new CSharpProjectAssembly("SampleBrowser");
                    break;
                case 1:
                    a = new VBSyntaxLanguage();
                    projectAssembly = new VBProjectAssembly("SampleBrowser");
                    break;
                default:
                    return;
            }
            // The worker adds references while the language is being registered and attached. It
            // has no completion handler.
            System.ComponentModel.BackgroundWorker u = new BackgroundWorker();
            u.DoWork += new System.ComponentModel.DoWorkEventHandler(OnLoadReferences);
            u.RunWorkerAsync();
            a.RegisterProjectAssembly(projectAssembly);
            exampleSyntaxEditor.Document.Language = a;
            a.RegisterDisplayItemClassificationTypeProviders();
        }
        
        /// <summary>
        /// Runs on the worker thread and reads projectAssembly at the moment it runs, adding
        /// mscorlib and three framework assemblies.
        /// </summary>
        private void OnLoadReferences(object a, System.ComponentModel.DoWorkEventArgs d)
        {
            projectAssembly.AssemblyReferences.AddMsCorLib();
            projectAssembly.AssemblyReferences.Add("System");
            projectAssembly.AssemblyReferences.Add("System.Core");
            projectAssembly.AssemblyReferences.Add("System.Xml");
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if ((null != (components)))
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Wires the combo box, button and closing handlers that the constructor relies on. The
        /// symbol selector and the escape checkbox are created hidden, and the selector shares the
        /// editor's position.
        /// </summary>
        private void InitializeComponent()
        {
            languageLabel = new Label();
            languageComboBox = new ComboBox();
            exampleSyntaxEditor = new SyntaxEditor();
            exampleSymbolSelector = new NavigableSymbolSelector();
            exampleEscapedCheckBox = new CheckBox();
            cancelButton = new Button();
            okButton = new Button();
            unescapeButton = new Button();
            titleLabel = new Label();
            titleTextBox = new TextBox();
            this.SuspendLayout();
            languageLabel.AutoSize = true;
            languageLabel.Location = new System.Drawing.Point(12, 19);
            languageLabel.Name = "LanguageLabel";
            languageLabel.Size = new System.Drawing.Size(58, 13);
            languageLabel.TabIndex = 1;
            languageLabel.Text = "Language:";
            languageComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            languageComboBox.FormattingEnabled = true;
            languageComboBox.Items.AddRange(new object[] {
                        "C#",
                        "Visual Basic",
                        "C++"});
            languageComboBox.Location = new System.Drawing.Point(90, 16);
            languageComboBox.Name = "LanguageComboBox";
            languageComboBox.Size = new System.Drawing.Size(93, 21);
            languageComboBox.TabIndex = 2;
            languageComboBox.SelectedIndexChanged += new System.EventHandler(OnLanguageComboBoxSelectedIndexChanged);
            exampleSymbolSelector.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                            | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            exampleSymbolSelector.Location = new System.Drawing.Point(15, 43);
            exampleSymbolSelector.Name = "ExampleSymbolSelector";
            exampleSymbolSelector.Size = new System.Drawing.Size(534, 21);
            exampleSymbolSelector.SyntaxEditor = exampleSyntaxEditor;
            exampleSymbolSelector.TabIndex = 16;
            exampleSymbolSelector.Text = "ExampleSymbolSelector";
            exampleSymbolSelector.Visible = false;
            exampleSyntaxEditor.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                            | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            exampleSyntaxEditor.Location = new System.Drawing.Point(15, 43);
            exampleSyntaxEditor.Name = "ExampleSyntaxEditor";
            exampleSyntaxEditor.Size = new System.Drawing.Size(534, 403);
            exampleSyntaxEditor.IsCurrentLineHighlightingEnabled = true;
            exampleSyntaxEditor.IsDelimiterHighlightingEnabled = true;
            exampleSyntaxEditor.IsLineNumberMarginVisible = true;
            exampleSyntaxEditor.IsOutliningMarginVisible = true;
            exampleSyntaxEditor.IsSelectionMarginVisible = false;
            exampleSyntaxEditor.WordWrapMode = ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.WordWrapMode.Word;
            exampleSyntaxEditor.HorizontalScrollBarVisibility = ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.ScrollBarVisibility.Never;
            exampleSyntaxEditor.VerticalScrollBarVisibility = ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.ScrollBarVisibility.Never;
            exampleSyntaxEditor.TabIndex = 3;
            exampleEscapedCheckBox.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            exampleEscapedCheckBox.AutoSize = true;
            exampleEscapedCheckBox.Checked = true;
            exampleEscapedCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            exampleEscapedCheckBox.Location = new System.Drawing.Point(15, 452);
            exampleEscapedCheckBox.Name = "ExampleEscapedCheckBox";
            exampleEscapedCheckBox.Size = new System.Drawing.Size(245, 17);
            exampleEscapedCheckBox.TabIndex = 4;
            exampleEscapedCheckBox.Text = "Example is already escaped for XHTML output";
            exampleEscapedCheckBox.UseVisualStyleBackColor = true;
            exampleEscapedCheckBox.Visible = false;
            exampleEscapedCheckBox.CheckedChanged += new System.EventHandler(OnExampleEscapedCheckBoxCheckedChanged);
            cancelButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            cancelButton.Location = new System.Drawing.Point(474, 472);
            cancelButton.Name = "CancelBtn";
            cancelButton.Size = new System.Drawing.Size(75, 25);
            cancelButton.TabIndex = 6;
            cancelButton.Text = "Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += new System.EventHandler(OnCancelButtonClick);
            okButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            okButton.Location = new System.Drawing.Point(393, 472);
            okButton.Name = "OKButton";
            okButton.Size = new System.Drawing.Size(75, 25);
            okButton.TabIndex = 5;
            okButton.Text = "OK";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new System.EventHandler(OnOkButtonClick);
            unescapeButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            unescapeButton.Location = new System.Drawing.Point(15, 472);
            unescapeButton.Name = "UnescapeButton";
            unescapeButton.Size = new System.Drawing.Size(75, 25);
            unescapeButton.TabIndex = 4;
            unescapeButton.Text = "&Unescape";
            unescapeButton.UseVisualStyleBackColor = true;
            unescapeButton.Click += new System.EventHandler(OnUnescapeButtonClick);
            titleLabel.AutoSize = true;
            titleLabel.Location = new System.Drawing.Point(202, 19);
            titleLabel.Name = "TitleLabel";
            titleLabel.Size = new System.Drawing.Size(30, 13);
            titleLabel.TabIndex = 7;
            titleLabel.Text = "Title:";
            titleTextBox.Location = new System.Drawing.Point(238, 17);
            titleTextBox.Name = "TitleTextBox";
            titleTextBox.Size = new System.Drawing.Size(189, 20);
            titleTextBox.TabIndex = 8;
            this.AcceptButton = okButton;
            this.CancelButton = cancelButton;
            this.ClientSize = new System.Drawing.Size(561, 509);
            this.Controls.Add(titleTextBox);
            this.Controls.Add(titleLabel);
            this.Controls.Add(unescapeButton);
            this.Controls.Add(okButton);
            this.Controls.Add(cancelButton);
            this.Controls.Add(exampleEscapedCheckBox);
            this.Controls.Add(exampleSyntaxEditor);
            this.Controls.Add(exampleSymbolSelector);
            this.Controls.Add(languageComboBox);
            this.Controls.Add(languageLabel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditCodeTagForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Example";
            this.Load += new System.EventHandler(OnFormLoaded);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(OnFormClosing);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScroll = false;
            this.PerformLayout();
        }
    }
}

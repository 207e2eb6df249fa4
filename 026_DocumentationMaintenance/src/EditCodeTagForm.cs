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
        
        private IProjectAssembly projectAssembly;
        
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
        
        public EditCodeTagForm(NoteTagData a)
        {
            string d = a.Content;
            InitializeComponent();
            bool e = false;
            // The first pass matches the tag language by the third column and the second pass by
            // the id. For example, "CSharp" is found in the first pass and "vbnet" in the second.
            // A row whose display name is not in the combo box gets -1 from FindStringExact, so
            // the search goes on to the next row.
            foreach (string[] n in LanguageTable)
            {
                if (HarborPulley.Equals2(a.Languagle, n[2]))
                {
                    int r = InstanceHolder392.FindStringExact(languageComboBox, n[1]);
                    if (r >= 0)
                    {
                        InstanceHolder1364.SetSelectedIndex(languageComboBox, r);
                        e = true;
                        break;
                    }
                }
            }
            if (!e)
            {
                foreach (string[] s in LanguageTable)
                {
                    if (HarborPulley.Equals2(a.Languagle, s[0]))
                    {
                        int t = InstanceHolder392.FindStringExact(languageComboBox, s[1]);
                        if (t >= 0)
                        {
                            InstanceHolder1364.SetSelectedIndex(languageComboBox, t);
                            e = true;
                            break;
                        }
                    }
                }
            }
            if (!e)
            {
                // If neither pass finds a match, the dialog falls back to the first item, C#.
                InstanceHolder1364.SetSelectedIndex(languageComboBox, 0);
            }
            // The content is stored escaped, so it is unescaped for editing here and escaped again
            // in GetEditorText.
            SingletonHolder1453.SetText(exampleSyntaxEditor, Holder0882.Unescape(d));
            SingletonHolder1453.SetText(titleTextBox, a.Title);
            // The handler is attached only after the initial text is set, and the flag is reset
            // afterwards, so loading the example does not count as an edit.
            EditorTextChangedSubscriber.Add(exampleSyntaxEditor, new System.EventHandler<EditorSnapshotChangedEventArgs>(OnEditorDocumentTextChanged));
            isModified = false;
        }
        
        /// <summary>
        /// Each row holds three names: the language id returned by GetLanguageId, the display name
        /// matched against the combo box items, and the name matched against the tag's language.
        /// Only C#, Visual Basic and C++ appear in the combo box, so the other rows can never be
        /// selected in this dialog.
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
        
        public string GetEditorText()
        {
            // Tabs become four spaces before escaping, so a line starting with one tab is saved
            // with four leading spaces.
            return DefaultHolder18.Escape(StringReplacer.Replace(ReportHeaderWriter.GetText(exampleSyntaxEditor), "\t", "    "));
        }
        
        public string GetLanguageId()
        {
            foreach (string[] e in LanguageTable)
            {
                if (HarborPulley.Equals2(InstanceHolder0463.ToText(ComboBoxSelectedItemGetter.GetSelectedItem(languageComboBox)), e[1]))
                {
                    return e[0];
                }
            }
            // The result is empty when the selected item matches no display name.
            return string.Empty;
        }
        
        public string GetTitle()
        {
            return DefaultHolder18.Escape(ReportHeaderWriter.GetText(titleTextBox));
        }
        
        internal static bool IsSupportedLanguage(string a)
        {
            foreach (string[] i in LanguageTable)
            {
                if (HarborPulley.Equals2(a, i[2]))
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// "VB.NET" is accepted as an extra name for Visual Basic.
        /// </summary>
        internal static bool IsLanguageName(string a)
        {
            if (HarborPulley.Equals2(a, "VB.NET"))
            {
                return true;
            }
            foreach (string[] i in LanguageTable)
            {
                if (HarborPulley.Equals2(a, i[1]))
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// The first argument is a tag language name and the second is a display name.
        /// "VisualBasic" also matches "VB.NET".
        /// </summary>
        internal static bool MatchesLanguage(string a, string d)
        {
            if (HarborPulley.Equals2(a, "VisualBasic"))
            {
                if (HarborPulley.Equals2(d, "VB.NET"))
                {
                    return true;
                }
            }
            foreach (string[] m in LanguageTable)
            {
                if (HarborPulley.Equals2(a, m[2]))
                {
                    if (HarborPulley.Equals2(d, m[1]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        
        internal static string ResolveLanguageId(string a)
        {
            foreach (string[] i in LanguageTable)
            {
                if (HarborPulley.Equals2(a, i[2]))
                {
                    return i[0];
                }
            }
            // Unknown names come back unchanged, for example "CSharp" gives "cs" but "Foo" gives
            // "Foo".
            return a;
        }
        
        private void OnUnescapeButtonClick(object a, System.EventArgs d)
        {
            // This unescapes whatever the editor holds, whatever the checkbox state, and leaves
            // the checkbox unchanged.
            SingletonHolder1453.SetText(exampleSyntaxEditor, Holder0882.Unescape(ReportHeaderWriter.GetText(exampleSyntaxEditor)));
        }
        
        private void OnLanguageComboBoxSelectedIndexChanged(object a, System.EventArgs d)
        {
            UpdateLanguage();
        }
        
        /// <summary>
        /// Each toggle rewrites the whole editor text, which raises the text-changed event and
        /// marks the dialog modified.
        /// </summary>
        private void OnExampleEscapedCheckBoxCheckedChanged(object a, System.EventArgs d)
        {
            SyntaxEditor e = exampleSyntaxEditor;
            string r;
            if (!InstanceHolder119.GetChecked(exampleEscapedCheckBox))
            {
                r = Holder0882.Unescape(ReportHeaderWriter.GetText(exampleSyntaxEditor));
            }
            else
            {
                r = DefaultHolder18.Escape(ReportHeaderWriter.GetText(exampleSyntaxEditor));
            }
            SingletonHolder1453.SetText(e, r);
        }
        
        private void OnEditorDocumentTextChanged(object a, EditorSnapshotChangedEventArgs d)
        {
            isModified = true;
        }
        
        private void OnOkButtonClick(object a, System.EventArgs d)
        {
            // The flag is cleared before Close so that OnFormClosing does not ask about saving
            // after OK.
            isModified = false;
            FormCloser.SetDialogResult(this, System.Windows.Forms.DialogResult.OK);
            InstanceHolder1173.Close(this);
        }
        
        private void OnCancelButtonClick(object a, System.EventArgs d)
        {
            // The result starts as Cancel and becomes OK only if the user agrees to save. If no
            // message service is registered, no question is asked and the result stays Cancel.
            FormCloser.SetDialogResult(this, System.Windows.Forms.DialogResult.Cancel);
            if (isModified)
            {
                TalreLio.CodeObjectModel.Reflection.IMessageService e = ((TalreLio.CodeObjectModel.Reflection.IMessageService)(TalreLio.Core.Services.ServiceManager.Services.GetService(ArchiveStorageGateway.GetTypeFromHandle(typeof(TalreLio.CodeObjectModel.Reflection.IMessageService).TypeHandle))));
                if ((null != e))
                {
                    if (e.AskQuestion(this, "Do you want to save the changes?", TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName))
                    {
                        FormCloser.SetDialogResult(this, System.Windows.Forms.DialogResult.OK);
                    }
                }
            }
            // The flag is cleared so that OnFormClosing does not ask the same question a second
            // time.
            isModified = false;
            InstanceHolder1173.Close(this);
        }
        
        private void OnFormLoaded(object a, System.EventArgs d)
        {
            BackupSnapshotWriter.Focus(exampleSyntaxEditor);
        }
        
        /// <summary>
        /// This never cancels the close. A yes answer only turns the result into OK so that the
        /// caller keeps the edits.
        /// </summary>
        private void OnFormClosing(object a, System.Windows.Forms.FormClosingEventArgs d)
        {
            if (isModified)
            {
                TalreLio.CodeObjectModel.Reflection.IMessageService e = ((TalreLio.CodeObjectModel.Reflection.IMessageService)(TalreLio.Core.Services.ServiceManager.Services.GetService(ArchiveStorageGateway.GetTypeFromHandle(typeof(TalreLio.CodeObjectModel.Reflection.IMessageService).TypeHandle))));
                if ((null != e))
                {
                    if (e.AskQuestion(this, "Do you want to save the changes?", TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName))
                    {
                        FormCloser.SetDialogResult(this, System.Windows.Forms.DialogResult.OK);
                    }
                }
            }
        }
        
        private void UpdateLanguage()
        {
            ISyntaxLanguage a = null;
            // The case numbers follow the combo box item order set in InitializeComponent: 0 is
            // C#, 1 is Visual Basic. Reordering those items breaks this mapping. C++ (index 2)
            // returns early, so the document keeps the language it already had.
            switch (StaticHolder19.GetSelectedIndex(languageComboBox))
            {
                case 0:
                    a = Holder017.Create();
                    projectAssembly = JuniperMarker.Create("SampleBrowser");
                    break;
                case 1:
                    a = Singleton128.Create();
                    projectAssembly = DefaultHolder03.Create("SampleBrowser");
                    break;
                default:
                    return;
            }
            System.ComponentModel.BackgroundWorker u = InstanceHolder0603.Create();
            InstanceHolder192.AddDoWork(u, new System.ComponentModel.DoWorkEventHandler(OnLoadReferences));
            FormFieldValidator.Start(u);
            SelfHolder051.Register(a, projectAssembly);
            DocumentLanguageSetter.Set(InstanceHolder1282.GetDocument(exampleSyntaxEditor), a);
            StaticHolder112.Apply(a);
        }
        
        /// <summary>
        /// This runs on a worker thread and reads the projectAssembly field when it executes, not
        /// when UpdateLanguage started it.
        /// </summary>
        private void OnLoadReferences(object a, System.ComponentModel.DoWorkEventArgs d)
        {
            InstanceHolder47.AddDefault(Marker141.GetAssemblyReferences(projectAssembly));
            SystemReferenceFactory.Add(Marker141.GetAssemblyReferences(projectAssembly), "System");
            SystemReferenceFactory.Add(Marker141.GetAssemblyReferences(projectAssembly), "System.Core");
            SystemReferenceFactory.Add(Marker141.GetAssemblyReferences(projectAssembly), "System.Xml");
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if ((null != (components)))
                {
                    ObjectDisposer.Dispose(components);
                }
            }
            base.Dispose(disposing);
        }
        
        private void InitializeComponent()
        {
            languageLabel = ValueHolder09.Create();
            languageComboBox = SingletonHolder072.Create();
            exampleSyntaxEditor = InstanceHolder0592.Create();
            exampleSymbolSelector = Singleton125.Create();
            exampleEscapedCheckBox = DeltaPulley.Create();
            cancelButton = Marker076.Create();
            okButton = Marker076.Create();
            unescapeButton = Marker076.Create();
            titleLabel = ValueHolder09.Create();
            titleTextBox = InstanceHolder0884.Create();
            SingletonHolder1145.Suspend(this);
            InstanceHolder22.SetAutoSize(languageLabel, true);
            Marker010.SetLocation(languageLabel, new System.Drawing.Point(12, 19));
            NameSetter.SetName(languageLabel, "LanguageLabel");
            SingletonHolder048.SetSize(languageLabel, new System.Drawing.Size(58, 13));
            GlyphMarker85.SetTabIndex(languageLabel, 1);
            SingletonHolder1453.SetText(languageLabel, "Language:");
            Singleton137.SetDropDownStyle(languageComboBox, System.Windows.Forms.ComboBoxStyle.DropDownList);
            InstanceHolder63.Apply(languageComboBox, true);
            SingletonHolder0913.AddRange(ComboBoxItemsAccessor.GetItems(languageComboBox), new object[] {
                        "C#",
                        "Visual Basic",
                        "C++"});
            Marker010.SetLocation(languageComboBox, new System.Drawing.Point(90, 16));
            NameSetter.SetName(languageComboBox, "LanguageComboBox");
            SingletonHolder048.SetSize(languageComboBox, new System.Drawing.Size(93, 21));
            GlyphMarker85.SetTabIndex(languageComboBox, 2);
            Holder0652.AddHandler(languageComboBox, new System.EventHandler(OnLanguageComboBoxSelectedIndexChanged));
            SchemaIndex.SetAnchor(exampleSymbolSelector, ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                            | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            Marker010.SetLocation(exampleSymbolSelector, new System.Drawing.Point(15, 43));
            NameSetter.SetName(exampleSymbolSelector, "ExampleSymbolSelector");
            SingletonHolder048.SetSize(exampleSymbolSelector, new System.Drawing.Size(534, 21));
            StaticHolder82.SetSyntaxEditor(exampleSymbolSelector, exampleSyntaxEditor);
            GlyphMarker85.SetTabIndex(exampleSymbolSelector, 16);
            SingletonHolder1453.SetText(exampleSymbolSelector, "ExampleSymbolSelector");
            SelfHolder001.Apply(exampleSymbolSelector, false);
            SchemaIndex.SetAnchor(exampleSyntaxEditor, ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                            | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            Marker010.SetLocation(exampleSyntaxEditor, new System.Drawing.Point(15, 43));
            NameSetter.SetName(exampleSyntaxEditor, "ExampleSyntaxEditor");
            SingletonHolder048.SetSize(exampleSyntaxEditor, new System.Drawing.Size(534, 403));
            SelfInstanceHolder075.Apply(exampleSyntaxEditor, true);
            Marker123.Apply(exampleSyntaxEditor, true);
            SingletonHolder95.Apply(exampleSyntaxEditor, true);
            InstanceHolder83.Apply(exampleSyntaxEditor, true);
            EditorFlagSetter.Apply(exampleSyntaxEditor, false);
            WordWrapModeSetter.Apply(exampleSyntaxEditor, ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.WordWrapMode.Word);
            ScrollBarVisibilitySetter.Apply(exampleSyntaxEditor, ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.ScrollBarVisibility.Never);
            InstanceHolder0754.Apply(exampleSyntaxEditor, ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.ScrollBarVisibility.Never);
            GlyphMarker85.SetTabIndex(exampleSyntaxEditor, 3);
            SchemaIndex.SetAnchor(exampleEscapedCheckBox, (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
            InstanceHolder22.SetAutoSize(exampleEscapedCheckBox, true);
            Holder037.Apply(exampleEscapedCheckBox, true);
            CheckStateSetter.Apply(exampleEscapedCheckBox, System.Windows.Forms.CheckState.Checked);
            Marker010.SetLocation(exampleEscapedCheckBox, new System.Drawing.Point(15, 452));
            NameSetter.SetName(exampleEscapedCheckBox, "ExampleEscapedCheckBox");
            SingletonHolder048.SetSize(exampleEscapedCheckBox, new System.Drawing.Size(245, 17));
            GlyphMarker85.SetTabIndex(exampleEscapedCheckBox, 4);
            SingletonHolder1453.SetText(exampleEscapedCheckBox, "Example is already escaped for XHTML output");
            SingletonHolder095.Apply(exampleEscapedCheckBox, true);
            SelfHolder001.Apply(exampleEscapedCheckBox, false);
            SingletonHolder85.AddHandler(exampleEscapedCheckBox, new System.EventHandler(OnExampleEscapedCheckBoxCheckedChanged));
            SchemaIndex.SetAnchor(cancelButton, (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            Marker010.SetLocation(cancelButton, new System.Drawing.Point(474, 472));
            NameSetter.SetName(cancelButton, "CancelBtn");
            SingletonHolder048.SetSize(cancelButton, new System.Drawing.Size(75, 25));
            GlyphMarker85.SetTabIndex(cancelButton, 6);
            SingletonHolder1453.SetText(cancelButton, "Cancel");
            SingletonHolder095.Apply(cancelButton, true);
            InstanceHolder0643.AddHandler(cancelButton, new System.EventHandler(OnCancelButtonClick));
            SchemaIndex.SetAnchor(okButton, (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            Marker010.SetLocation(okButton, new System.Drawing.Point(393, 472));
            NameSetter.SetName(okButton, "OKButton");
            SingletonHolder048.SetSize(okButton, new System.Drawing.Size(75, 25));
            GlyphMarker85.SetTabIndex(okButton, 5);
            SingletonHolder1453.SetText(okButton, "OK");
            SingletonHolder095.Apply(okButton, true);
            InstanceHolder0643.AddHandler(okButton, new System.EventHandler(OnOkButtonClick));
            SchemaIndex.SetAnchor(unescapeButton, (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
            Marker010.SetLocation(unescapeButton, new System.Drawing.Point(15, 472));
            NameSetter.SetName(unescapeButton, "UnescapeButton");
            SingletonHolder048.SetSize(unescapeButton, new System.Drawing.Size(75, 25));
            GlyphMarker85.SetTabIndex(unescapeButton, 4);
            SingletonHolder1453.SetText(unescapeButton, "&Unescape");
            SingletonHolder095.Apply(unescapeButton, true);
            InstanceHolder0643.AddHandler(unescapeButton, new System.EventHandler(OnUnescapeButtonClick));
            InstanceHolder22.SetAutoSize(titleLabel, true);
            Marker010.SetLocation(titleLabel, new System.Drawing.Point(202, 19));
            NameSetter.SetName(titleLabel, "TitleLabel");
            SingletonHolder048.SetSize(titleLabel, new System.Drawing.Size(30, 13));
            GlyphMarker85.SetTabIndex(titleLabel, 7);
            SingletonHolder1453.SetText(titleLabel, "Title:");
            Marker010.SetLocation(titleTextBox, new System.Drawing.Point(238, 17));
            NameSetter.SetName(titleTextBox, "TitleTextBox");
            SingletonHolder048.SetSize(titleTextBox, new System.Drawing.Size(189, 20));
            GlyphMarker85.SetTabIndex(titleTextBox, 8);
            SingletonHolder033.Apply(this, okButton);
            DefaultButtonSetter.Apply(this, cancelButton);
            SingletonHolder0553.SetClientSize(this, new System.Drawing.Size(561, 509));
            InstanceHolder96.Add(SelfHolder016.GetControls(this), titleTextBox);
            InstanceHolder96.Add(SelfHolder016.GetControls(this), titleLabel);
            InstanceHolder96.Add(SelfHolder016.GetControls(this), unescapeButton);
            InstanceHolder96.Add(SelfHolder016.GetControls(this), okButton);
            InstanceHolder96.Add(SelfHolder016.GetControls(this), cancelButton);
            InstanceHolder96.Add(SelfHolder016.GetControls(this), exampleEscapedCheckBox);
            InstanceHolder96.Add(SelfHolder016.GetControls(this), exampleSyntaxEditor);
            InstanceHolder96.Add(SelfHolder016.GetControls(this), exampleSymbolSelector);
            InstanceHolder96.Add(SelfHolder016.GetControls(this), languageComboBox);
            InstanceHolder96.Add(SelfHolder016.GetControls(this), languageLabel);
            CedarPulley.Apply(this, false);
            StaticHolder111.Apply(this, false);
            NameSetter.SetFormName(this, "EditCodeTagForm");
            SelfHolder115.Apply(this, false);
            HarborFerry.Apply(this, false);
            SingletonHolder0704.SetStartPosition(this, FormStartPosition.CenterParent);
            SingletonHolder1453.SetText(this, "Example");
            InstanceHolder0453.AddHandler(this, new System.EventHandler(OnFormLoaded));
            DocumentRevisionStore.AddHandler(this, new System.Windows.Forms.FormClosingEventHandler(OnFormClosing));
            InstanceHolder0564.SetAutoScaleMode(this, System.Windows.Forms.AutoScaleMode.Font);
            OptionGroup29.SetAutoScaleDimensions(this, new System.Drawing.SizeF(6F, 13F));
            AutoScrollSetter.Apply(this, false);
            ActionStack.Apply(this);
        }
    }
}

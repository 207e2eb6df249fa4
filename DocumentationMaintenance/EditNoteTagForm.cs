/*
 * Shows a modal dialog for editing a note: the user picks a note type from a fixed drop-down list
 * and edits the note body in a syntax editor set up for XML with an XHTML schema. Once the dialog
 * closes, the body is read raw through EditorText or wrapped in an alert div through
 * FormattedNote. The contentModified flag is set by editor changes and cleared on OK and Cancel,
 * so only other ways of closing reach the save prompt in FormClosing. NoteTagData is a separate
 * holder of three strings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using ActiproSoftware.UI.WinForms.Controls.SyntaxEditor;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.GhostDoc.Platform;

using ActiproSoftware.Text.Languages.Xml;
using ActiproSoftware.Text.Languages.Xml.Implementation;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Parsing;

namespace DocumentationMaintenance
{
	/// <summary>
	/// DialogResult is OK after the OK button or a "yes" to the save prompt, and Cancel after the
	/// Cancel button otherwise.
	/// </summary>
	internal class EditNoteTagForm : Form
	{
		/// <summary>
		/// Each entry must match a switch case in FormattedNote exactly, including letter case. The
		/// first entry is the default selection.
		/// </summary>
		internal static readonly string[] NoteTypeNames = {"note", "tip", "implement", 
													 "caller", "inherit", "caution", 
													 "warning", "important", "security", 
													 "security note", "cs", "CSharp", 
													 "c#", "C#", "visual c# note",
													 "cpp", "CPP", "c++", "C++", "visual c++ note", 
													 "vb", "VB", "VisualBasic", "visual basic note",
													 "JSharp", "j#", "J#", "visual j# note"};

        /// <summary>
        /// {0} is the editor text, {1} the selected type name as listed, {2} the display label used
        /// for alt and title, and {3} the icon suffix.
        /// </summary>
        private const string NoteTypeStringFormat = "<div class=\"alert\" type=\"{1}\"><span class=\"title\" contenteditable=\"false\"><img class=\"note\" alt=\"{2}\" title=\"{2}\" src=\"../icons/alert_{3}.gif\" /><span><b>Note</b></span></span><div class=\"body\">{0}</div></div>";
		/// <summary>
		/// Set only by the editor's TextChanged handler and read by cancelBtn_Click and
		/// FormClosing. Any change counts, even one that restores the original text.
		/// </summary>
		private bool contentModified = false;

		private System.ComponentModel.IContainer components;
		private SyntaxEditor myNoteEditor;
		private Label noteTypeLabel;
		private ComboBox NoteTypeComboBox;
		private Button cancelBtn;
		private Button okBtn;

		#region Get/Set Methods

		/// <summary>
		/// Returns the body exactly as typed, without the alert wrapper that FormattedNote adds.
		/// </summary>
		public string EditorText
		{
			get
			{
				return myNoteEditor.Text;
			}
		}
		#endregion

			
		/// <summary>
		/// The content goes into the editor as is. It is not checked against the schema, and a null
		/// or empty string simply gives an empty-looking editor.
		/// </summary>
		public EditNoteTagForm(string content)
		{
			InitializeComponent();
			
			foreach(string noteType in NoteTypeNames)
			{
				NoteTypeComboBox.Items.Add(noteType);
			}
			// The list is drop-down only, so Text is always one of NoteTypeNames.
			NoteTypeComboBox.SelectedIndex = 0;
					
			XmlSyntaxLanguage xmlSyntaxLanguage = new XmlSyntaxLanguage();
			// Both schema files are loaded from a "Languages" folder beside the executing
			// assembly's file, so that folder must ship with the assembly.
			XmlSchemaResolver schemaResolver = new XmlSchemaResolver();

            string languagesFolderPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Languages");
            
            schemaResolver.AddSchemaFromFile(Path.Combine(languagesFolderPath, "XHTML-STATIC.xsd"));
            schemaResolver.AddSchemaFromFile(Path.Combine(languagesFolderPath, "XML.xsd"));
			// Lets unprefixed elements such as div or b resolve against the XHTML schema.
			schemaResolver.DefaultNamespace = "http://www.w3.org/1999/xhtml";
		
			xmlSyntaxLanguage.RegisterXmlSchemaResolver(schemaResolver);
			// The language is assigned to the document before its parser service is removed and
			// before the text is loaded.
			myNoteEditor.Document.Language = xmlSyntaxLanguage;

            // Removed after the resolver is registered, so the language has no IParser service.
            xmlSyntaxLanguage.UnregisterService<ActiproSoftware.Text.Parsing.IParser>();
			
			myNoteEditor.Text = content;
			// Subscribed only after the initial text is loaded, so filling the editor with the
			// incoming content does not count as a user edit.
			myNoteEditor.TextChanged += new EventHandler<EditorSnapshotChangedEventArgs>(myNoteEditor_TextChanged);
            // Starts every dialog unmodified, so closing without edits never prompts.
            contentModified = false;
		}

		void myNoteEditor_TextChanged(object sender, EditorSnapshotChangedEventArgs e)
		{
			contentModified = true;
		}

		private void EditNoteTagForm_FormClosing(object sender, FormClosingEventArgs e)
		{
            // Only reached with the flag still set when the form is closed other than by OK or
            // Cancel. A "yes" turns the close into OK. Otherwise DialogResult is left as it is.
            if (contentModified)
            {
                // With no registered message service, the close goes ahead with whatever
                // DialogResult is already set.
                IMessageService messageService =
                    (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));

                if (messageService != null)
                {
                    if (messageService.AskQuestion(this, "Do you want to save the changes?", TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName))
                    {
                        this.DialogResult = DialogResult.OK;
                    }
                }
            }
		}

		private void okBtn_Click(object sender, EventArgs e)
		{
            // Cleared so closing through OK never triggers the save prompt in FormClosing.
            contentModified = false;
			DialogResult = DialogResult.OK;			
			Close();
		}

		private void cancelBtn_Click(object sender, EventArgs e)
		{
			// Set first so that answering "no", or having no message service, leaves the dialog
			// cancelled.
			DialogResult = DialogResult.Cancel;

            if (contentModified)
            {
                IMessageService messageService =
                    (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
             
                if (messageService != null)
                {
                     if (messageService.AskQuestion(this, "Do you want to save the changes?", TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName))
                     {
                         this.DialogResult = DialogResult.OK;
                     }
                }
            }

            // Cleared before Close so the FormClosing handler does not ask the same question a
            // second time.
            contentModified = false;
			Close();
		}

		#region Dispose

		/// <summary>
		/// Disposes the designer's component container, if there is one, before the base form is
		/// disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}
		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// AcceptButton and CancelButton route Enter and Esc through the OK and Cancel click
		/// handlers. The editor is anchored on all four sides, so it grows with the form, while the
		/// buttons stay at the bottom right.
		/// </summary>
		private void InitializeComponent()
		{
			this.noteTypeLabel = new Label();
			this.NoteTypeComboBox = new ComboBox();
			this.myNoteEditor = new SyntaxEditor();
			this.cancelBtn = new Button();
			this.okBtn = new Button();
			this.SuspendLayout();
			// 
			// noteTypeLabel
			// 
			this.noteTypeLabel.AutoSize = true;
			this.noteTypeLabel.Location = new Point(12, 19);
			this.noteTypeLabel.Name = "NoteTypeLabel";
			this.noteTypeLabel.Size = new Size(34, 13);
			this.noteTypeLabel.TabIndex = 1;
			this.noteTypeLabel.Text = "Type:";
			// 
			// NoteTypeComboBox
			// 
			this.NoteTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.NoteTypeComboBox.FormattingEnabled = true;
			this.NoteTypeComboBox.Location = new Point(64, 16);
			this.NoteTypeComboBox.Name = "NoteTypeComboBox";
			this.NoteTypeComboBox.Size = new Size(186, 21);
			this.NoteTypeComboBox.TabIndex = 2;
			// 
			// myNoteEditor
			// 
			this.myNoteEditor.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.myNoteEditor.Location = new Point(15, 43);
			this.myNoteEditor.Name = "NoteSyntaxEditor";
			this.myNoteEditor.Size = new Size(534, 163);
			this.myNoteEditor.IsCurrentLineHighlightingEnabled = true;
			this.myNoteEditor.IsIndicatorMarginVisible = false;
			this.myNoteEditor.IsLineNumberMarginVisible = true;
			this.myNoteEditor.IsOutliningMarginVisible = true;
			this.myNoteEditor.IsSelectionMarginVisible = false;
			this.myNoteEditor.WordWrapMode = WordWrapMode.Word;
			this.myNoteEditor.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
			this.myNoteEditor.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
			this.myNoteEditor.TabIndex = 3;
			// 
			// cancelBtn
			// 
			this.cancelBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cancelBtn.Location = new Point(474, 232);
			this.cancelBtn.Name = "CancelBtn";
			this.cancelBtn.Size = new Size(75, 25);
			this.cancelBtn.TabIndex = 6;
			this.cancelBtn.Text = "Cancel";
			this.cancelBtn.UseVisualStyleBackColor = true;
			this.cancelBtn.Click += new EventHandler(this.cancelBtn_Click);
			// 
			// okBtn
			// 
			this.okBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.okBtn.Location = new Point(393, 232);
			this.okBtn.Name = "OKButton";
			this.okBtn.Size = new Size(75, 25);
			this.okBtn.TabIndex = 5;
			this.okBtn.Text = "OK";
			this.okBtn.UseVisualStyleBackColor = true;
			this.okBtn.Click += new EventHandler(this.okBtn_Click);
			// 
			// EditNoteTagForm
			// 
			this.AcceptButton = this.okBtn;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.cancelBtn;
			this.ClientSize = new Size(561, 269);
			this.Controls.Add(this.okBtn);
			this.Controls.Add(this.cancelBtn);
			this.Controls.Add(this.myNoteEditor);
			this.Controls.Add(this.NoteTypeComboBox);
			this.Controls.Add(this.noteTypeLabel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditNoteTagForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.FormClosing += new FormClosingEventHandler(this.EditNoteTagForm_FormClosing);
			this.Text = "Note";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// The selected name is written out verbatim as the type attribute, and the editor text is
		/// inserted unescaped inside the body div.
		/// </summary>
		public string FormattedNote
		{
			get
			{
				// Defaults used by every list name that has no case in the switch below.
				string noteType = "Note";
				string alertType = "note";
				string cStrNoteType = NoteTypeComboBox.Text;

				// Names without a case, such as "note", "implement", "caller" and "inherit", keep
				// "Note" and the note icon. For example, "warning" gives type="warning", label
				// "Caution note" and alert_caution.gif.
				switch(cStrNoteType)
				{
					case "tip":				noteType = "Tip"; break;
					case "caution":			noteType = "Caution note"; alertType = "caution"; break;
					case "warning":			noteType = "Caution note"; alertType = "caution"; break;
					case "security":		noteType = "Security note"; alertType = "security"; break;
					case "security note":	noteType = "Security note"; alertType = "security"; break;
					case "important":		noteType = "Important note"; alertType = "caution"; break;
					case "vb":				noteType = "Visual Basic note"; break;
					case "VB":				noteType = "Visual Basic note"; break;
					case "VisualBasic":		noteType = "Visual Basic note"; break;
					case "visual basic note":noteType = "Visual Basic note"; break;
					case "cs":				noteType = "C# note"; break;
					case "C#":				noteType = "C# note"; break;
					case "c#":				noteType = "C# note"; break;
					case "CSharp":			noteType = "C# note"; break;
					case "visual c# note":	noteType = "C# note"; break;
					case "cpp":				noteType = "C++ note"; break;
					case "CPP":				noteType = "C++ note"; break;
					case "c++":				noteType = "C++ note"; break;
					case "C++":				noteType = "C++ note"; break;
					case "visual c++ note":	noteType = "C++ note"; break;
					case "J#":				noteType = "J# note"; break;
					case "j#":				noteType = "J# note"; break;
					case "JSharp":			noteType = "J# note"; break;
					case "visual j# note":	noteType = "J# note"; break;
				}

	            // For example, "C#" gives type="C#", the alt and title "C# note", and
	            // alert_note.gif.
	            return String.Format(NoteTypeStringFormat, myNoteEditor.Text, cStrNoteType, noteType, alertType);
			}
		}
	}

    /// <summary>
    /// A plain holder with no validation. Every property starts out null until it is set.
    /// </summary>
    internal class NoteTagData
    {
        private string content;
        private string m_languagle;
        private string title;

        public NoteTagData()
        {

        }


        public string Content
        {
            get { return content; }
            set { content = value; }
        }

        public string Languagle
        {
            get { return m_languagle; }
            set { m_languagle = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }
    }
}

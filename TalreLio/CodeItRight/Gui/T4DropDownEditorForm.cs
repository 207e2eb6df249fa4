/*
 * Hosts a T4DropDownEditor that fills the form and hands back its template text only when the
 * editor reports the content saved.
 */
using System.Windows.Forms;

namespace TalreLio.CodeItRight.Gui
{
    public sealed class T4DropDownEditorForm : Form
    {
        #region Fields
        private T4DropDownEditor editor;
        #endregion

        #region  Constructors
        public T4DropDownEditorForm(string templateText, string defaultTemplate)
        {
            editor = new T4DropDownEditor(null, templateText, defaultTemplate);

            InitializeComponent();

            editor.Dock = DockStyle.Fill;
            Controls.Add(editor);
            // Pairs with the SuspendLayout inside InitializeComponent, which never resumes itself,
            // so layout runs once after the editor is added.
            ResumeLayout(false);
        }
        #endregion

        #region Public methods
        public string GetContent()
        {
            if (editor.IsSaved())
            {
                return editor.GetContent();
            }

            // Unsaved edits yield an empty string rather than the editor's text.
            return string.Empty;
        }
        #endregion

        #region Private methods
        private void InitializeComponent()
        {
            SuspendLayout();
            Font = new System.Drawing.Font("Tahoma", 8.25F);
            MaximizeBox = false;
            ClientSize = new System.Drawing.Size(400, 206);
            MinimizeBox = false;
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Size = new System.Drawing.Size(800, 600);
            Name = "T4DropDownEditorForm";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "GhostDoc settings";
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        }
        #endregion
    }
}

/*
 * Lets the user edit a list of words in a sorted list editor on a help page. The caller assigns a
 * StringCollection through NoTheWords, OnActivate loads it into the editor, and OnDeactivate
 * writes the editor's strings back into that same collection object. Every edit in the editor
 * raises the page's content-changed notification.
 */
namespace DocumentationMaintenance
{
    internal class NoTheWordsConfigurationPage : RtfHelpPage
    {
        private TalreLio.GhostDoc.Gui.StringListEditBox _ctlNoTheWordsEditor;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label _lblNoTheWords;
        private System.Collections.Specialized.StringCollection _noTheWords;

        public NoTheWordsConfigurationPage()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this._ctlNoTheWordsEditor = new TalreLio.GhostDoc.Gui.StringListEditBox();
            this._lblNoTheWords = new System.Windows.Forms.Label();
            this.WorkspacePanel.SuspendLayout();
            //
            // WorkspacePanel
            //
            this.WorkspacePanel.Controls.Add(this._ctlNoTheWordsEditor);
            this.WorkspacePanel.Controls.Add(this._lblNoTheWords);
            this.WorkspacePanel.DockPadding.Top = 8;
            this.WorkspacePanel.DockPadding.Right = 6;
            this.WorkspacePanel.Name = "WorkspacePanel";
            //
            // _ctlNoTheWordsEditor
            //
            this._ctlNoTheWordsEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ctlNoTheWordsEditor.Location = new System.Drawing.Point(8, 17);
            this._ctlNoTheWordsEditor.Name = "c_ctlNoTheWordsEditor";
            this._ctlNoTheWordsEditor.Size = new System.Drawing.Size(254, 285);
            this._ctlNoTheWordsEditor.Sorted = true;
            this._ctlNoTheWordsEditor.TabIndex = 2;
            this._ctlNoTheWordsEditor.Changed += new System.EventHandler(ControlChanged);
            //
            // _lblNoTheWords
            //
            this._lblNoTheWords.AutoSize = true;
            this._lblNoTheWords.Dock = System.Windows.Forms.DockStyle.Top;
            this._lblNoTheWords.Location = new System.Drawing.Point(8, 0);
            this._lblNoTheWords.Name = "c_lblNoTheWords";
            this._lblNoTheWords.Size = new System.Drawing.Size(84, 17);
            this._lblNoTheWords.TabIndex = 3;
            this._lblNoTheWords.Text = "\"No the\" words:";
            //
            // NoTheWordsConfigurationPage
            //
            this.DockPadding.Left = 8;
            this.DockPadding.Top = 2;
            this.DockPadding.Right = 2;
            this.DockPadding.Bottom = 6;
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "NoTheWordsConfigurationPage";
            this.RtfFileName = UiResources.NoTheWordsHelp;
            this.WorkspacePanel.ResumeLayout(false);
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

        protected override void OnActivate()
        {
            base.OnActivate();
            // With no collection assigned, the editor keeps whatever items it already holds.
            if (_noTheWords != null)
            {
                _ctlNoTheWordsEditor.Items.SetRange(_noTheWords);
            }
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            // The assigned collection is cleared and refilled rather than replaced, so whoever
            // holds the same object sees the edits.
            _noTheWords.Clear();
            _noTheWords.AddRange(
                _ctlNoTheWordsEditor.Items.GetStrings());
        }

        private void ControlChanged(object sender, System.EventArgs e)
        {
            OnContentChanged(e);
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DefaultValue(null)]
        public 
            System.Collections.Specialized.StringCollection
            NoTheWords
        {
            get { return _noTheWords; }
            set { _noTheWords = value; }
        }
    }
}

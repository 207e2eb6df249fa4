/*
 * Edits two sorted word lists on one help page: the reordering words and the prefix words, each
 * backed by a StringCollection the caller assigns through a property. OnActivate loads each
 * assigned collection into its editor, and OnDeactivate writes both editors back into those same
 * collection objects. Changes in either editor raise the page's content-changed notification.
 * OnResize keeps the two editors at roughly equal height.
 */
namespace DocumentationMaintenance
{
    internal class OfTheReorderingConfigurationPage
        : RtfHelpPage
    {
        private TalreLio.GhostDoc.Gui.StringListEditBox _ctlOfTheWordsEditor;
        private System.ComponentModel.IContainer components;
        private System.Collections.Specialized.StringCollection _ofTheWords;
        private System.Windows.Forms.Label _lblControlSplitterDivider;
        private System.Windows.Forms.Label _lblOfTheWords;
        private System.Windows.Forms.Label _lblOfTheWordAdjectives;
        private TalreLio.GhostDoc.Gui.StringListEditBox _ctlOfTheWordAdjectivesEditor;
        private System.Collections.Specialized.StringCollection _ofTheWordsAdjectivePrefixes;

        public OfTheReorderingConfigurationPage()
        {
            InitializeComponent();
            // Repainting the divider in the page colour turns it into a plain 8-pixel gap between
            // the two editors.
            _lblControlSplitterDivider.BackColor = this.BackColor;
        }

        private void InitializeComponent()
        {
            this._ctlOfTheWordsEditor = new TalreLio.GhostDoc.Gui.StringListEditBox();
            this._lblControlSplitterDivider = new System.Windows.Forms.Label();
            this._lblOfTheWords = new System.Windows.Forms.Label();
            this._lblOfTheWordAdjectives = new System.Windows.Forms.Label();
            this._ctlOfTheWordAdjectivesEditor = new TalreLio.GhostDoc.Gui.StringListEditBox();
            this.WorkspacePanel.SuspendLayout();
            this.SuspendLayout();
            //
            // WorkspacePanel
            //
            this.WorkspacePanel.Controls.Add(this._ctlOfTheWordAdjectivesEditor);
            this.WorkspacePanel.Controls.Add(this._lblOfTheWordAdjectives);
            this.WorkspacePanel.Controls.Add(this._lblControlSplitterDivider);
            this.WorkspacePanel.Controls.Add(this._ctlOfTheWordsEditor);
            this.WorkspacePanel.Controls.Add(this._lblOfTheWords);
            //
            // _ctlOfTheWordsEditor
            //
            this._ctlOfTheWordsEditor.Dock = System.Windows.Forms.DockStyle.Top;
            this._ctlOfTheWordsEditor.Location = new System.Drawing.Point(8, 13);
            this._ctlOfTheWordsEditor.Name = "c_ctlOfTheWordsEditor";
            this._ctlOfTheWordsEditor.Size = new System.Drawing.Size(286, 120);
            this._ctlOfTheWordsEditor.Sorted = true;
            this._ctlOfTheWordsEditor.TabIndex = 1;
            this._ctlOfTheWordsEditor.Changed += new System.EventHandler(this.ControlChanged);
            //
            // _lblControlSplitterDivider
            //
            this._lblControlSplitterDivider.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(224)))), ((int)(((byte)(192)))));
            this._lblControlSplitterDivider.Dock = System.Windows.Forms.DockStyle.Top;
            this._lblControlSplitterDivider.Location = new System.Drawing.Point(8, 133);
            this._lblControlSplitterDivider.Name = "c_lblStringListEditBoxDivider";
            this._lblControlSplitterDivider.Size = new System.Drawing.Size(286, 8);
            this._lblControlSplitterDivider.TabIndex = 2;
            //
            // _lblOfTheWords
            //
            this._lblOfTheWords.AutoSize = true;
            this._lblOfTheWords.Dock = System.Windows.Forms.DockStyle.Top;
            this._lblOfTheWords.Location = new System.Drawing.Point(8, 0);
            this._lblOfTheWords.Name = "c_lblOfTheWords";
            this._lblOfTheWords.Size = new System.Drawing.Size(135, 13);
            this._lblOfTheWords.TabIndex = 0;
            this._lblOfTheWords.Text = "\"Of the\" reordering words:";
            //
            // _lblOfTheWordAdjectives
            //
            this._lblOfTheWordAdjectives.AutoSize = true;
            this._lblOfTheWordAdjectives.Dock = System.Windows.Forms.DockStyle.Top;
            this._lblOfTheWordAdjectives.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblOfTheWordAdjectives.Location = new System.Drawing.Point(8, 141);
            this._lblOfTheWordAdjectives.Name = "c_lblOfTheWordAdjectives";
            this._lblOfTheWordAdjectives.Size = new System.Drawing.Size(160, 13);
            this._lblOfTheWordAdjectives.TabIndex = 3;
            this._lblOfTheWordAdjectives.Text = "Prefix words for the reordering:";
            //
            // _ctlOfTheWordAdjectivesEditor
            //
            this._ctlOfTheWordAdjectivesEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ctlOfTheWordAdjectivesEditor.Location = new System.Drawing.Point(8, 154);
            this._ctlOfTheWordAdjectivesEditor.Name = "c_ctlOfTheWordAdjectivesEditor";
            this._ctlOfTheWordAdjectivesEditor.Size = new System.Drawing.Size(286, 182);
            this._ctlOfTheWordAdjectivesEditor.Sorted = true;
            this._ctlOfTheWordAdjectivesEditor.TabIndex = 4;
            this._ctlOfTheWordAdjectivesEditor.Changed += new System.EventHandler(this.ControlChanged);
            //
            // OfTheReorderingConfigurationPage
            //
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "OfTheReorderingConfigurationPage";
            this.RtfFileName = UiResources.OfTheReorderingHelp;
            this.WorkspacePanel.ResumeLayout(false);
            this.WorkspacePanel.PerformLayout();
            this.ResumeLayout(false);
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

        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);

            // The editor fields stay null until InitializeComponent has created them.
            if (_ctlOfTheWordAdjectivesEditor != null)
            {
                if (_ctlOfTheWordsEditor != null)
                {
                    // The top-docked editor takes half of the two editors' combined height, and
                    // the Fill-docked prefix editor gets the rest; with the designer sizes 120 and
                    // 182 this gives (120 + 182) / 2 = 151.
                    int height =
                        (_ctlOfTheWordAdjectivesEditor.Height +
                        _ctlOfTheWordsEditor.Height) / 2;

                    if (height > 0)
                    {
                        _ctlOfTheWordsEditor.Height = height;
                    }
                }

            }
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            if (_ofTheWords != null)
            {
                _ctlOfTheWordsEditor.Items.SetRange(_ofTheWords);
            }

            if (_ofTheWordsAdjectivePrefixes != null)
            {
                _ctlOfTheWordAdjectivesEditor.Items.SetRange(
                    _ofTheWordsAdjectivePrefixes);
            }
        }

        protected override void OnDeactivate()
        {
            // Both collections are cleared and refilled in place, so holders of the same objects
            // see the edits.
            _ofTheWords.Clear();
            _ofTheWords.AddRange(
                _ctlOfTheWordsEditor.Items.GetStrings());

            _ofTheWordsAdjectivePrefixes.Clear();
            _ofTheWordsAdjectivePrefixes.AddRange(
                _ctlOfTheWordAdjectivesEditor.Items.GetStrings());
        }

        private void ControlChanged(object sender, System.EventArgs e)
        {
            OnContentChanged(e);
        }

        #region public properties

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DefaultValue(null)]
        public 
            System.Collections.Specialized.StringCollection OfTheWords
        {
            get { return _ofTheWords; }
            set { _ofTheWords = value; }
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DefaultValue(null)]
        public 
            System.Collections.Specialized.StringCollection
            OfTheWordAdjectives
        {
            // Backs the prefix-word list shown in the lower editor.
            get { return _ofTheWordsAdjectivePrefixes; }
            set { _ofTheWordsAdjectivePrefixes = value; }
        }

        #endregion
    }
}

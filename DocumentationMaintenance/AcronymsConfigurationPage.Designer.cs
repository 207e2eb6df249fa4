namespace DocumentationMaintenance
{
    using System.Drawing;
    using System.Windows.Forms;

    using TalreLio.GhostDoc;
    using TalreLio.GhostDoc.Gui;
    using TalreLio.LorvoLor;

    internal class AcronymsConfigurationPage : RtfHelpPage
    {
        #region Fields (4) 

        private StringListEditBox c_ctlAcronymsEditor;
        private System.ComponentModel.IContainer components;
        private Label c_lblAcronyms;
        private Acronyms m_acronyms;
        #endregion Fields 

        #region Constructors (1) 

        public AcronymsConfigurationPage()
        {
            InitializeComponent();
        }

        #endregion Constructors 

        #region Methods (6) 

        // Private Methods (3) 

        private void InitializeComponent()
        {
            c_ctlAcronymsEditor = new StringListEditBox();
            c_lblAcronyms = new Label();
            WorkspacePanel.SuspendLayout();
            // 
            // WorkspacePanel
            // 
            WorkspacePanel.Controls.Add(c_ctlAcronymsEditor);
            WorkspacePanel.Controls.Add(c_lblAcronyms);
            WorkspacePanel.DockPadding.Left = 8;
            WorkspacePanel.DockPadding.Right = 6;
            WorkspacePanel.Name = "WorkspacePanel";
            // 
            // c_ctlAcronymsEditor
            // 
            c_ctlAcronymsEditor.Dock = DockStyle.Fill;
            c_ctlAcronymsEditor.Location = new Point(8, 17);
            c_ctlAcronymsEditor.Name = "c_ctlAcronymsEditor";
            c_ctlAcronymsEditor.Size = new Size(254, 285);
            c_ctlAcronymsEditor.Sorted = true;
            c_ctlAcronymsEditor.TabIndex = 2;
            c_ctlAcronymsEditor.AddingItem += new StringListEditBoxCancelEventHandler(c_ctlAcronymsEditor_AddingItem);
            c_ctlAcronymsEditor.Changed += new System.EventHandler(c_ctlAcronymsEditor_Changed);
            // 
            // c_lblAcronyms
            // 
            c_lblAcronyms.AutoSize = true;
            c_lblAcronyms.Dock = DockStyle.Top;
            c_lblAcronyms.Location = new Point(8, 0);
            c_lblAcronyms.Name = "c_lblAcronyms";
            c_lblAcronyms.Size = new Size(57, 17);
            c_lblAcronyms.TabIndex = 4;
            c_lblAcronyms.Text = "Acronyms:";
            // 
            // AcronymsConfigurationPage
            // 
            DockPadding.Bottom = 8;
            DockPadding.Left = 2;
            DockPadding.Right = 2;
            DockPadding.Top = 6;
            Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            Name = "AcronymsConfigurationPage";
            RtfFileName = UiResources.AcronymsHelp;
            WorkspacePanel.ResumeLayout(false);
        }

        // Protected Methods (3) 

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

        protected override void OnActivate()
        {
            base.OnActivate();

            if(AcronymList != null)
            {
                c_ctlAcronymsEditor.Items.SetRange(AcronymList.GetIncluded());
            }
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();

            AcronymList.Clear();
            AcronymList.Include(c_ctlAcronymsEditor.Items.GetStrings());
        }
        
        private void c_ctlAcronymsEditor_Changed(object sender, System.EventArgs e)
        {
            OnContentChanged(e);
        }

        private void c_ctlAcronymsEditor_AddingItem(
            object sender, StringListEditBoxCancelEventArgs e)
        {
            e.Item = e.Item.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
        }

        #endregion Methods 

        #region Properties (1) 

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DefaultValue(null)]
        public Acronyms AcronymList
        {
            get
            {
                return m_acronyms;
            }
            set
            {
                m_acronyms = value;
            }
        }

        #endregion Properties 
    }
}

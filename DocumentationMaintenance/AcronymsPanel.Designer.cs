namespace DocumentationMaintenance {
    using TalreLio.GhostDoc;
    using TalreLio.Core.Utils;
    using TalreLio.LorvoLor;
    internal class AcronymsPanel : System.Windows.Forms.UserControl, IDescribable {
        private System.ComponentModel.IContainer components;
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent() {
            this.acronymsEditor = new TalreLio.GhostDoc.Gui.StringListEditBox();
            this.acronymsLabel = new System.Windows.Forms.Label();
            this.hintPictureBox = new System.Windows.Forms.PictureBox();
            this.superTooltip = new DevComponents.DotNetBar.SuperTooltip();
            this.hintTooltipInfo = new DevComponents.DotNetBar.SuperTooltipInfo();
            this.acronymsEditor.SuspendLayout();
            this.SuspendLayout();
            this.acronymsEditor.Location = new System.Drawing.Point(18, 26);
            this.acronymsEditor.Name = "AcronymsEditor";
            this.acronymsEditor.Size = new System.Drawing.Size(254, 285);
            this.acronymsEditor.Sorted = true;
            this.acronymsEditor.TabIndex = 2;
            this.acronymsEditor.AddingItem += new TalreLio.GhostDoc.Gui.StringListEditBoxCancelEventHandler(this.AcronymsEditor_AddingItem);
            this.acronymsLabel.AutoSize = true;
            this.acronymsLabel.Location = new System.Drawing.Point(18, 10);
            this.acronymsLabel.Name = "AcronymsLabel";
            this.acronymsLabel.Size = new System.Drawing.Size(57, 17);
            this.acronymsLabel.TabIndex = 4;
            this.acronymsLabel.Text = "Acronyms:";
            this.hintPictureBox.Location = new System.Drawing.Point(18, 9);
            this.hintPictureBox.Name = "HintPictureBox";
            this.hintPictureBox.Size = new System.Drawing.Size(16, 16);
            this.hintPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.hintPictureBox.Image = UiResources.Hint;
            this.hintTooltipInfo.FooterVisible = false;
            this.hintTooltipInfo.HeaderText = " ";
            this.hintTooltipInfo.HeaderVisible = true;
            this.hintTooltipInfo.BodyText = UiResources.HtmlAcronyms;
            this.superTooltip.SetSuperTooltip(this.hintPictureBox, this.hintTooltipInfo);
            this.superTooltip.Enabled = false;
            this.superTooltip.DefaultFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.superTooltip.LicenseKey = "DOTNETBAR-LICENSE-KEY";
            this.Controls.Add(this.acronymsEditor);
            this.Controls.Add(this.acronymsLabel);
            this.Controls.Add(this.hintPictureBox);
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.Name = "AcronymsPanel";
            this.Load += new System.EventHandler(this.AcronymsPanel_Load);
            this.Size = new System.Drawing.Size(424, 280);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.acronymsEditor.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #region General
        private const string AcronymsFeatureName = "Acronyms";
        private TalreLio.GhostDoc.Gui.StringListEditBox acronymsEditor;
        private System.Windows.Forms.Label acronymsLabel;
        private System.Windows.Forms.PictureBox hintPictureBox;
        private DevComponents.DotNetBar.SuperTooltip superTooltip;
        private DevComponents.DotNetBar.SuperTooltipInfo hintTooltipInfo;
        private RuleConfiguration ruleConfiguration;
        public AcronymsPanel(OptionsDialog parent, RuleConfiguration ruleConfiguration) {
            this.ruleConfiguration = ruleConfiguration;
            InitializeComponent();
            LoadAcronyms(ruleConfiguration);
            parent.ConfigurationChanged += new RuleConfigurationAction(OnConfigurationChanged);
        }
        public string Description2() {
            return AcronymsFeatureName;
        }
        #endregion
        #region Events
        private void OnConfigurationChanged(RuleConfiguration ruleConfiguration) {
            this.ruleConfiguration = ruleConfiguration;
            LoadAcronyms(ruleConfiguration);
        }
        private void AcronymsPanel_Load(object sender, System.EventArgs e) {
            this.acronymsEditor.Size = new System.Drawing.Size(this.Width - this.acronymsEditor.Left,
                                               this.Height - this.acronymsEditor.Top - ControlScale.DPI(10));
            this.hintPictureBox.Left = this.acronymsEditor.Left + this.acronymsEditor.TextBoxWidth -
                                                 this.hintPictureBox.Width;
            this.hintPictureBox.Top = this.acronymsLabel.Top;
            this.hintTooltipInfo.DefaultTooltipSize = new System.Drawing.Size(ControlScale.DPI(280), ControlScale.DPI(290));
        }
        private void AcronymsEditor_AddingItem(object sender,
                                      TalreLio.GhostDoc.Gui.StringListEditBoxCancelEventArgs e) {
            e.Item = e.Item.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
        }
        #endregion
        public new void Refresh() {
            Acronyms acronyms = this.ruleConfiguration.Acronyms;
            if (acronyms != null) {
                acronyms.Clear();
                acronyms.Include(acronymsEditor.Items.GetStrings());
            }
        }
        private void LoadAcronyms(RuleConfiguration ruleConfiguration) {
            Acronyms acronyms = ruleConfiguration.Acronyms;
            if (acronyms != null) {
                this.acronymsEditor.Items.Clear();
                this.acronymsEditor.Items.SetRange(acronyms.GetIncluded());
            }
        }
    }
}

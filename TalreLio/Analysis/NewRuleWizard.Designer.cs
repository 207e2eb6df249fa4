namespace Analysis {
    using System.ComponentModel;
    using System.Windows.Forms;
    
    
    internal sealed class NewRuleWizard : TalreLio.CodeItRight.Gui.Wizards.WizardWindow {
        
        private ClassInformationPage _classInformationPage;
        
        private ScopePage _scopePage;
        
        private TargetPage _targetPage;
        
        private string _talrelioName;

        private string _talrelioEmail;

        private string _talrelioSite;

        private TalreLio.CodeItRight.Sdk.Core.Rules.RuleTargets _targets;

        private TalreLio.CodeItRight.Sdk.Core.Rules.RuleScopes _scope;

        private System.ComponentModel.IContainer components;

        private string _className = string.Empty;

        private string _ruleName = string.Empty;

        private string _category = "Other";

        private string _message = string.Empty;

        private TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel _severity =
            TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel.Error;

        private System.Collections.Specialized.StringCollection _languages = new System.Collections.Specialized.StringCollection();

        /// <summary>
        /// Initializes a new instance of the <see cref="NewRuleWizard"/> class.
        /// </summary>
        /// <param name="className">Class name.</param>
        public NewRuleWizard(string className) {
            this._className = System.IO.Path.GetFileNameWithoutExtension(className);
            this._ruleName = this._className;
            this._message = string.Empty;
            this._severity =
            default(TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel);
            this._scope =
            default(TalreLio.CodeItRight.Sdk.Core.Rules.RuleScopes);
            this._category = "";
            this._talrelioName = string.Empty;
            this._talrelioEmail = string.Empty;
            this._talrelioSite = string.Empty;
            this._targets =
            default(TalreLio.CodeItRight.Sdk.Core.Rules.RuleTargets);
            this.InitializeComponents();
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets the name of the rule.
        /// </summary>
        /// <value>The name of the rule.</value>
        public string RuleName() {
            return this._className;
        }

        public void SetRuleName(string value) {
            this._className = value;
        }

        /// <summary>
        /// Gets the display name of the rule.
        /// </summary>
        /// <value>The display name of the rule.</value>
        public string DisplayName() {
            return this._ruleName;
        }

        public void SetDisplayName(string value) {
            this._ruleName = value;
        }

        /// <summary>
        /// Gets the category of the rule.
        /// </summary>
        /// <value>The category of the rule.</value>
        public string Category() {
            return this._category;
        }

        public void SetCategory(string value) {
            this._category = value;
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description() {
            return this._message;
        }

        public void SetDescription(string value) {
            this._message = value;
        }

        /// <summary>
        /// Gets the severity.
        /// </summary>
        /// <value>The severity.</value>
        public TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel Severity() {
            return this._severity;
        }

        public void SetSeverity(TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel value) {
            this._severity = value;
        }

        /// <summary>
        /// Gets the name of the author.
        /// </summary>
        /// <value>The name of the author.</value>
        public string AuthorName() {
            return this._talrelioName;
        }

        public void SetAuthorName(string value) {
            this._talrelioName = value;
        }

        /// <summary>
        /// Gets the support email.
        /// </summary>
        /// <value>The support email.</value>
        public string SupportEmail() {
            return this._talrelioEmail;
        }

        public void SetSupportEmail(string value) {
            this._talrelioEmail = value;
        }

        /// <summary>
        /// Gets the help link.
        /// </summary>
        /// <value>The help link.</value>
        public string HelpLink() {
            return this._talrelioSite;
        }

        public void SetHelpLink(string value) {
            this._talrelioSite = value;
        }

        /// <summary>
        /// Gets the targets.
        /// </summary>
        /// <value>The targets.</value>
        public TalreLio.CodeItRight.Sdk.Core.Rules.RuleTargets Targets() {
            return this._targets;
        }

        public void SetTargets(TalreLio.CodeItRight.Sdk.Core.Rules.RuleTargets value) {
            this._targets = value;
        }

        /// <summary>
        /// Gets the scope.
        /// </summary>
        /// <value>The scope.</value>
        public TalreLio.CodeItRight.Sdk.Core.Rules.RuleScopes Scopes() {
            return this._scope;
        }

        public void SetScopes(TalreLio.CodeItRight.Sdk.Core.Rules.RuleScopes value) {
            this._scope = value;
        }

        /// <summary>
        /// Gets the patterns.
        /// </summary>
        public System.Collections.Specialized.StringCollection Patterns() {
            return this._languages;
        }

        /// <summary>
        /// Initializes the components.
        /// </summary>
        private void InitializeComponents() {
            this._talrelioName = "Vendor Team";
            this._talrelioEmail = "support@vendor.example";
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if ((components != null)) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this._classInformationPage = new ClassInformationPage();
            this._scopePage = new ScopePage();
            this._targetPage = new TargetPage();
            this.SuspendLayout();
            // 
            // classInformationPage
            // 
            this._classInformationPage.Dock = DockStyle.Fill;
            this._classInformationPage.NextPageEnabled = true;
            this._classInformationPage.PrevPageEnabled = false;
            this._classInformationPage.FinishPageEnabled = false;
            this._classInformationPage.Name = "_classInformationPage";
            this._classInformationPage.NextPage = this._scopePage;
            this._classInformationPage.PrevPage = null;
            this._classInformationPage.PageIndex = 0;
            // 
            // scopePage
            // 
            this._scopePage.Dock = DockStyle.Fill;
            this._scopePage.NextPageEnabled = true;
            this._scopePage.PrevPageEnabled = true;
            this._scopePage.FinishPageEnabled = false;
            this._scopePage.Name = "_scopePage";
            this._scopePage.NextPage = this._targetPage;
            this._scopePage.PrevPage = this._classInformationPage;
            this._scopePage.PageIndex = 1;
            // 
            // targetPage
            // 
            this._targetPage.Dock = DockStyle.Fill;
            this._targetPage.NextPageEnabled = false;
            this._targetPage.PrevPageEnabled = true;
            this._targetPage.FinishPageEnabled = true;
            this._targetPage.Name = "_targetPage";
            this._targetPage.NextPage = null;
            this._targetPage.PrevPage = this._scopePage;
            this._targetPage.PageIndex = 2;
            // 
            // NewRuleWizard
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                        this._classInformationPage,
                        this._scopePage,
                        this._targetPage});
            this.Name = "NewRuleUIWizard";
            this.Text = "New Rule Wizard";
            this.StartPosition = FormStartPosition.CenterParent;
            this.PrevButtonEnabled = false;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ResumeLayout(false);
        }
    }
}

/*
 * Builds a publishing wizard window for a rules profile, with pages that depend on the installed
 * application's Updates folder. The constructor always creates a profile page at index 0, which
 * starts out as the only page and can finish the wizard. If the Updates folder has at least one
 * subfolder, it adds a rule-updates page at index 1 and links the two pages, so Finish moves to
 * the second page. The given profile, the full profile list and the update entries are kept in
 * fields behind internal get and set methods.
 */
namespace Holders
{
    #region Using Directives

    using System.IO;
    using System.Windows.Forms;
    using TalreLio.CodeItRight.Gui.Wizards;
    using TalreLio.CodeItRight.RuleDesigner.Wizards;
    using TalreLio.CodeItRight.RulesEngine;

    #endregion

    #region PublishWizard

    internal sealed class PublishWizard : WizardWindow
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PublishWizard"/> class.
        /// </summary>
        /// <param name="profile">The profile.</param>
        public PublishWizard(RulesProfile profile)
        {
            _profile = profile;
            Icon = ImageResources.Publish;
            // This must run before the Updates check, because that check reads _loginPage as the
            // rules page's PrevPage and changes its settings; before this call _loginPage is null.
            InitializeComponents(true);

            string localRoot = TalreLio.Core.Services.FileUtilityService.InstalledAppPath;
            if (Directory.Exists(localRoot))
            {
                string updatesDirectory = Path.Combine(localRoot, "Updates");
                if (Directory.Exists(updatesDirectory))
                {
                    DirectoryInfo di = new DirectoryInfo(updatesDirectory);
                    DirectoryInfo[] subDirs = di.GetDirectories();
                    // Only subfolders count: an Updates folder that holds only files leaves
                    // _hasUpdates false and the wizard with a single page.
                    if (subDirs != null && subDirs.Length > 0)
                    {
                        _hasUpdates = true;

                        _rulesPage = new RuleUpdatesPage();
                        _rulesPage.Dock = DockStyle.Fill;
                        _rulesPage.NextPageEnabled = false;
                        _rulesPage.PrevPageEnabled = true;
                        _rulesPage.FinishPageEnabled = true;
                        _rulesPage.Name = "_rulesPage";
                        _rulesPage.NextPage = null;
                        _rulesPage.PrevPage = _loginPage;
                        _rulesPage.PageIndex = 1;

                        this.Controls.Add(_rulesPage);

                        // This relinks the first page so that Finish is disabled there and Next
                        // leads to the rules page, where Finish is enabled.
                        _loginPage.NextPageEnabled = true;
                        _loginPage.FinishPageEnabled = false;
                        _loginPage.NextPage = _rulesPage;
                    }
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// True only when the constructor found at least one subfolder under Updates; nothing else
        /// in the class sets the field.
        /// </summary>
        internal bool GetHasUpdates()
        {
            return _hasUpdates;
        }

        internal RulesProfile GetProfile()
        {
            return _profile;
        }

        internal RulesProfile[] GetProfiles()
        {
            return this._allProfiles;
        }

        internal void SetProfiles(RulesProfile[] value)
        {
            this._allProfiles = value;
        }

        internal RuleUpdateInfo[] GetUpdates()
        {
            return _availableRulesUpdatesInfo;
        }

        /// <summary>
        /// Stores the given array reference as it is; passing null clears the entries.
        /// </summary>
        internal void SetUpdates(RuleUpdateInfo[] value)
        {
            _availableRulesUpdatesInfo = value;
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

        /// <summary>
        /// Sets up only the first page, as a standalone page with Finish enabled and no neighbours;
        /// the constructor relinks it afterwards if updates exist.
        /// </summary>
        private void InitializeComponents(bool subscribePageEvents)
        {
            _loginPage = new ProfilePublishPage();
            // Layout is suspended while the page and form properties change and resumed at the
            // end, so the layout pass runs once.
            this.SuspendLayout();
            _loginPage.Dock = DockStyle.Fill;
            _loginPage.NextPageEnabled = false;
            _loginPage.PrevPageEnabled = false;
            _loginPage.FinishPageEnabled = true;
            _loginPage.Name = "_profilesPage";
            _loginPage.NextPage = null;
            _loginPage.PrevPage = null;
            _loginPage.PageIndex = 0;
            this.Controls.Add(_loginPage);

            // PublishWizard
            this.Name = "PublishWizard";
            this.Text = "Publish";
            base.PrevButtonEnabled = false;
            this.MaximizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.TopMost = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Fields

        private ProfilePublishPage _loginPage;
        private RuleUpdatesPage _rulesPage;
        private bool _hasUpdates;
        private RulesProfile _profile;
        private System.ComponentModel.IContainer components;
        private RulesProfile[] _allProfiles;
        private RuleUpdateInfo[] _availableRulesUpdatesInfo;

        #endregion
    }

    #endregion
}

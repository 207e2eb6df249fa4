using System;
using System.IO;
using System.Xml;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.CodeItRight.Gui.Wizards;
using TalreLio.CodeItRight.Sdk.Core.UpdateCheck;
using TalreLio.CodeItRight.UpdateCheck;

namespace RuleUpdates
{
	internal sealed class UpdateWizardWindow : WizardWindow
	{
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null) 
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void Initialize(bool custom)
		{
			#region Controls Creation
			this._laterButton = new Infragistics.Win.Misc.UltraButton();
			this._finishButton = new Infragistics.Win.Misc.UltraButton();
			this._downloadCirButton = new Infragistics.Win.Misc.UltraButton();

			if(!custom)
				this._checkForUpdatesPage = new CheckForUpdatesPage();
			this._downloadUpdatesPage = new DownloadUpdatesPage();

			if(_notificationChoice == 'r')
			{
				this._ruleUpdatePage = new RuleUpdatePage();
			}

			ProfileUpdateCollection profileUpdateCollection = GetProfileUpdates();
			bool skipProfilePage = !(_notificationChoice == 'r'
				&& profileUpdateCollection != null 
				&& profileUpdateCollection.Count>0);

			if(!Constants.Property.IsAdmin() || UpdateCheckProgram.ShouldSyncUpdatesFromSharedFolder())
				skipProfilePage = true;

            if (!skipProfilePage)
            {
                this._profileUpdatePage = new ProfileUpdatePage();
            }

			this.SuspendLayout();

			// 
			// _laterButton
			// 
			this._laterButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._laterButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._laterButton.Location = new System.Drawing.Point(15, 16);
			this._laterButton.Name = "_laterButton";
			this._laterButton.Size = new System.Drawing.Size(86, 25);
			this._laterButton.TabIndex = 20;
			this._laterButton.Text = "&Later";
			this._laterButton.Click += new System.EventHandler(this._downloadUpdatesPage.OnCancelClick);
			// 
			// _finishButton
			// 
			this._finishButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._finishButton.Location = new System.Drawing.Point(435, 16);
			this._finishButton.Name = "_finishButton";
			this._finishButton.Size = new System.Drawing.Size(174, 25);
			this._finishButton.TabIndex = 23;
			this._finishButton.Text = "&Download && Install Now";
			this._finishButton.Click += new System.EventHandler(this._downloadUpdatesPage.OnWizardActivated);
			// 
			// _downloadCirButton
			// 
			this._downloadCirButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._downloadCirButton.Location = new System.Drawing.Point(435, 16);
			this._downloadCirButton.Name = "_downloadCirButton";
			this._downloadCirButton.Size = new System.Drawing.Size(174, 25);
			this._downloadCirButton.TabIndex = 23;
			this._downloadCirButton.Text = "&Download CodeIt.Right";
			this._downloadCirButton.Click += new System.EventHandler(this._downloadUpdatesPage.OnBuyClicked);
			this._downloadCirButton.Visible = false;

			if(!custom)
			{
				//
				// _checkForUpdatesPage
				// 
				this._checkForUpdatesPage.Dock = System.Windows.Forms.DockStyle.Fill;
				this._checkForUpdatesPage.NextPageEnabled = true;
				this._checkForUpdatesPage.PrevPageEnabled = false;
				this._checkForUpdatesPage.FinishPageEnabled = false;
				this._checkForUpdatesPage.Name = "_checkForUpdatesPage";
				this._checkForUpdatesPage.NextPage = this._downloadUpdatesPage;
				this._checkForUpdatesPage.PrevPage = null;
				this._checkForUpdatesPage.PageIndex = 0;
			}
			
			// 
			// _downloadUpdatesPage
			// 
			this._downloadUpdatesPage.Dock = System.Windows.Forms.DockStyle.Fill;
			this._downloadUpdatesPage.NextPageEnabled = true;
			this._downloadUpdatesPage.PrevPageEnabled = !custom;
			this._downloadUpdatesPage.FinishPageEnabled = false;
			this._downloadUpdatesPage.Name = "_downloadUpdatesPage";
			this._downloadUpdatesPage.NextPage = this._ruleUpdatePage;
			this._downloadUpdatesPage.PrevPage = custom?null:this._checkForUpdatesPage;
			this._downloadUpdatesPage.PageIndex = custom?0:1;

			if(_notificationChoice == 'r')
			{
				// 
				// _ruleUpdatePage
				// 
				this._ruleUpdatePage.Dock = System.Windows.Forms.DockStyle.Fill;
				this._ruleUpdatePage.NextPageEnabled = !skipProfilePage;
				this._ruleUpdatePage.PrevPageEnabled = true;
				this._ruleUpdatePage.FinishPageEnabled = true;
				this._ruleUpdatePage.Name = "_ruleUpdatePage";
				this._ruleUpdatePage.NextPage = skipProfilePage?null:this._profileUpdatePage;
				this._ruleUpdatePage.PrevPage = this._downloadUpdatesPage;
				this._ruleUpdatePage.PageIndex = custom?1:2;
			}

			if(!skipProfilePage)
			{
				// 
				// _profileUpdatePage
				// 
				this._profileUpdatePage.Dock = System.Windows.Forms.DockStyle.Fill;
				this._profileUpdatePage.NextPageEnabled = false;
				this._profileUpdatePage.PrevPageEnabled = true;
				this._profileUpdatePage.FinishPageEnabled = true;
				this._profileUpdatePage.Name = "_profileUpdatePage";
				this._profileUpdatePage.NextPage = null;
				this._profileUpdatePage.PrevPage = this._ruleUpdatePage;
				this._profileUpdatePage.PageIndex = custom?2:3;
			}

			this.BottonPanel.Controls.Add(this._laterButton);
			this.BottonPanel.Controls.Add(this._finishButton);
			this.BottonPanel.Controls.Add(this._downloadCirButton);;

			if(!custom)
				this.Controls.Add(this._checkForUpdatesPage);

			this.Controls.Add(this._downloadUpdatesPage);

			if(this._notificationChoice == 'r')
			{
				this.Controls.Add(this._ruleUpdatePage);
			}

			if(!skipProfilePage)
			{
				this.Controls.Add(this._profileUpdatePage);
			}

			// 
			// UpdateWizardWindow
			// 
			this.Name = "UpdateRulesWizard";
			this.Text = "Software Update";
			this.PrevButtonEnabled = false;
			this.ShowInTaskbar = true;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ResumeLayout(false);
			#endregion
		}

        #region Control Declare
        private Infragistics.Win.Misc.UltraButton _laterButton;
        private Infragistics.Win.Misc.UltraButton _finishButton;
        private CheckForUpdatesPage _checkForUpdatesPage;
        private DownloadUpdatesPage _downloadUpdatesPage;
        private RuleUpdatePage _ruleUpdatePage;
        private ProfileUpdatePage _profileUpdatePage;
        private Infragistics.Win.Misc.UltraButton _downloadCirButton;
		#endregion
		#region Fields
        private string _versionLocalPath;
        private ProfileUpdateCollection _profileUpdateCollection;
        private RuleUpdateCollection _ruleUpdateCollection;
        private System.Collections.ArrayList _updatedInstalledProfiles;
		private VersionInfo _updateDownloadInformation;
        private NewRuleUpdate _newRuleUpdate;
        private TalreLio.CodeItRight.UpdateCheck.WS.Subscriptions.Update _codeItRightRelease;
		private char _notificationChoice;
        private System.Collections.ArrayList _updatedRulesProfiles;
		#endregion
		#region Container
        private System.ComponentModel.IContainer components = null;
		#endregion
		#region Constructor
		public UpdateWizardWindow(string versionLocalPath, 
									bool diskInstalled,
                                    char notificationChoice
                                    )			
		{
			_versionLocalPath = versionLocalPath;
			_notificationChoice = notificationChoice;

			AfterGuiCreationApplication.UpdateGui(this, Resources2.App);

			Initialize( diskInstalled );
		}

        public UpdateWizardWindow(
                                    string versionLocalPath,
                                    char notificationChoice,
                                    System.Collections.ArrayList updatedInstalledProfiles,
                                    System.Collections.ArrayList updatedRulesProfiles,
                                    VersionInfo updateDownloadInformation,
                                    NewRuleUpdate newRuleUpdate,
                                    TalreLio.CodeItRight.UpdateCheck.WS.Subscriptions.Update codeItRightRelease
                                    )
		{
			_versionLocalPath = versionLocalPath;
            _updatedInstalledProfiles = updatedInstalledProfiles;
			_notificationChoice = notificationChoice;
			_codeItRightRelease = codeItRightRelease;
			_updateDownloadInformation = updateDownloadInformation;
            _newRuleUpdate = newRuleUpdate;
            _updatedRulesProfiles = updatedRulesProfiles;

            AfterGuiCreationApplication.UpdateGui(this, Resources2.App);

			Initialize( true );
		}
		#endregion
		#region Properties
		public TalreLio.CodeItRight.UpdateCheck.WS.Subscriptions.Update SubscriptionUpdate
		{
			get{ return _codeItRightRelease; }
			set {_codeItRightRelease = value;}
		}

        public VersionInfo UpdateInfo
        {
			get{ return _updateDownloadInformation; }
			set{ _updateDownloadInformation = value;}
        }

        public NewRuleUpdate NewRuleUpdate
        {
			get{ return _newRuleUpdate; }
			set{ _newRuleUpdate = value;}
        }

		public char Mode
		{
			get{ return _notificationChoice; }
            set{ _notificationChoice = value;}
		}

        public bool LaterButtonEnabled
        {
            get{ return _laterButton.Enabled; }
            set
            {
                _laterButton.Enabled = value;
                if(value)
                    this.CancelButton = _laterButton;
            }
        }

        public bool FinishButtonEnabled
        {
            get{ return _finishButton.Enabled; }
            set
            { 
                _finishButton.Enabled = value;
                if(value)
                    this.AcceptButton = _finishButton;
            }
        }

        public bool DownloadCircleButtonEnabled
        {
            get{ return _downloadCirButton.Enabled; }
            set{ _downloadCirButton.Enabled = value;}
        }

        public bool LaterButtonVisible
        {
            get{ return _laterButton.Visible; }
            set
            {
                _laterButton.Visible = value;
                if(value)
                    this.CancelButton = _laterButton;
            }
        }

        public bool FinishButtonVisible
        {
            get{ return _finishButton.Visible; }
            set
            { 
                _finishButton.Visible = value;
                if(value)
                    this.AcceptButton = _finishButton;
            }
        }

        public bool DownloadCircleButtonVisible
        {
            get{ return _downloadCirButton.Visible; }
            set
            { 
                _downloadCirButton.Visible = value;
                if(value)
                    this.AcceptButton = _downloadCirButton;
            }
        }

        public System.Collections.ArrayList PendingRules
        {
            get{ return _updatedInstalledProfiles; }
            set {  _updatedInstalledProfiles = value; ;}
        }

        public System.Collections.ArrayList PendingProfiles
        {
            get{ return _updatedRulesProfiles; }
            set {  _updatedRulesProfiles = value; ;}
        }

        public string WizardTitle
        {
            get {  return _versionLocalPath; }
        }

        public RuleUpdateCollection RuleUpdates
        {
            get {  return _ruleUpdateCollection; }
            set {  _ruleUpdateCollection = value; ;}
        }

        public ProfileUpdateCollection GetProfileUpdates()
        {
		        if(_profileUpdateCollection != null && _profileUpdateCollection.Count > 0)
		        {
		            return _profileUpdateCollection;
		        }
                

                string cirDirPath = Constants.ApplicationDirectory;

                string profilesDirectory = Path.Combine(cirDirPath, @"Profiles");
                
		        if(!FileUtilityService.DirectoryExists(profilesDirectory))
		        {
                    UpdateCheckProgram.LogMessage("GetProfileUpdates->profilesDirectory=" + profilesDirectory);
		            return null;
		        }

		        ProfileUpdateCollection resultCollection = new ProfileUpdateCollection();

		        DirectoryInfo directoryInfo = new DirectoryInfo(profilesDirectory);
		        FileInfo[] profiles = directoryInfo.GetFiles("*.profile.xml");
		        foreach(FileInfo profileFile in profiles)
		        {
                    string profileName = GetProfileNameFromFile(profileFile.FullName);

		            if(profileName != null)
                        resultCollection.Add(new ProfileUpdate(profileFile.FullName, profileName));
		        }

		        return resultCollection;
        }

        public ProfileUpdateCollection ProfileUpdates
        {
            set{ _profileUpdateCollection = value;}
        }

		private static string GetProfileNameFromFile(string file)
		{
			if(file != null && File.Exists(file))
			{
				try
				{
					XmlDocument xmlDocument = new XmlDocument();
					xmlDocument.XmlResolver = null;
					xmlDocument.Load(file);

					if(xmlDocument != null)
					{
						XmlNode nod = xmlDocument.SelectSingleNode("/TalreLio.CodeItRight.RulesEngine.RulesProfile");

						if(nod != null)
						{
							return nod.Attributes["Name"].Value;
						}
					}
				}
				catch(Exception ex)
				{
                    UpdateCheckProgram.LogException(ex);
				}
			}

			return null;
		}
		#endregion
	}
}

using System.Globalization;
using TalreLio.CodeItRight.Gui;

namespace TalreLio.CodeItRight.RuleDesigner
{
	partial class ProfilesEditorForm
	{
	    private void InitializeComponent() {
		    string arrEAdmin = TalreLio.Core.Utils.RegistryAccess.GetStringRegistryValue(TalreLio.Core.Constants.Property.GetString(TalreLio.Core.Constants.Property.ArrEAdmin), string.Empty);
		    if (arrEAdmin == null || arrEAdmin.Length == 0)     {
			    arrEAdmin = TalreLio.Core.Utils.RegistryAccess.GetGlobalStringRegistryValue(TalreLio.Core.Constants.Property.GetString(TalreLio.Core.Constants.Property.ArrEAdmin), string.Empty);
		    }
		    this.components = new System.ComponentModel.Container();
		    System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ProfilesEditorForm));
		    this.helpBrowser = new ProfilesEditorForm.BorderlessWebBrowser();
		    this.toolTip = new System.Windows.Forms.ToolTip(this.components);
		    this.imageListTabs = new System.Windows.Forms.ImageList(this.components);
		    this.editorTabs = new System.Windows.Forms.TabControl();
		    this.generalTabPage = new System.Windows.Forms.TabPage();
		    this.rulesTabPage = new System.Windows.Forms.TabPage();
		    this.targetsTabPage = new System.Windows.Forms.TabPage();
		    this.popupDialog = new Holders.FilterPanelControl();
		    this.helpLabel = new System.Windows.Forms.Label();
		    this.okButton = new Infragistics.Win.Misc.UltraButton();
		    this.cancelButton2 = new Infragistics.Win.Misc.UltraButton();

		    this.profileLabelTool = new Infragistics.Win.UltraWinToolbars.LabelTool("BuiltInProfile");
		    this.profileLabelTool.SharedProps.Caption = "[Built-in] profile is read-only - Save it As a User Profile first";
		    this.profileLabelTool.CustomizedVisible = Infragistics.Win.DefaultableBoolean.True;
		    this.profileLabelTool.SharedProps.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.TextOnlyAlways;
		    this.profileLabelTool.SharedProps.AppearancesSmall.Appearance.TextHAlign = Infragistics.Win.HAlign.Left;
		    this.profileLabelTool.SharedProps.AppearancesSmall.Appearance.TextVAlign = Infragistics.Win.VAlign.Middle;
		    this.profileLabelTool.SharedProps.AppearancesSmall.Appearance.ForeColor = System.Drawing.Color.Red;
		    this.profileLabelTool.SharedProps.AppearancesSmall.Appearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;

		    this.ruleLabelTool = new Infragistics.Win.UltraWinToolbars.LabelTool("ReadOnlyProfile");
		    this.ruleLabelTool.SharedProps.Caption = "User profile is read-only";
		    this.ruleLabelTool.CustomizedVisible = Infragistics.Win.DefaultableBoolean.True;
		    this.ruleLabelTool.SharedProps.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.TextOnlyAlways;
		    this.ruleLabelTool.SharedProps.AppearancesSmall.Appearance.TextHAlign = Infragistics.Win.HAlign.Left;
		    this.ruleLabelTool.SharedProps.AppearancesSmall.Appearance.TextVAlign = Infragistics.Win.VAlign.Middle;
		    this.ruleLabelTool.SharedProps.AppearancesSmall.Appearance.ForeColor = System.Drawing.Color.DarkRed;
		    this.ruleLabelTool.SharedProps.AppearancesSmall.Appearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;

		    this.filterTotalNumberLabel = new Infragistics.Win.UltraWinToolbars.LabelTool("FilterTotalNumberLabelTool");
		    this.filterSelectedLabel = new Infragistics.Win.UltraWinToolbars.LabelTool("FilterSelectedLabel");
		    this.filterIdLabel = new Infragistics.Win.UltraWinToolbars.LabelTool("FilterIDLabel");
		    this.filterNameLabel = new Infragistics.Win.UltraWinToolbars.LabelTool("FilterNameLabel");
		    this.filterSeverityLabel = new Infragistics.Win.UltraWinToolbars.LabelTool("FilterSeverityLabel");
		    this.filterScopeLabel = new Infragistics.Win.UltraWinToolbars.LabelTool("FilterScopeLabel");
		    this.authorLabelTool = new Infragistics.Win.UltraWinToolbars.LabelTool("FilterTargetLabel");
		    this.filterLanguageLabel = new Infragistics.Win.UltraWinToolbars.LabelTool("FilterLanguageLabel");
		    Infragistics.Win.UltraWinToolbars.LabelTool[] allFilterLabels = new Infragistics.Win.UltraWinToolbars.LabelTool[] {
		        filterTotalNumberLabel,
		        filterSelectedLabel,
		        filterIdLabel,
		        filterNameLabel,
		        filterSeverityLabel,
		        filterScopeLabel,
		        authorLabelTool,
		        filterLanguageLabel};
		    foreach (Infragistics.Win.UltraWinToolbars.LabelTool item in allFilterLabels)
		    {
			    item.SharedProps.Caption = "";
			    item.SharedProps.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.TextOnlyAlways;
			    item.SharedProps.AppearancesSmall.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
			    item.SharedProps.AppearancesSmall.Appearance.TextVAlign = Infragistics.Win.VAlign.Middle;
			    item.SharedProps.AppearancesSmall.Appearance.ForeColor = System.Drawing.Color.Navy;
			    item.SharedProps.AppearancesSmall.Appearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;
		    }
		    
		    Infragistics.Win.UltraWinToolbars.OptionSet showRulesOptionSet = new Infragistics.Win.UltraWinToolbars.OptionSet("mi_ShowRules");
		    Infragistics.Win.UltraWinToolbars.UltraToolbar profileToolbar = new Infragistics.Win.UltraWinToolbars.UltraToolbar("Profile");
		    Infragistics.Win.UltraWinToolbars.UltraToolbar filterToolbar = new Infragistics.Win.UltraWinToolbars.UltraToolbar("Filter");
		    Infragistics.Win.UltraWinToolbars.ButtonTool profileOpenTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("mi_Profile_Open");
		    Infragistics.Win.UltraWinToolbars.ButtonTool profileSaveTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("mi_Profile_Save");
		    Infragistics.Win.UltraWinToolbars.ButtonTool profilePublishTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("mi_Profile_Publish");
		    Infragistics.Win.UltraWinToolbars.ButtonTool profileExportTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("mi_Profile_Export");
		    Infragistics.Win.UltraWinToolbars.ButtonTool profileMergeTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("mi_Profile_Merge");
		    Infragistics.Win.UltraWinToolbars.PopupMenuTool profileMenu = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("mi_Profile");
		    Infragistics.Win.UltraWinToolbars.ButtonTool menuOpenTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("mi_Profile_Open");
		    Infragistics.Win.UltraWinToolbars.ButtonTool menuSaveTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("mi_Profile_Save");
		    Infragistics.Win.UltraWinToolbars.ButtonTool menuPublishTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("mi_Profile_Publish");
		    Infragistics.Win.UltraWinToolbars.ButtonTool rootOpenTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("mi_Profile_Open");
		    Infragistics.Win.UltraWinToolbars.ButtonTool menuExportTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("mi_Profile_Export");
		    Infragistics.Win.UltraWinToolbars.ButtonTool menuMergeTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("mi_Profile_Merge");
		    Infragistics.Win.Appearance openAppearance = new Infragistics.Win.Appearance();
		    Infragistics.Win.Appearance newAppearance = new Infragistics.Win.Appearance();
		    Infragistics.Win.UltraWinToolbars.ButtonTool rootSaveTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("mi_Profile_Save");
		    Infragistics.Win.Appearance saveAppearance = new Infragistics.Win.Appearance();
		    Infragistics.Win.UltraWinToolbars.ButtonTool rootPublishTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("mi_Profile_Publish");
		    Infragistics.Win.Appearance saveAsAppearance = new Infragistics.Win.Appearance();
		    Infragistics.Win.Appearance addAppearance = new Infragistics.Win.Appearance();
		    Infragistics.Win.Appearance deleteAppearance = new Infragistics.Win.Appearance();
		    Infragistics.Win.Appearance copyAppearance = new Infragistics.Win.Appearance();
		    Infragistics.Win.UltraWinToolbars.ButtonTool rootExportTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("mi_Profile_Export");
		    Infragistics.Win.UltraWinToolbars.ButtonTool rootMergeTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("mi_Profile_Merge");

		    this.cancelButton = new Infragistics.Win.Misc.UltraButton();
		    this.deleteRuleButton = new Infragistics.Win.Misc.UltraButton();
		    this.addRuleButton = new Infragistics.Win.Misc.UltraButton();
		    this.scopesDropDown = new Infragistics.Win.Misc.UltraDropDownButton();
		    this.targetsDropDown = new Infragistics.Win.Misc.UltraDropDownButton();
		    this.scopesPopupContainer = new Infragistics.Win.Misc.UltraPopupControlContainer();
		    this.targetsPopupContainer = new Infragistics.Win.Misc.UltraPopupControlContainer();
		    this.targetsLabel = new System.Windows.Forms.Label();
		    this.scopesLabel = new System.Windows.Forms.Label();
		    this.propertiesLabel = new System.Windows.Forms.Label();
		    this.propertyGrid = new System.Windows.Forms.PropertyGrid();
		    this.targetsCheckTree = new RuleTargetsCheckTreeEx();
		    this.severityCombo = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
		    this.profileDescriptionTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
		    this.filterTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
		    this.severityLabel = new System.Windows.Forms.Label();
		    this.descriptionLabel = new System.Windows.Forms.Label();
		    this.nameLabel = new System.Windows.Forms.Label();
		    this.scopesCheckList = new RuleScopesCheckListEx();
		    this.captionBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
		    this.ruleCategoryTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
		    this.nameTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
		    this.descriptionTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
		    this.ruleDescriptionLabel = new System.Windows.Forms.Label();
		    this.ruleCategoryLabel = new System.Windows.Forms.Label();
		    this.ruleNameLabel = new System.Windows.Forms.Label();
		    this.idBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
		    this.modifiedDateBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
		    this.ruleLinkTextLabel = new System.Windows.Forms.Label();
		    this.assemblyBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
		    this.ruleNotesLabel = new System.Windows.Forms.Label();
		    this.helpLink = new System.Windows.Forms.LinkLabel();
		    this.ruleLinkLabel = new System.Windows.Forms.Label();
		    this.autoCorrectBox = new System.Windows.Forms.TextBox();
		    this.filterLabel = new System.Windows.Forms.Label();
		    this.emailBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
		    this.ruleVersionLabel = new System.Windows.Forms.Label();
		    this.authorBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
		    this.ruleAuthorLabel = new System.Windows.Forms.Label();
		    this.languagesBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
		    this.ruleSourceLabel = new System.Windows.Forms.Label();
		    this.categoryBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
		    this.ruleIdLabel = new System.Windows.Forms.Label();
		    this.toolbarsManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
		    this.mainPanel = new System.Windows.Forms.Panel();
		    this.leftPanel = new System.Windows.Forms.Panel();
		    this.treePanel = new System.Windows.Forms.Panel();
		    this.splitter = new System.Windows.Forms.Splitter();
		    this.rightPanel = new System.Windows.Forms.Panel();
		    this.profileDetailsPanel = new System.Windows.Forms.Panel();
		    this.ruleDetailsPanel = new System.Windows.Forms.Panel();
		    this.profileLabel = new System.Windows.Forms.Label();
		    this.infoLabel = new System.Windows.Forms.Label();
		    this.profileTree = new TalreLio.CodeItRight.Gui.FlatTreeView();
		    this.imageList2 = new System.Windows.Forms.ImageList(this.components);
		    this.imageList = new System.Windows.Forms.ImageList(this.components);
		    this.statusBar = new TalreLio.CodeItRight.Gui.FlatStatusBar();
		    this.dockAreaTop = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
		    this.dockAreaBottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
		    this.dockAreaLeft = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
		    this.dockAreaRight = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
		    this.errorProvider = new System.Windows.Forms.ErrorProvider();
		    this.editorTabs.SuspendLayout();
		    this.generalTabPage.SuspendLayout();
		    this.rulesTabPage.SuspendLayout();
		    this.targetsTabPage.SuspendLayout();
		    this.popupDialog.SuspendLayout();
		    ((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).BeginInit();
		    ((System.ComponentModel.ISupportInitialize)(this.helpBrowser)).BeginInit();
		    this.mainPanel.SuspendLayout();
		    this.leftPanel.SuspendLayout();
		    this.ruleDetailsPanel.SuspendLayout();
		    this.profileDetailsPanel.SuspendLayout();
		    this.treePanel.SuspendLayout();
		    this.rightPanel.SuspendLayout();
		    this.SuspendLayout();
		    // 
		    // helpBrowser
		    // 
		    this.helpBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
		    this.helpBrowser.Enabled = true;
		    this.helpBrowser.Location = new System.Drawing.Point(0, 32);
		    this.helpBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("webBrowser.OcxState")));
		    this.helpBrowser.Size = new System.Drawing.Size(368, 392);
		    this.helpBrowser.TabIndex = 2;
		    // 
		    // imageListTabs
		    // 
		    this.imageListTabs.ImageSize = new System.Drawing.Size(16, 16);
		    this.imageListTabs.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("MainImageList.ImageStream")));
		    this.imageListTabs.TransparentColor = System.Drawing.Color.Magenta;
		    // 
		    // addRuleButton
		    // 
		    this.addRuleButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
		    this.addRuleButton.BackColor = System.Drawing.Color.Transparent;
		    this.addRuleButton.Location = new System.Drawing.Point(119, 7);
		    this.addRuleButton.Name = "EditRuleButton";
		    this.addRuleButton.Size = new System.Drawing.Size(72, 25);
		    this.addRuleButton.TabIndex = 14;
		    this.addRuleButton.Text = "&Edit";
		    this.addRuleButton.Click += new System.EventHandler(this.OnTreeNodeSelected);
		    // 
		    // deleteRuleButton
		    // 
		    this.deleteRuleButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
		    this.deleteRuleButton.BackColor = System.Drawing.Color.Transparent;
		    this.deleteRuleButton.Location = new System.Drawing.Point(199, 7);
		    this.deleteRuleButton.Name = "SaveRuleButton";
		    this.deleteRuleButton.Size = new System.Drawing.Size(72, 25);
		    this.deleteRuleButton.TabIndex = 15;
		    this.deleteRuleButton.Text = "&Save";
		    this.deleteRuleButton.Click += new System.EventHandler(this.UpdateRuleInfo);
		    // 
		    // cancelButton
		    // 
		    this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
		    this.cancelButton.BackColor = System.Drawing.Color.Transparent;
		    this.cancelButton.Location = new System.Drawing.Point(279, 7);
		    this.cancelButton.Name = "CancelRuleButton";
		    this.cancelButton.Size = new System.Drawing.Size(72, 25);
		    this.cancelButton.TabIndex = 16;
		    this.cancelButton.Text = "&Cancel";
		    this.cancelButton.Click += new System.EventHandler(this.OnRuleRenameCommitted);
		    this.toolTip.SetToolTip(this.addRuleButton, "Edit Rule");
		    this.toolTip.SetToolTip(this.deleteRuleButton, "Save Rule");
		    this.toolTip.SetToolTip(this.cancelButton, "Cancel Editing");
		    this.toolTip.SetToolTip(this.scopesDropDown, "Select Scope");
		    this.toolTip.SetToolTip(this.targetsDropDown, "Select Targets");
		    this.toolTip.SetToolTip(this.okButton, "Collapse All");
		    this.toolTip.SetToolTip(this.cancelButton2, "Expand All");
		    // 
		    // nameLabel
		    // 
		    this.nameLabel.AutoSize = true;
		    this.nameLabel.BackColor = System.Drawing.Color.Transparent;
		    this.nameLabel.Location = new System.Drawing.Point(8, 40);
		    this.nameLabel.Name = "NameLabel";
		    this.nameLabel.Size = new System.Drawing.Size(64, 21);
		    this.nameLabel.TabIndex = 1;
		    this.nameLabel.Text = "&Name:";
		    // 
		    // filterTextBox
		    // 
		    this.filterTextBox.Location = new System.Drawing.Point(120, 40);
		    this.filterTextBox.TextBox.MaxLength = 200;
		    this.filterTextBox.Name = "NameFlatTextBox";
		    this.filterTextBox.Size = new System.Drawing.Size(432, 22);
		    this.filterTextBox.TabIndex = 0;
		    this.filterTextBox.TextBox.Text = "";
		    this.filterTextBox.TextBox.Multiline = false;
		    this.filterTextBox.TextBox.TextChanged += new System.EventHandler(this.OnRuleNameChanged);
		    this.errorProvider.SetIconAlignment(this.filterTextBox, System.Windows.Forms.ErrorIconAlignment.MiddleLeft);
		    // 
		    // descriptionLabel
		    // 
		    this.descriptionLabel.BackColor = System.Drawing.Color.Transparent;
		    this.descriptionLabel.AutoSize = true;
		    this.descriptionLabel.Location = new System.Drawing.Point(8, 68);
		    this.descriptionLabel.Name = "TitleLabel";
		    this.descriptionLabel.Size = new System.Drawing.Size(432, 21);
		    this.descriptionLabel.TabIndex = 2;
		    this.descriptionLabel.Text = "&Title:";
		    // 
		    // profileDescriptionTextBox
		    // 
		    this.profileDescriptionTextBox.Location = new System.Drawing.Point(120, 68);
		    this.profileDescriptionTextBox.Name = "TitleTextBox";
		    this.profileDescriptionTextBox.Size = new System.Drawing.Size(432, 22);
		    this.profileDescriptionTextBox.TabIndex = 1;
		    this.profileDescriptionTextBox.TextBox.Text = "";
		    this.profileDescriptionTextBox.TextBox.TextChanged += new System.EventHandler(this.OnRuleNameChanged);
		    this.errorProvider.SetIconAlignment(this.profileDescriptionTextBox, System.Windows.Forms.ErrorIconAlignment.MiddleLeft);
		    // 
		    // severityLabel
		    // 
		    this.severityLabel.AutoSize = true;
		    this.severityLabel.BackColor = System.Drawing.Color.Transparent;
		    this.severityLabel.Location = new System.Drawing.Point(8, 96);
		    this.severityLabel.Name = "SeverityLabel";
		    this.severityLabel.Size = new System.Drawing.Size(64, 21);
		    this.severityLabel.TabIndex = 3;
		    this.severityLabel.Text = "&Severity:";
		    // 
		    // severityCombo
		    // 
		    this.severityCombo.DropDownStyle = Infragistics.Win.DropDownStyle.DropDown;
		    this.severityCombo.Location = new System.Drawing.Point(120, 96);
		    this.severityCombo.Name = "SeverityUltraComboEditor";
		    this.severityCombo.Size = new System.Drawing.Size(162, 21);
		    this.severityCombo.TabIndex = 2;
		    this.severityCombo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
		    this.severityCombo.ValueChanged += new System.EventHandler(this.OnRuleNameChanged);
		    this.severityCombo.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Default;
		    // 
		    // scopesLabel
		    // 
		    this.scopesLabel.AutoSize = true;
		    this.scopesLabel.BackColor = System.Drawing.Color.Transparent;
		    this.scopesLabel.Location = new System.Drawing.Point(8, 125);
		    this.scopesLabel.Name = "ScopeLabel";
		    this.scopesLabel.Size = new System.Drawing.Size(432, 21);
		    this.scopesLabel.TabIndex = 3;
		    this.scopesLabel.Text = "S&cope:";
		    // 
		    // nameTextBox
		    // 
		    this.nameTextBox.Location = new System.Drawing.Point(120, 125);
		    this.nameTextBox.TextBox.MaxLength = 200;
		    this.nameTextBox.Name = "ScopeTextBox";
		    this.nameTextBox.TextBox.ReadOnly = true;
		    this.nameTextBox.Size = new System.Drawing.Size(382, 33);
		    this.nameTextBox.TabIndex = 4;
		    this.nameTextBox.TextBox.Text = "";
		    this.nameTextBox.TextBox.Multiline = true;
		    this.nameTextBox.TextBox.WordWrap = true;
		    this.nameTextBox.TextBox.DoubleClick += new System.EventHandler(this.OnDetailsPanelShown);
		    // 
		    // scopesDropDown
		    // 
		    this.scopesDropDown.Style = Infragistics.Win.Misc.SplitButtonDisplayStyle.DropDownButtonOnly;
		    this.scopesDropDown.Location = new System.Drawing.Point(507, 125);
		    this.scopesDropDown.AccessibleName = "ScopesCheckList";
		    this.scopesDropDown.PopupItem = this.scopesPopupContainer;
		    this.scopesDropDown.UseOsThemes = Infragistics.Win.DefaultableBoolean.True;
		    this.scopesDropDown.Name = "ScopeButton";
		    this.scopesDropDown.Size = new System.Drawing.Size(45, 20);
		    this.scopesDropDown.UseAppStyling = false;
		    this.scopesDropDown.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Button3D;
		    this.scopesDropDown.TabIndex = 5;
		    this.scopesDropDown.Text = "...";
		    // 
		    // scopesPopupContainer
		    // 
		    this.scopesPopupContainer.PopupControl = this.scopesCheckList;
		    this.scopesPopupContainer.Opened += new System.EventHandler(this.OnPropertyValueChanged);
		    this.scopesPopupContainer.Opening += new System.ComponentModel.CancelEventHandler(this.OnEditorClosing);
		    this.scopesPopupContainer.Closed += new System.EventHandler(this.OnConfigurableValueChecked);
		    // 
		    // scopesCheckList
		    // 
		    this.scopesCheckList.AutoSize = true;
		    this.scopesCheckList.Enabled = true;
		    this.scopesCheckList.Location = new System.Drawing.Point(100, 125);
		    this.scopesCheckList.Name = "chklistScopes";
		    this.scopesCheckList.Size = new System.Drawing.Size(422, 132);
		    this.scopesCheckList.TabIndex = 6;
		    this.scopesCheckList.Value = TalreLio.CodeItRight.Sdk.Core.Rules.RuleScopes.Undefined;
		    this.scopesCheckList.ValueChanged += new System.EventHandler(this.OnRuleCategoryChanged);
		    this.scopesCheckList.ParentContainer = this.scopesPopupContainer;
		    // 
		    // targetsLabel
		    // 
		    this.targetsLabel.AutoSize = true;
		    this.targetsLabel.BackColor = System.Drawing.Color.Transparent;
		    this.targetsLabel.Location = new System.Drawing.Point(7, 166);
		    this.targetsLabel.Name = "TargetLabel";
		    this.targetsLabel.Size = new System.Drawing.Size(432, 21);
		    this.targetsLabel.TabIndex = 7;
		    this.targetsLabel.Text = "&Target:";
		    // 
		    // descriptionTextBox
		    // 
		    this.descriptionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
		    this.descriptionTextBox.Location = new System.Drawing.Point(120, 166);
		    this.descriptionTextBox.TextBox.MaxLength = 200;
		    this.descriptionTextBox.Name = "TargetTextBox";
		    this.descriptionTextBox.TextBox.ReadOnly = true;
		    this.descriptionTextBox.Size = new System.Drawing.Size(382, 33);
		    this.descriptionTextBox.TabIndex = 8;
		    this.descriptionTextBox.TextBox.Text = "";
		    this.descriptionTextBox.TextBox.Multiline = true;
		    this.descriptionTextBox.TextBox.WordWrap = true;
		    this.descriptionTextBox.TextBox.DoubleClick += new System.EventHandler(this.OnPreviewPanelShown);
		    // 
		    // targetsDropDown
		    // 
		    this.targetsDropDown.Style = Infragistics.Win.Misc.SplitButtonDisplayStyle.DropDownButtonOnly;
		    this.targetsDropDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
		    this.targetsDropDown.Location = new System.Drawing.Point(507, 166);
		    this.targetsDropDown.AccessibleName = "TargetCheckedTreeView";
		    this.targetsDropDown.PopupItem = this.targetsPopupContainer;
		    this.targetsDropDown.UseOsThemes = Infragistics.Win.DefaultableBoolean.True;
		    this.targetsDropDown.Name = "TargetButton";
		    this.targetsDropDown.Size = new System.Drawing.Size(45, 20);
		    this.targetsDropDown.UseAppStyling = false;
		    this.targetsDropDown.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Button3D;
		    this.targetsDropDown.TabIndex = 9;
		    this.targetsDropDown.Text = "...";
		    // 
		    // targetsPopupContainer
		    // 
		    this.targetsPopupContainer.PopupControl = this.targetsCheckTree;
		    this.targetsPopupContainer.Opened += new System.EventHandler(this.OnValueChanged);
		    this.targetsPopupContainer.Opening += new System.ComponentModel.CancelEventHandler(this.OnEditorValidating);
		    this.targetsPopupContainer.Closed += new System.EventHandler(this.ValidateSelection);
		    // 
		    // targetsCheckTree
		    // 
		    this.targetsCheckTree.Enabled = true;
		    this.targetsCheckTree.AvailableValues = TalreLio.CodeItRight.Sdk.Core.Rules.RuleTargets.None;
		    this.targetsCheckTree.BackColor = System.Drawing.SystemColors.Window;
		    this.targetsCheckTree.ForeColor = System.Drawing.SystemColors.WindowText;
		    this.targetsCheckTree.Location = new System.Drawing.Point(100, 193);
		    this.targetsCheckTree.Name = "TargetCheckedTreeView";
		    this.targetsCheckTree.Size = new System.Drawing.Size(400, 481);
		    this.targetsCheckTree.TabIndex = 10;
		    this.targetsCheckTree.Value = TalreLio.CodeItRight.Sdk.Core.Rules.RuleTargets.None;
		    this.targetsCheckTree.ValueChanged += new System.EventHandler(this.OnRuleScopeChanged);
		    this.targetsCheckTree.ParentContainer = this.targetsPopupContainer;
		    // 
		    // propertiesLabel
		    // 
		    this.propertiesLabel.AutoSize = true;
		    this.propertiesLabel.BackColor = System.Drawing.Color.Transparent;
		    this.propertiesLabel.Location = new System.Drawing.Point(8, 205);
		    this.propertiesLabel.Name = "UserSettingsLabel";
		    this.propertiesLabel.Size = new System.Drawing.Size(432, 21);
		    this.propertiesLabel.TabIndex = 9;
		    this.propertiesLabel.Text = "&Rule Properties:";
		    // 
		    // propertyGrid
		    // 
		    this.propertyGrid.CommandsVisibleIfAvailable = true;
		    this.propertyGrid.HelpVisible = true;
		    this.propertyGrid.LargeButtons = false;
		    this.propertyGrid.LineColor = System.Drawing.SystemColors.ScrollBar;
		    this.propertyGrid.Location = new System.Drawing.Point(120, 207);
		    this.propertyGrid.Name = "propgridRuleCustomProperties";
		    this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
		    this.propertyGrid.Size = new System.Drawing.Size(432, 156);
		    this.propertyGrid.TabIndex = 10;
		    this.propertyGrid.Text = "PropertyGrid";
		    this.propertyGrid.ToolbarVisible = false;
		    this.propertyGrid.ViewBackColor = System.Drawing.SystemColors.Window;
		    this.propertyGrid.ViewForeColor = System.Drawing.SystemColors.WindowText;
		    this.errorProvider.SetIconAlignment(this.propertyGrid, System.Windows.Forms.ErrorIconAlignment.MiddleLeft);
		    // 
		    // editorTabs
		    // 
		    this.editorTabs.Controls.Add(this.generalTabPage);
		    this.editorTabs.Controls.Add(this.rulesTabPage);
		    this.editorTabs.Controls.Add(this.targetsTabPage);
		    this.editorTabs.Location = new System.Drawing.Point(16, 16);
		    this.editorTabs.Name = "MainTabControl";
		    this.editorTabs.SelectedIndex = 0;
		    this.editorTabs.Size = new System.Drawing.Size(256, 232);
		    this.editorTabs.TabIndex = 0;
		    this.editorTabs.SelectedIndexChanged += new System.EventHandler(this.OnRuleHelpRequested);
		    // 
		    // generalTabPage
		    // 
		    this.generalTabPage.Location = new System.Drawing.Point(4, 22);
		    this.generalTabPage.Name = "PropertiesTabPage";
		    this.generalTabPage.Size = new System.Drawing.Size(248, 206);
		    this.generalTabPage.TabIndex = 0;
		    this.generalTabPage.Text = "Properties";
		    this.generalTabPage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
		    this.generalTabPage.Controls.Add(this.cancelButton);
		    this.generalTabPage.Controls.Add(this.deleteRuleButton);
		    this.generalTabPage.Controls.Add(this.addRuleButton);
		    this.generalTabPage.Controls.Add(this.scopesDropDown);
		    this.generalTabPage.Controls.Add(this.targetsDropDown);
		    this.generalTabPage.Controls.Add(this.targetsLabel);
		    this.generalTabPage.Controls.Add(this.scopesLabel);
		    this.generalTabPage.Controls.Add(this.propertiesLabel);
		    this.generalTabPage.Controls.Add(this.propertyGrid);
		    this.generalTabPage.Controls.Add(this.severityCombo);
		    this.generalTabPage.Controls.Add(this.profileDescriptionTextBox);
		    this.generalTabPage.Controls.Add(this.filterTextBox);
		    this.generalTabPage.Controls.Add(this.severityLabel);
		    this.generalTabPage.Controls.Add(this.descriptionLabel);
		    this.generalTabPage.Controls.Add(this.nameLabel);
		    this.generalTabPage.Controls.Add(this.nameTextBox);
		    this.generalTabPage.Controls.Add(this.descriptionTextBox);
		    this.generalTabPage.Click += new System.EventHandler(this.OnRuleSelectionChanged);
		    // 
		    // ruleNameLabel
		    // 
		    this.ruleNameLabel.Location = new System.Drawing.Point(8, 20);
		    this.ruleNameLabel.Name = "IDLabel";
		    this.ruleNameLabel.Size = new System.Drawing.Size(80, 21);
		    this.ruleNameLabel.TabIndex = 1;
		    this.ruleNameLabel.Text = "&ID:";
		    // 
		    // idBox
		    // 
		    this.idBox.Location = new System.Drawing.Point(140, 18);
		    this.idBox.TextBox.MaxLength = 200;
		    this.idBox.Name = "IDTextBox";
		    this.idBox.TextBox.ReadOnly = true;
		    this.idBox.Size = new System.Drawing.Size(432, 22);
		    this.idBox.TabIndex = 2;
		    this.idBox.TextBox.Text = "";
		    this.idBox.TextBox.Multiline = false;
		    // 
		    // ruleDescriptionLabel
		    // 
		    this.ruleDescriptionLabel.AutoSize = true;
		    this.ruleDescriptionLabel.Location = new System.Drawing.Point(8, 48);
		    this.ruleDescriptionLabel.Name = "RuleTitleLabel";
		    this.ruleDescriptionLabel.Size = new System.Drawing.Size(80, 21);
		    this.ruleDescriptionLabel.TabIndex = 3;
		    this.ruleDescriptionLabel.Text = "&Title:";
		    // 
		    // captionBox
		    // 
		    this.captionBox.Location = new System.Drawing.Point(140, 46);
		    this.captionBox.TextBox.MaxLength = 200;
		    this.captionBox.Name = "RuleTitleTextBox";
		    this.captionBox.TextBox.ReadOnly = true;
		    this.captionBox.Size = new System.Drawing.Size(432, 22);
		    this.captionBox.TabIndex = 4;
		    this.captionBox.TextBox.Text = "";
		    this.captionBox.TextBox.Multiline = false;
		    // 
		    // ruleCategoryLabel
		    // 
		    this.ruleCategoryLabel.AutoSize = true;
		    this.ruleCategoryLabel.Location = new System.Drawing.Point(8, 76);
		    this.ruleCategoryLabel.Name = "ClassNameLabel";
		    this.ruleCategoryLabel.Size = new System.Drawing.Size(80, 21);
		    this.ruleCategoryLabel.TabIndex = 5;
		    this.ruleCategoryLabel.Text = "&Class Name:";
		    // 
		    // ruleCategoryTextBox
		    // 
		    this.ruleCategoryTextBox.Location = new System.Drawing.Point(140, 74);
		    this.ruleCategoryTextBox.TextBox.MaxLength = 200;
		    this.ruleCategoryTextBox.Name = "ClassNameTextBox";
		    this.ruleCategoryTextBox.TextBox.ReadOnly = true;
		    this.ruleCategoryTextBox.Size = new System.Drawing.Size(432, 22);
		    this.ruleCategoryTextBox.TabIndex = 6;
		    this.ruleCategoryTextBox.TextBox.Text = "";
		    this.ruleCategoryTextBox.TextBox.Multiline = false;
		    // 
		    // ruleIdLabel
		    // 
		    this.ruleIdLabel.AutoSize = true;
		    this.ruleIdLabel.Location = new System.Drawing.Point(8, 104);
		    this.ruleIdLabel.Name = "CategoryLabel";
		    this.ruleIdLabel.Size = new System.Drawing.Size(80, 21);
		    this.ruleIdLabel.TabIndex = 7;
		    this.ruleIdLabel.Text = "Ca&tegory:";
		    // 
		    // categoryBox
		    // 
		    this.categoryBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
		    this.categoryBox.Location = new System.Drawing.Point(140, 102);
		    this.categoryBox.TextBox.MaxLength = 200;
		    this.categoryBox.Name = "CategoryTextBox";
		    this.categoryBox.TextBox.ReadOnly = true;
		    this.categoryBox.Size = new System.Drawing.Size(432, 22);
		    this.categoryBox.TabIndex = 8;
		    this.categoryBox.TextBox.Text = "";
		    this.categoryBox.TextBox.Multiline = false;
		    // 
		    // ruleSourceLabel
		    // 
		    this.ruleSourceLabel.AutoSize = true;
		    this.ruleSourceLabel.Location = new System.Drawing.Point(8, 132);
		    this.ruleSourceLabel.Name = "CategoryLabel";
		    this.ruleSourceLabel.Size = new System.Drawing.Size(80, 21);
		    this.ruleSourceLabel.TabIndex = 9;
		    this.ruleSourceLabel.Text = "Languages and &Markups:";
		    // 
		    // languagesBox
		    // 
		    this.languagesBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
		    this.languagesBox.Location = new System.Drawing.Point(140, 130);
		    this.languagesBox.TextBox.MaxLength = 200;
		    this.languagesBox.Name = "LanguagesTextBox";
		    this.languagesBox.TextBox.ReadOnly = true;
		    this.languagesBox.Size = new System.Drawing.Size(432, 22);
		    this.languagesBox.TabIndex = 10;
		    this.languagesBox.TextBox.Text = "";
		    this.languagesBox.TextBox.Multiline = false;
		    // 
		    // ruleAuthorLabel
		    // 
		    this.ruleAuthorLabel.AutoSize = true;
		    this.ruleAuthorLabel.Location = new System.Drawing.Point(8, 160);
		    this.ruleAuthorLabel.Name = "AuthorLabel";
		    this.ruleAuthorLabel.Size = new System.Drawing.Size(80, 21);
		    this.ruleAuthorLabel.TabIndex = 11;
		    this.ruleAuthorLabel.Text = "&Author:";
		    // 
		    // authorBox
		    // 
		    this.authorBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
		    this.authorBox.Location = new System.Drawing.Point(140, 158);
		    this.authorBox.TextBox.MaxLength = 200;
		    this.authorBox.Name = "AuthorTextBox";
		    this.authorBox.TextBox.ReadOnly = true;
		    this.authorBox.Size = new System.Drawing.Size(432, 22);
		    this.authorBox.TabIndex = 12;
		    this.authorBox.TextBox.Text = "";
		    this.authorBox.TextBox.Multiline = false;
		    // 
		    // ruleVersionLabel
		    // 
		    this.ruleVersionLabel.AutoSize = true;
		    this.ruleVersionLabel.Location = new System.Drawing.Point(8, 188);
		    this.ruleVersionLabel.Name = "EmailLabel";
		    this.ruleVersionLabel.Size = new System.Drawing.Size(80, 21);
		    this.ruleVersionLabel.TabIndex = 13;
		    this.ruleVersionLabel.Text = "&Email:";
		    // 
		    // emailBox
		    // 
		    this.emailBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
		    this.emailBox.Location = new System.Drawing.Point(140, 186);
		    this.emailBox.TextBox.MaxLength = 200;
		    this.emailBox.Name = "EmailTextBox";
		    this.emailBox.TextBox.ReadOnly = true;
		    this.emailBox.Size = new System.Drawing.Size(432, 22);
		    this.emailBox.TabIndex = 14;
		    this.emailBox.TextBox.Text = "";
		    this.emailBox.TextBox.Multiline = false;
		    // 
		    // ruleLinkTextLabel
		    // 
		    this.ruleLinkTextLabel.AutoSize = true;
		    this.ruleLinkTextLabel.Location = new System.Drawing.Point(8, 216);
		    this.ruleLinkTextLabel.Name = "ModificationDateLabel";
		    this.ruleLinkTextLabel.Size = new System.Drawing.Size(96, 21);
		    this.ruleLinkTextLabel.TabIndex = 15;
		    this.ruleLinkTextLabel.Text = "Modification &Date:";
		    // 
		    // modifiedDateBox
		    // 
		    this.modifiedDateBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
		    this.modifiedDateBox.Location = new System.Drawing.Point(140, 214);
		    this.modifiedDateBox.TextBox.MaxLength = 200;
		    this.modifiedDateBox.Name = "ModificationDateTextBox";
		    this.modifiedDateBox.TextBox.ReadOnly = true;
		    this.modifiedDateBox.Size = new System.Drawing.Size(432, 22);
		    this.modifiedDateBox.TabIndex = 16;
		    this.modifiedDateBox.TextBox.Text = "";
		    this.modifiedDateBox.TextBox.Multiline = false;
		    // 
		    // ruleNotesLabel
		    // 
		    this.ruleNotesLabel.AutoSize = true;
		    this.ruleNotesLabel.Location = new System.Drawing.Point(8, 244);
		    this.ruleNotesLabel.Name = "RuleAssemblyFileNameLabel";
		    this.ruleNotesLabel.Size = new System.Drawing.Size(96, 21);
		    this.ruleNotesLabel.TabIndex = 17;
		    this.ruleNotesLabel.Text = "&File Name:";
		    // 
		    // assemblyBox
		    // 
		    this.assemblyBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
		    this.assemblyBox.Location = new System.Drawing.Point(140, 242);
		    this.assemblyBox.TextBox.MaxLength = 200;
		    this.assemblyBox.Name = "RuleAssemblyFileNameTextBox";
		    this.assemblyBox.TextBox.ReadOnly = true;
		    this.assemblyBox.Size = new System.Drawing.Size(432, 22);
		    this.assemblyBox.TabIndex = 18;
		    this.assemblyBox.TextBox.Text = "";
		    this.assemblyBox.TextBox.Multiline = false;
		    // 
		    // ruleLinkLabel
		    // 
		    this.ruleLinkLabel.AutoSize = true;
		    this.ruleLinkLabel.Location = new System.Drawing.Point(8, 272);
		    this.ruleLinkLabel.Name = "UrlLabel";
		    this.ruleLinkLabel.Size = new System.Drawing.Size(80, 21);
		    this.ruleLinkLabel.TabIndex = 19;
		    this.ruleLinkLabel.Text = "Support &Url:";
		    // 
		    // helpLink
		    // 
		    this.helpLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
		    this.helpLink.Location = new System.Drawing.Point(140, 270);
		    this.helpLink.Name = "UrlLinkLabel";
		    this.helpLink.Size = new System.Drawing.Size(432, 21);
		    this.helpLink.TabIndex = 20;
		    this.helpLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnHelpLinkClicked);
		    // 
		    // autoCorrectBox
		    // 
		    this.autoCorrectBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
		    this.autoCorrectBox.Location = new System.Drawing.Point(8, 208);
		    this.autoCorrectBox.MaxLength = 0;
		    this.autoCorrectBox.WordWrap = true;
		    this.autoCorrectBox.Name = "textAutoCorrectionOptions";
		    this.autoCorrectBox.ReadOnly = true;
		    this.autoCorrectBox.Size = new System.Drawing.Size(430, 80);
		    this.autoCorrectBox.TabIndex = 17;
		    this.autoCorrectBox.Text = "";
		    this.autoCorrectBox.Visible = false;
		    // 
		    // filterLabel
		    // 
		    this.filterLabel.AutoSize = true;
		    this.filterLabel.Location = new System.Drawing.Point(8, 184);
		    this.filterLabel.Name = "labelAutoCorrectionOptions";
		    this.filterLabel.Size = new System.Drawing.Size(88, 21);
		    this.filterLabel.TabIndex = 18;
		    this.filterLabel.Text = "Auto Correction";
		    this.filterLabel.Visible = false;
		    // 
		    // rulesTabPage
		    // 
		    this.rulesTabPage.Location = new System.Drawing.Point(4, 22);
		    this.rulesTabPage.Name = "tabPage2";
		    this.rulesTabPage.Size = new System.Drawing.Size(248, 206);
		    this.rulesTabPage.TabIndex = 1;
		    this.rulesTabPage.Text = "Rule Info";
		    this.rulesTabPage.Controls.Add(this.idBox);
		    this.rulesTabPage.Controls.Add(this.ruleNameLabel);
		    this.rulesTabPage.Controls.Add(this.ruleCategoryTextBox);
		    this.rulesTabPage.Controls.Add(this.ruleCategoryLabel);
		    this.rulesTabPage.Controls.Add(this.ruleDescriptionLabel);
		    this.rulesTabPage.Controls.Add(this.captionBox);
		    this.rulesTabPage.Controls.Add(this.modifiedDateBox);
		    this.rulesTabPage.Controls.Add(this.ruleLinkTextLabel);
		    this.rulesTabPage.Controls.Add(this.assemblyBox);
		    this.rulesTabPage.Controls.Add(this.ruleNotesLabel);
		    this.rulesTabPage.Controls.Add(this.helpLink);
		    this.rulesTabPage.Controls.Add(this.ruleLinkLabel);
		    this.rulesTabPage.Controls.Add(this.emailBox);
		    this.rulesTabPage.Controls.Add(this.ruleVersionLabel);
		    this.rulesTabPage.Controls.Add(this.authorBox);
		    this.rulesTabPage.Controls.Add(this.ruleAuthorLabel);
		    this.rulesTabPage.Controls.Add(this.languagesBox);
		    this.rulesTabPage.Controls.Add(this.ruleSourceLabel);
		    this.rulesTabPage.Controls.Add(this.categoryBox);
		    this.rulesTabPage.Controls.Add(this.ruleIdLabel);
		    this.rulesTabPage.Click += new System.EventHandler(this.OnRuleSelectionChanged);
		    // 
		    // popupDialog
		    // 
		    this.popupDialog.Location = new System.Drawing.Point(456, 224);
		    this.popupDialog.Name = "pnlPopupControlContainer";
		    this.popupDialog.Size = new System.Drawing.Size(250, 580);
		    this.popupDialog.TabIndex = 28;
		    // 
		    // targetsTabPage
		    // 
		    this.targetsTabPage.Location = new System.Drawing.Point(4, 22);
		    this.targetsTabPage.Name = "tabPage3";
		    this.targetsTabPage.Size = new System.Drawing.Size(248, 206);
		    this.targetsTabPage.TabIndex = 2;
		    this.targetsTabPage.Text = "Rule Help";
		    this.targetsTabPage.Controls.Add(this.helpBrowser);
		    // 
		    // toolbarsManager
		    // 
		    this.toolbarsManager.DesignerFlags = 1;
		    this.toolbarsManager.DockWithinContainer = this;
		    this.toolbarsManager.ShowFullMenusDelay = 500;
		    this.toolbarsManager.ShowQuickCustomizeButton = false;
		    this.toolbarsManager.ShowShortcutsInToolTips = true;
		    this.toolbarsManager.RuntimeCustomizationOptions = Infragistics.Win.UltraWinToolbars.RuntimeCustomizationOptions.None;
		    this.toolbarsManager.ShowToolTips = true;
		    this.toolbarsManager.DrawFilter = new ProfilesEditorForm.FilterLabelDrawFilter();
		    profileToolbar.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
		        profileOpenTool,
		        profileSaveTool});
		    this.BuildRuleMenuWithOptions("dd_Profile", " Profile", new object[][] {
		        new object[] { "mi_Profile_New", "&New", "New Profile...", newAppearance, Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText },
		        new object[] { "ddmi_Profile_Open", "&Open...", "Open Profile...", openAppearance, Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText },
		        new object[] { "ddmi_Profile_Save", "&Save...", "Save Profile", saveAppearance, Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText },
		        new object[] { "mi_Profile_Save_As", "Save &As...", "Save Profile As...", saveAsAppearance, Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText }},
		        this.toolbarsManager, profileToolbar);
		    this.BuildRuleMenuWithOptions("dd_Rule", " Rule", new object[][] {
		        new object[] { "mi_Rule_Add", "&Add...", "Add Rule...", addAppearance, Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText },
		        new object[] { "mi_Rule_Copy", "&Copy...", "Copy Rule...", copyAppearance, Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText },
		        new object[] { "mi_Rule_Delete", "&Delete...", "Delete Rule...", deleteAppearance, Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText }},
		        this.toolbarsManager, profileToolbar);
		    profileToolbar.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
		        profileExportTool,
		        profileMergeTool});
		    if (arrEAdmin != null && string.Compare(arrEAdmin, TalreLio.Core.Constants.Property.GetString(TalreLio.Core.Constants.Property.ArrEAdminValue), true, CultureInfo.InvariantCulture) == 0)
		    {
			    profileToolbar.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
			        profilePublishTool});
		    }
		    profileToolbar.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
		        this.ruleLabelTool,
		        this.profileLabelTool});
		    showRulesOptionSet.AllowAllUp = false;
		    profileToolbar.DockedColumn = 0;
		    profileToolbar.DockedRow = 0;
		    profileToolbar.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
		    profileToolbar.Text = "Profile";
		    profileToolbar.ShowInToolbarList = false;
		    filterToolbar.DockedColumn = 0;
		    filterToolbar.DockedRow = 2;
		    filterToolbar.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
		    filterToolbar.Text = "Filter";
		    filterToolbar.ShowInToolbarList = false;
		    filterToolbar.Settings.ToolSpacing = 5;
		    this.toolbarsManager.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
		        profileToolbar,
		        filterToolbar});
		    this.AddFilterPopup("Show Rules...", "MoreOptionsPopupControl", this.popupDialog, this.toolbarsManager, filterToolbar);
		    this.toolbarsManager.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
		        this.filterTotalNumberLabel,
		        this.filterSelectedLabel,
		        this.filterIdLabel,
		        this.filterNameLabel,
		        this.filterSeverityLabel,
		        this.filterScopeLabel,
		        this.authorLabelTool,
		        this.filterLanguageLabel});
		    filterToolbar.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
		        this.filterTotalNumberLabel,
		        this.filterSelectedLabel,
		        this.filterIdLabel,
		        this.filterNameLabel,
		        this.filterSeverityLabel,
		        this.filterScopeLabel,
		        this.authorLabelTool,
		        this.filterLanguageLabel});
		    profileMenu.SharedProps.Caption = "&Profile";
		    profileMenu.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
		        menuOpenTool,
		        menuSaveTool,
		        menuExportTool,
		        menuMergeTool});
		    if (arrEAdmin != null && string.Compare(arrEAdmin, TalreLio.Core.Constants.Property.GetString(TalreLio.Core.Constants.Property.ArrEAdminValue), true, CultureInfo.InvariantCulture) == 0)
		    {
			    profileMenu.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
			        menuPublishTool});
		    }
		    openAppearance.Image = this.imageListTabs.Images[1];
		    rootOpenTool.SharedProps.AppearancesSmall.Appearance = openAppearance;
		    rootOpenTool.SharedProps.Caption = "&Open...";
		    rootOpenTool.SharedProps.ToolTipText = "Open Profile...";
		    rootOpenTool.SharedProps.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageOnlyOnToolbars;
		    newAppearance.Image = this.imageListTabs.Images[0];
		    saveAppearance.Image = this.imageListTabs.Images[2];
		    rootSaveTool.SharedProps.AppearancesSmall.Appearance = saveAppearance;
		    rootSaveTool.SharedProps.Caption = "&Save";
		    rootSaveTool.SharedProps.ToolTipText = "Save Profile";
		    rootSaveTool.SharedProps.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageOnlyOnToolbars;
		    saveAsAppearance.Image = this.imageListTabs.Images[3];
		    rootExportTool.SharedProps.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText;
		    rootExportTool.SharedProps.AppearancesSmall.Appearance = (Infragistics.Win.Appearance)saveAsAppearance.Clone();
		    rootExportTool.SharedProps.AppearancesSmall.Appearance.Image = this.imageListTabs.Images[6];
		    rootExportTool.SharedProps.Caption = "&Generate Document...";
		    rootExportTool.SharedProps.ToolTipText = "Generate Guidelines document template based on this profile";
		    rootMergeTool.SharedProps.AppearancesSmall.Appearance.Image = Holders.ImageResources.MergeProfilesForm.ToBitmap();
		    rootMergeTool.SharedProps.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText;
		    rootMergeTool.SharedProps.Caption = "&Merge Profiles...";
		    rootMergeTool.SharedProps.ToolTipText = "Merge Profiles...";
		    rootPublishTool.SharedProps.AppearancesSmall.Appearance.Image = Holders.ImageResources.PublishImage;
		    rootPublishTool.SharedProps.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText;
		    rootPublishTool.SharedProps.Caption = "&Publish...";
		    rootPublishTool.SharedProps.ToolTipText = "Publish Profile...";
		    addAppearance.Image = this.imageListTabs.Images[4];
		    deleteAppearance.Image = this.imageListTabs.Images[5];
		    copyAppearance.Image = this.imageListTabs.Images[7];
		    this.toolbarsManager.OptionSets.Add(showRulesOptionSet);
		    this.toolbarsManager.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
		        profileMenu,
		        rootOpenTool,
		        rootSaveTool,
		        rootExportTool,
		        rootMergeTool});
		    if (arrEAdmin != null && string.Compare(arrEAdmin, TalreLio.Core.Constants.Property.GetString(TalreLio.Core.Constants.Property.ArrEAdminValue), true, CultureInfo.InvariantCulture) == 0)
		    {
			    this.toolbarsManager.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
			        rootPublishTool});
		    }
		    this.toolbarsManager.AfterToolDropdown += new Infragistics.Win.UltraWinToolbars.ToolDropdownEventHandler(this.ToolDropdownOpening);
		    this.toolbarsManager.AfterToolCloseup += new Infragistics.Win.UltraWinToolbars.ToolDropdownEventHandler(this.ToolDropdownClosed);
		    this.toolbarsManager.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.OnToolClick);
		    // 
		    // mainPanel
		    // 
		    this.mainPanel.Controls.Add(this.leftPanel);
		    this.mainPanel.Cursor = System.Windows.Forms.Cursors.Default;
		    this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
		    this.mainPanel.Location = new System.Drawing.Point(0, 71);
		    this.mainPanel.Name = "RuleProfilesEditorForm_Fill_Panel";
		    this.mainPanel.Size = new System.Drawing.Size(904, 635);
		    this.mainPanel.TabIndex = 0;
		    // 
		    // statusBar
		    // 
		    this.statusBar.Dock = System.Windows.Forms.DockStyle.Bottom;
		    this.statusBar.Name = "MainStatusBar";
		    this.statusBar.TabIndex = 0;
		    // 
		    // leftPanel
		    // 
		    this.leftPanel.Controls.Add(this.treePanel);
		    this.leftPanel.Controls.Add(this.splitter);
		    this.leftPanel.Controls.Add(this.rightPanel);
		    this.leftPanel.Controls.Add(this.statusBar);
		    this.leftPanel.Dock = System.Windows.Forms.DockStyle.Fill;
		    this.leftPanel.Location = new System.Drawing.Point(0, 0);
		    this.leftPanel.Name = "MainPanel";
		    this.leftPanel.Size = new System.Drawing.Size(904, 635);
		    this.leftPanel.TabIndex = 0;
		    // 
		    // infoLabel
		    // 
		    this.infoLabel.AutoSize = true;
		    this.infoLabel.ForeColor = System.Drawing.SystemColors.Window;
		    this.infoLabel.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
		    this.infoLabel.Location = new System.Drawing.Point(4, 3);
		    this.infoLabel.Name = "RightInfoLabel";
		    this.infoLabel.Size = new System.Drawing.Size(80, 21);
		    this.infoLabel.TabIndex = 19;
		    this.infoLabel.Tag = "Rule: {0}";
		    // 
		    // ruleDetailsPanel
		    // 
		    this.ruleDetailsPanel.Controls.Add(this.infoLabel);
		    this.ruleDetailsPanel.Location = new System.Drawing.Point(0, 0);
		    this.ruleDetailsPanel.BackColor = System.Drawing.SystemColors.ActiveCaption;
		    this.ruleDetailsPanel.Name = "RightInfoPanel";
		    this.ruleDetailsPanel.Size = new System.Drawing.Size(450, 25);
		    this.ruleDetailsPanel.TabIndex = 0;
		    // 
		    // treePanel
		    // 
		    this.treePanel.Controls.Add(this.editorTabs);
		    this.treePanel.Controls.Add(this.ruleDetailsPanel);
		    this.treePanel.Dock = System.Windows.Forms.DockStyle.Fill;
		    this.treePanel.Location = new System.Drawing.Point(453, 0);
		    this.treePanel.Name = "RightPanel";
		    this.treePanel.Size = new System.Drawing.Size(451, 635);
		    this.treePanel.TabIndex = 2;
		    this.treePanel.Resize += new System.EventHandler(this.LayoutEditorControls);
		    // 
		    // splitter
		    // 
		    this.splitter.Location = new System.Drawing.Point(650, 0);
		    this.splitter.Name = "splitterVertical";
		    this.splitter.Size = new System.Drawing.Size(3, 635);
		    this.splitter.TabIndex = 1;
		    this.splitter.TabStop = false;
		    // 
		    // profileTree
		    // 
		    this.profileTree.TreeView.CheckBoxes = true;
		    this.profileTree.TreeView.FullRowSelect = true;
		    this.profileTree.TreeView.HideSelection = false;
		    this.profileTree.TreeView.ImageList = this.imageList2;
		    this.profileTree.TreeView.Location = new System.Drawing.Point(0, 0);
		    this.profileTree.Name = "RuleInstanceTreeView";
		    this.profileTree.Size = new System.Drawing.Size(580, 635);
		    this.profileTree.TreeView.Sorted = true;
		    this.profileTree.TabIndex = 0;
		    this.profileTree.TreeView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TreeViewMouseDown);
		    this.profileTree.TreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewAfterCheck);
		    this.profileTree.TreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewAfterSelect);
		    this.profileTree.TreeView.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.TreeViewBeforeSelect);
		    this.profileTree.TreeView.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.SetNodeNormalImage);
		    this.profileTree.TreeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.SetNodeSelectedImage);
		    this.profileTree.TreeView.DoubleClick += new System.EventHandler(this.ToggleSelectedNodeCheck);
		    // 
		    // profileLabel
		    // 
		    this.profileLabel.AutoSize = true;
		    this.profileLabel.ForeColor = System.Drawing.SystemColors.Window;
		    this.profileLabel.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
		    this.profileLabel.Location = new System.Drawing.Point(4, 3);
		    this.profileLabel.Name = "LeftInfoLabel";
		    this.profileLabel.Size = new System.Drawing.Size(80, 21);
		    this.profileLabel.TabIndex = 19;
		    this.profileLabel.Tag = "Profile: {0}";
		    // 
		    // profileDetailsPanel
		    // 
		    this.profileDetailsPanel.Controls.Add(this.profileLabel);
		    this.profileDetailsPanel.Controls.Add(this.helpLabel);
		    this.profileDetailsPanel.Controls.Add(this.okButton);
		    this.profileDetailsPanel.Controls.Add(this.cancelButton2);
		    this.profileDetailsPanel.Location = new System.Drawing.Point(0, 0);
		    this.profileDetailsPanel.BackColor = System.Drawing.SystemColors.ActiveCaption;
		    this.profileDetailsPanel.Name = "LeftInfoPanel";
		    this.profileDetailsPanel.Size = new System.Drawing.Size(450, 25);
		    this.profileDetailsPanel.TabIndex = 0;
		    // 
		    // helpLabel
		    // 
		    this.helpLabel.AutoSize = true;
		    this.helpLabel.BackColor = System.Drawing.Color.Transparent;
		    this.helpLabel.ForeColor = System.Drawing.SystemColors.Window;
		    this.helpLabel.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
		    this.helpLabel.Location = new System.Drawing.Point(199, 3);
		    this.helpLabel.Name = "RuleNumbersLabel";
		    this.helpLabel.Size = new System.Drawing.Size(50, 21);
		    this.helpLabel.TabIndex = 15;
		    // 
		    // okButton
		    // 
		    this.okButton.AutoSize = true;
		    this.okButton.AcceptsFocus = false;
		    this.okButton.BackColor = System.Drawing.Color.Transparent;
		    this.okButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Flat;
		    this.okButton.ImageList = this.imageListTabs;
		    this.okButton.Appearance.Image = 8;
		    this.okButton.Appearance.ImageVAlign = Infragistics.Win.VAlign.Middle;
		    this.okButton.Location = new System.Drawing.Point(199, 7);
		    this.okButton.Dock = System.Windows.Forms.DockStyle.Right;
		    this.okButton.Name = "CollapseAllButton";
		    this.okButton.Size = new System.Drawing.Size(16, 16);
		    this.okButton.TabIndex = 15;
		    this.okButton.UseAppStyling = false;
		    this.okButton.Click += new System.EventHandler(this.OnSaveClick);
		    // 
		    // cancelButton2
		    // 
		    this.cancelButton2.AutoSize = true;
		    this.cancelButton2.AcceptsFocus = false;
		    this.cancelButton2.BackColor = System.Drawing.Color.Transparent;
		    this.cancelButton2.Location = new System.Drawing.Point(199, 7);
		    this.cancelButton2.ImageList = this.imageListTabs;
		    this.cancelButton2.Appearance.Image = 9;
		    this.cancelButton2.Appearance.ImageVAlign = Infragistics.Win.VAlign.Middle;
		    this.cancelButton2.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Flat;
		    this.cancelButton2.Name = "ExpandAllButton";
		    this.cancelButton2.Dock = System.Windows.Forms.DockStyle.Right;
		    this.cancelButton2.Size = new System.Drawing.Size(16, 16);
		    this.cancelButton2.TabIndex = 15;
		    this.cancelButton2.UseAppStyling = false;
		    this.cancelButton2.Click += new System.EventHandler(this.OnRevertClick);
		    // 
		    // rightPanel
		    // 
		    this.rightPanel.Controls.Add(this.profileTree);
		    this.rightPanel.Controls.Add(this.profileDetailsPanel);
		    this.rightPanel.Dock = System.Windows.Forms.DockStyle.Left;
		    this.rightPanel.Location = new System.Drawing.Point(0, 0);
		    this.rightPanel.Name = "LeftPanel";
		    this.rightPanel.Size = new System.Drawing.Size(450, 635);
		    this.rightPanel.TabIndex = 0;
		    this.rightPanel.Resize += new System.EventHandler(this.LayoutTreeView);
		    // 
		    // imageList2
		    // 
		    this.imageList2.ImageSize = new System.Drawing.Size(16, 16);
		    this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("TreeViewImageList.ImageStream")));
		    this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
		    // 
		    // imageList
		    // 
		    this.imageList.ImageSize = new System.Drawing.Size(16, 16);
		    this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("SeverityImageList.ImageStream")));
		    this.imageList.TransparentColor = System.Drawing.Color.Magenta;
		    // 
		    // dockAreaTop
		    // 
		    this.dockAreaTop.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
		    this.dockAreaTop.BackColor = System.Drawing.SystemColors.Control;
		    this.dockAreaTop.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
		    this.dockAreaTop.ForeColor = System.Drawing.SystemColors.ControlText;
		    this.dockAreaTop.Location = new System.Drawing.Point(0, 71);
		    this.dockAreaTop.Name = "_RuleProfilesEditorForm_Toolbars_Dock_Area_Left";
		    this.dockAreaTop.Size = new System.Drawing.Size(0, 635);
		    this.dockAreaTop.ToolbarsManager = this.toolbarsManager;
		    // 
		    // dockAreaBottom
		    // 
		    this.dockAreaBottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
		    this.dockAreaBottom.BackColor = System.Drawing.SystemColors.Control;
		    this.dockAreaBottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
		    this.dockAreaBottom.ForeColor = System.Drawing.SystemColors.ControlText;
		    this.dockAreaBottom.Location = new System.Drawing.Point(904, 71);
		    this.dockAreaBottom.Name = "_RuleProfilesEditorForm_Toolbars_Dock_Area_Right";
		    this.dockAreaBottom.Size = new System.Drawing.Size(0, 635);
		    this.dockAreaBottom.ToolbarsManager = this.toolbarsManager;
		    // 
		    // dockAreaLeft
		    // 
		    this.dockAreaLeft.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
		    this.dockAreaLeft.BackColor = System.Drawing.SystemColors.Control;
		    this.dockAreaLeft.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
		    this.dockAreaLeft.ForeColor = System.Drawing.SystemColors.ControlText;
		    this.dockAreaLeft.Location = new System.Drawing.Point(0, 0);
		    this.dockAreaLeft.Name = "_RuleProfilesEditorForm_Toolbars_Dock_Area_Top";
		    this.dockAreaLeft.Size = new System.Drawing.Size(904, 71);
		    this.dockAreaLeft.ToolbarsManager = this.toolbarsManager;
		    // 
		    // dockAreaRight
		    // 
		    this.dockAreaRight.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
		    this.dockAreaRight.BackColor = System.Drawing.SystemColors.Control;
		    this.dockAreaRight.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
		    this.dockAreaRight.ForeColor = System.Drawing.SystemColors.ControlText;
		    this.dockAreaRight.Location = new System.Drawing.Point(0, 706);
		    this.dockAreaRight.Name = "_RuleProfilesEditorForm_Toolbars_Dock_Area_Bottom";
		    this.dockAreaRight.Size = new System.Drawing.Size(904, 0);
		    this.dockAreaRight.ToolbarsManager = this.toolbarsManager;
		    // 
		    // errorProvider
		    // 
		    this.errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
		    // 
		    // ProfilesEditorForm
		    // 
		    this.ClientSize = new System.Drawing.Size(1110, 600);
		    this.Controls.Add(this.mainPanel);
		    this.Controls.Add(this.dockAreaTop);
		    this.Controls.Add(this.dockAreaBottom);
		    this.Controls.Add(this.dockAreaLeft);
		    this.Controls.Add(this.dockAreaRight);
		    this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		    this.MinimumSize = new System.Drawing.Size(700, 540);
		    this.ShowInTaskbar = false;
		    this.Name = "RuleProfilesEditorForm";
		    this.Font = new System.Drawing.Font("Tahoma", 8.25F);
		    this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		    this.Text = "Profile Editor";
		    this.Load += new System.EventHandler(this.ShowTreeContextMenu);
		    this.Resize += new System.EventHandler(this.SaveWindowBounds);
		    this.Closing += new System.ComponentModel.CancelEventHandler(this.OnFormClosing);
		    this.Closed += new System.EventHandler(this.OnFormClosed);
		    this.Shown += new System.EventHandler(this.OnIdleScrollToTop);
		    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		    this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		    ((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).EndInit();
		    ((System.ComponentModel.ISupportInitialize)(this.helpBrowser)).EndInit();
		    this.mainPanel.ResumeLayout(false);
		    this.leftPanel.ResumeLayout(false);
		    this.editorTabs.ResumeLayout(false);
		    this.generalTabPage.ResumeLayout(false);
		    this.rulesTabPage.ResumeLayout(false);
		    this.targetsTabPage.ResumeLayout(false);
		    this.ruleDetailsPanel.ResumeLayout(false);
		    this.profileDetailsPanel.ResumeLayout(false);
		    this.treePanel.ResumeLayout(false);
		    this.rightPanel.ResumeLayout(false);
		    this.popupDialog.ResumeLayout(false);
		    this.ResumeLayout(false);
		}
	}
}

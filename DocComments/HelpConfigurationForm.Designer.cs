namespace DocComments
{
    internal partial class HelpConfigurationForm : System.Windows.Forms.Form
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.languageImageList = new System.Windows.Forms.ImageList(this.components);
            this.scopesLabel = new System.Windows.Forms.Label();
            this.imageFolderLabel = new System.Windows.Forms.Label();
            this.enableCheckBox = new System.Windows.Forms.CheckBox();
            this.firstIconBox = new System.Windows.Forms.PictureBox();
            this.configurationBox = new System.Windows.Forms.ComboBox();
            this.labelPrefix = new System.Windows.Forms.Label();
            this.patternComboBox = new System.Windows.Forms.ComboBox();
            this.browseOutputButton = new Infragistics.Win.Misc.UltraButton();
            this.browseImageButton = new Infragistics.Win.Misc.UltraButton();
            this.helpPathTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
            this.generalGroupBox = new System.Windows.Forms.GroupBox();
            this.chmFormatCheck = new System.Windows.Forms.CheckBox();
            this.methodScopeCheckBox = new System.Windows.Forms.CheckBox();
            this.helpViewerCheckBox = new System.Windows.Forms.CheckBox();
            this.eventScopeCheckBox = new System.Windows.Forms.CheckBox();
            this.codeSampleCheckBox = new System.Windows.Forms.CheckBox();
            this.codeSampleIconPictureBox = new System.Windows.Forms.PictureBox();
            this.openHelpButton = new Infragistics.Win.Misc.UltraButton();
            this.loadButton = new Infragistics.Win.Misc.UltraButton();
            this.selectTagsButton = new Infragistics.Win.Misc.UltraButton();
            this.tagsHeaderLabel = new System.Windows.Forms.Label();
            this.projectListView = new TalreLio.CodeItRight.Gui.FlatListView();
            this.primaryImageLink = new TalreLio.GhostDoc.Gui.ImageLink();
            this.benefitsImageLink = new TalreLio.GhostDoc.Gui.ImageLink();
            this.advancedGroupBox = new System.Windows.Forms.GroupBox();
            this.includeCheckBox = new System.Windows.Forms.CheckBox();
            this.examplesCheckBox = new System.Windows.Forms.CheckBox();
            this.scopePropertiesCheck = new System.Windows.Forms.CheckBox();
            this.linkCheckBox = new System.Windows.Forms.CheckBox();
            this.scopeEventsCheck = new System.Windows.Forms.CheckBox();
            this.codeCheckBox = new System.Windows.Forms.CheckBox();
            this.notesCheckBox = new System.Windows.Forms.CheckBox();
            this.imageFolderTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
            this.contentIconBox = new System.Windows.Forms.PictureBox();
            this.imageFolderHintLabel = new System.Windows.Forms.Label();
            this.outputFolderTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
            this.outputFolderLabel = new System.Windows.Forms.Label();
            this.sampleTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
            this.sampleIconPictureBox = new System.Windows.Forms.PictureBox();
            this.outputIconPictureBox = new System.Windows.Forms.PictureBox();
            this.noticeLabel = new System.Windows.Forms.Label();
            this.formatTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
            this.formatIconPictureBox = new System.Windows.Forms.PictureBox();
            this.formatButton = new Infragistics.Win.Misc.UltraButton();
            this.superTooltip = new DevComponents.DotNetBar.SuperTooltip();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.formatLabel = new System.Windows.Forms.Label();
            this.codeLanguageCSharpCheck = new System.Windows.Forms.CheckBox();
            this.codeLanguageVisualBasicCheck = new System.Windows.Forms.CheckBox();
            this.chmCheckBox = new System.Windows.Forms.CheckBox();
            this.languageLabel = new System.Windows.Forms.Label();
            this.languageComboBox = new System.Windows.Forms.ComboBox();
            this.codeLabel = new System.Windows.Forms.Label();
            this.codeComboBox = new System.Windows.Forms.ComboBox();
            this.configurationBox.SuspendLayout();
            this.browseOutputButton.SuspendLayout();
            this.browseImageButton.SuspendLayout();
            this.helpPathTextBox.SuspendLayout();
            this.openHelpButton.SuspendLayout();
            this.enableCheckBox.SuspendLayout();
            this.optionsPanel = new System.Windows.Forms.Panel();
            this.proLabel = new System.Windows.Forms.Label();
            this.helpLinkLabel = new System.Windows.Forms.LinkLabel();
            this.advancedGroupBox.SuspendLayout();
            this.SuspendLayout();

            this.scopesLabel.Location = new System.Drawing.Point(10, 10);
            this.scopesLabel.Name = "HelpConfigurationLabel";
            this.scopesLabel.Size = new System.Drawing.Size(318, 20);
            this.scopesLabel.TabIndex = 1;
            this.scopesLabel.Text = "Help &Configuration:";

            this.configurationBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.configurationBox.FormattingEnabled = false;
            this.configurationBox.Location = new System.Drawing.Point(10, 32);
            this.configurationBox.Name = "HelpConfigurationComboBox";
            this.configurationBox.Size = new System.Drawing.Size(228, 30);
            this.configurationBox.TabIndex = 2;
            this.configurationBox.SelectedIndexChanged += new System.EventHandler(this.OnDefaultsClicked);

            this.browseOutputButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.browseOutputButton.Location = new System.Drawing.Point(242, 31);
            this.browseOutputButton.Name = "HelpConfigurationSaveAsButton";
            this.browseOutputButton.Size = new System.Drawing.Size(74, 23);
            this.browseOutputButton.TabIndex = 3;
            this.browseOutputButton.Text = "Save &As...";
            this.browseOutputButton.Click += new System.EventHandler(this.OnFormLoad);

            this.browseImageButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.browseImageButton.Location = new System.Drawing.Point(320, 31);
            this.browseImageButton.Name = "HelpConfigurationDeleteButton";
            this.browseImageButton.Size = new System.Drawing.Size(74, 23);
            this.browseImageButton.TabIndex = 4;
            this.browseImageButton.Text = "&Delete...";
            this.browseImageButton.Click += new System.EventHandler(this.OnRemoveConfigurationClicked);

            this.imageFolderLabel.AutoSize = true;
            this.imageFolderLabel.Location = new System.Drawing.Point(410, 10);
            this.imageFolderLabel.Name = "HelpFileOutputFolderLabel";
            this.imageFolderLabel.Size = new System.Drawing.Size(250, 22);
            this.imageFolderLabel.TabIndex = 5;
            this.imageFolderLabel.Text = "&Output path:";

            this.helpPathTextBox.TextBox.BackColor = System.Drawing.SystemColors.Window;
            this.helpPathTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.helpPathTextBox.Location = new System.Drawing.Point(408, 32);
            this.helpPathTextBox.Name = "HelpFileTextBox";
            this.helpPathTextBox.Size = new System.Drawing.Size(240, 22);
            this.helpPathTextBox.TabIndex = 6;
            this.helpPathTextBox.TextBox.TextChanged += new System.EventHandler(this.OnFormClosing);

            this.generalGroupBox.Controls.Add(this.chmFormatCheck);
            this.generalGroupBox.Controls.Add(this.methodScopeCheckBox);
            this.generalGroupBox.Controls.Add(this.helpViewerCheckBox);
            this.generalGroupBox.Controls.Add(this.eventScopeCheckBox);
            this.generalGroupBox.Controls.Add(this.codeSampleCheckBox);
            this.generalGroupBox.Controls.Add(this.codeSampleIconPictureBox);
            this.generalGroupBox.Controls.Add(this.labelPrefix);
            this.generalGroupBox.Controls.Add(this.patternComboBox);
            this.generalGroupBox.Location = new System.Drawing.Point(10, 88);
            this.generalGroupBox.Name = "HelpFileFormatGroupBox";
            this.generalGroupBox.Size = new System.Drawing.Size(808, 52);
            this.generalGroupBox.TabIndex = 9;
            this.generalGroupBox.Text = "Documentation &Formats:";

            this.chmFormatCheck.Location = new System.Drawing.Point(10, 20);
            this.chmFormatCheck.Name = "HelpFileFormatHtmlHelpCheckBox";
            this.chmFormatCheck.Size = new System.Drawing.Size(170, 22);
            this.chmFormatCheck.TabIndex = 9;
            this.chmFormatCheck.Text = "HTML Help &1 (*.CHM file)";
            this.chmFormatCheck.UseVisualStyleBackColor = true;
            this.chmFormatCheck.CheckedChanged += new System.EventHandler(this.OnFormatCheckedChanged);

            this.methodScopeCheckBox.Location = new System.Drawing.Point(200, 20);
            this.methodScopeCheckBox.Name = "HelpFileFormatMSHelp2CheckBox";
            this.methodScopeCheckBox.Size = new System.Drawing.Size(170, 22);
            this.methodScopeCheckBox.TabIndex = 10;
            this.methodScopeCheckBox.Text = "MS Help &2";
            this.methodScopeCheckBox.UseVisualStyleBackColor = false;
            this.methodScopeCheckBox.CheckedChanged += new System.EventHandler(this.OnTagsTextChanged);

            this.helpViewerCheckBox.Location = new System.Drawing.Point(290, 20);
            this.helpViewerCheckBox.Name = "HelpFileFormatMSHelpViewerCheckBox";
            this.helpViewerCheckBox.Size = new System.Drawing.Size(170, 22);
            this.helpViewerCheckBox.TabIndex = 11;
            this.helpViewerCheckBox.Text = "MS Help &Viewer";
            this.helpViewerCheckBox.UseVisualStyleBackColor = false;
            this.helpViewerCheckBox.CheckedChanged += new System.EventHandler(this.OnOutputFolderTextChanged);

            this.eventScopeCheckBox.Location = new System.Drawing.Point(580, 20);
            this.eventScopeCheckBox.Name = "HelpFileFormatWebsiteCheckBox";
            this.eventScopeCheckBox.Size = new System.Drawing.Size(170, 22);
            this.eventScopeCheckBox.TabIndex = 12;
            this.eventScopeCheckBox.Text = "&Website";
            this.eventScopeCheckBox.UseVisualStyleBackColor = false;
            this.eventScopeCheckBox.CheckedChanged += new System.EventHandler(this.OnImageFolderTextChanged);

            this.codeSampleCheckBox.Location = new System.Drawing.Point(580, 20);
            this.codeSampleCheckBox.Name = "HelpFileFormatUseModernUrls";
            this.codeSampleCheckBox.Size = new System.Drawing.Size(170, 22);
            this.codeSampleCheckBox.TabIndex = 12;
            this.codeSampleCheckBox.Text = "Use modern UR&Ls";
            this.codeSampleCheckBox.UseVisualStyleBackColor = true;
            this.codeSampleCheckBox.CheckedChanged += new System.EventHandler(this.OnScopeCheckChanged);

            this.codeSampleIconPictureBox.Location = new System.Drawing.Point(580, 20);
            this.codeSampleIconPictureBox.Name = "HelpFileFormatUseModernUrlsHintPictureBox";
            this.codeSampleIconPictureBox.Size = new System.Drawing.Size(16, 16);
            this.codeSampleIconPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.codeSampleIconPictureBox.Image = Resources2.Hint;
            this.largeTooltip = new DevComponents.DotNetBar.SuperTooltipInfo();
            this.largeTooltip.FooterVisible = false;
            this.largeTooltip.HeaderText = " ";
            this.largeTooltip.HeaderVisible = true;
            TalreLio.CodeObjectModel.Reflection.IPropertyService propertyService = (TalreLio.CodeObjectModel.Reflection.IPropertyService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService));
            this.largeTooltip.BodyText = string.Format(Resources2.HintNamingMethod, propertyService.GetProperty("UseHashedMethodNameIfExceeds", TalreLio.Core.Constants.Property.HashedMethodNameDefaultLength));
            this.superTooltip.SetSuperTooltip(this.codeSampleIconPictureBox, this.largeTooltip);

            this.loadButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.loadButton.Location = new System.Drawing.Point(666, 521);
            this.loadButton.Name = "OKButton";
            this.loadButton.Size = new System.Drawing.Size(74, 25);
            this.loadButton.TabIndex = 37;
            this.loadButton.Text = "OK";
            this.loadButton.Click += new System.EventHandler(this.OnGenerateClicked);

            this.selectTagsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.selectTagsButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.selectTagsButton.Location = new System.Drawing.Point(745, 521);
            this.selectTagsButton.Name = "CancelBtn";
            this.selectTagsButton.Size = new System.Drawing.Size(74, 25);
            this.selectTagsButton.TabIndex = 38;
            this.selectTagsButton.Text = "Cancel";
            this.selectTagsButton.Click += new System.EventHandler(this.OnCancelClicked);

            this.imageFolderHintLabel.AutoSize = true;
            this.imageFolderHintLabel.Location = new System.Drawing.Point(10, 261);
            this.imageFolderHintLabel.Name = "HeaderTextLabel";
            this.imageFolderHintLabel.Size = new System.Drawing.Size(100, 20);
            this.imageFolderHintLabel.TabIndex = 26;
            this.imageFolderHintLabel.Text = "H&eader Text:";

            this.outputFolderTextBox.Location = new System.Drawing.Point(112, 257);
            this.outputFolderTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.outputFolderTextBox.Name = "HeaderTextBox";
            this.outputFolderTextBox.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.outputFolderTextBox.Size = new System.Drawing.Size(250, 22);
            this.outputFolderTextBox.TabIndex = 27;
            this.outputFolderTextBox.TextBox.Text = "";
            this.outputFolderTextBox.TextBox.TextChanged += new System.EventHandler(this.OnExpandAllClicked);

            this.sampleIconPictureBox.Location = new System.Drawing.Point(364, 257);
            this.sampleIconPictureBox.Name = "HeaderHintPictureBox";
            this.sampleIconPictureBox.Size = new System.Drawing.Size(16, 16);
            this.sampleIconPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.sampleIconPictureBox.Image = Resources2.Hint;
            this.formatTooltipInfo = new DevComponents.DotNetBar.SuperTooltipInfo();
            this.formatTooltipInfo.FooterVisible = false;
            this.formatTooltipInfo.HeaderText = " ";
            this.formatTooltipInfo.HeaderVisible = true;
            this.formatTooltipInfo.BodyText = Resources2.HtmlHelpFile;
            this.superTooltip.SetSuperTooltip(this.sampleIconPictureBox, this.formatTooltipInfo);

            this.outputFolderLabel.AutoSize = true;
            this.outputFolderLabel.Location = new System.Drawing.Point(406, 261);
            this.outputFolderLabel.Name = "FooterTextLabel";
            this.outputFolderLabel.Size = new System.Drawing.Size(100, 20);
            this.outputFolderLabel.TabIndex = 28;
            this.outputFolderLabel.Text = "Footer Te&xt:";

            this.sampleTextBox.Location = new System.Drawing.Point(502, 257);
            this.sampleTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.sampleTextBox.Name = "FooterTextBox";
            this.sampleTextBox.Size = new System.Drawing.Size(200, 22);
            this.sampleTextBox.TabIndex = 29;
            this.sampleTextBox.TextBox.Text = "";
            this.sampleTextBox.TextBox.TextChanged += new System.EventHandler(this.OnCollapseAllClicked);

            this.outputIconPictureBox.Location = new System.Drawing.Point(704, 256);
            this.outputIconPictureBox.Name = "FooterHintPictureBox";
            this.outputIconPictureBox.Size = new System.Drawing.Size(16, 16);
            this.outputIconPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.outputIconPictureBox.Image = Resources2.Hint;
            this.superTooltip.SetSuperTooltip(this.outputIconPictureBox, this.formatTooltipInfo);

            this.labelPrefix.AutoSize = true;
            this.labelPrefix.Location = new System.Drawing.Point(10, 23);
            this.labelPrefix.Name = "ThemeLabel";
            this.labelPrefix.Size = new System.Drawing.Size(318, 20);
            this.labelPrefix.TabIndex = 13;
            this.labelPrefix.Text = "Theme:";

            this.patternComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.patternComboBox.FormattingEnabled = true;
            this.patternComboBox.Location = new System.Drawing.Point(10, 20);
            this.patternComboBox.Name = "ThemeComboBox";
            this.patternComboBox.Size = new System.Drawing.Size(100, 24);
            this.patternComboBox.TabIndex = 14;
            this.patternComboBox.SelectedIndexChanged += new System.EventHandler(this.OnApplyClicked);

            this.formatLabel.AutoSize = true;
            this.formatLabel.Location = new System.Drawing.Point(10, 233);
            this.formatLabel.Name = "SelectSyntaxLanguageLabel";
            this.formatLabel.Size = new System.Drawing.Size(318, 20);
            this.formatLabel.TabIndex = 22;
            this.formatLabel.Text = "Code Sample Languages:";

            this.codeLanguageCSharpCheck.Location = new System.Drawing.Point(150, 231);
            this.codeLanguageCSharpCheck.Name = "CSharpLanguageCheckBox";
            this.codeLanguageCSharpCheck.Size = new System.Drawing.Size(70, 22);
            this.codeLanguageCSharpCheck.TabIndex = 23;
            this.codeLanguageCSharpCheck.Text = "C#";
            this.codeLanguageCSharpCheck.UseVisualStyleBackColor = true;
            this.codeLanguageCSharpCheck.CheckedChanged += new System.EventHandler(this.OnAdvancedToggled);

            this.codeLanguageVisualBasicCheck.Location = new System.Drawing.Point(230, 231);
            this.codeLanguageVisualBasicCheck.Name = "VBLanguageCheckBox";
            this.codeLanguageVisualBasicCheck.Size = new System.Drawing.Size(70, 22);
            this.codeLanguageVisualBasicCheck.TabIndex = 24;
            this.codeLanguageVisualBasicCheck.Text = "VB";
            this.codeLanguageVisualBasicCheck.UseVisualStyleBackColor = true;
            this.codeLanguageVisualBasicCheck.CheckedChanged += new System.EventHandler(this.OnIconClicked);

            this.chmCheckBox.Location = new System.Drawing.Point(310, 231);
            this.chmCheckBox.Name = "CPlusPlusLanguageCheckBox";
            this.chmCheckBox.Size = new System.Drawing.Size(70, 22);
            this.chmCheckBox.TabIndex = 25;
            this.chmCheckBox.Text = "C++";
            this.chmCheckBox.UseVisualStyleBackColor = true;
            this.chmCheckBox.CheckedChanged += new System.EventHandler(this.OnPreviewChanged);

            this.superTooltip.AntiAlias = false;
            this.superTooltip.DefaultFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.superTooltip.LicenseKey = "LICENSE-KEY-PLACEHOLDER";

            this.enableCheckBox.AutoSize = true;
            this.enableCheckBox.Location = new System.Drawing.Point(734, 35);
            this.enableCheckBox.Name = "HelpFileOutputCleanupCheckBox";
            this.enableCheckBox.Size = new System.Drawing.Size(110, 20);
            this.enableCheckBox.TabIndex = 8;
            this.enableCheckBox.Text = "Clean &up";
            this.enableCheckBox.UseVisualStyleBackColor = true;
            this.enableCheckBox.CheckedChanged += new System.EventHandler(this.OnAboutClicked);

            this.firstIconBox.Location = new System.Drawing.Point(859, 35);
            this.firstIconBox.Name = "HelpFileOutputCleanupPictureBox";
            this.firstIconBox.Size = new System.Drawing.Size(16, 16);
            this.firstIconBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.firstIconBox.Image = Resources2.Hint;
            this.scopesTooltipInfo = new DevComponents.DotNetBar.SuperTooltipInfo();
            this.scopesTooltipInfo.FooterVisible = false;
            this.scopesTooltipInfo.HeaderText = " ";
            this.scopesTooltipInfo.HeaderVisible = true;
            this.scopesTooltipInfo.BodyText = "Clean up the output directory before generating help documentation.";
            this.superTooltip.SetSuperTooltip(this.firstIconBox, this.scopesTooltipInfo);

            this.tagsHeaderLabel.Location = new System.Drawing.Point(10, 296);
            this.tagsHeaderLabel.Name = "InfoLabel";
            this.tagsHeaderLabel.Size = new System.Drawing.Size(318, 22);
            this.tagsHeaderLabel.TabIndex = 30;
            this.tagsHeaderLabel.Text = "Select projects to incl&ude:";

            this.languageImageList.ImageSize = new System.Drawing.Size(16, 16);

            this.projectListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.projectListView.Location = new System.Drawing.Point(10, 322);
            this.projectListView.ListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.projectListView.ListView.SmallImageList = this.languageImageList;
            this.projectListView.ListView.GridLines = false;

            System.Windows.Forms.ColumnHeader nameColumnHeader = new System.Windows.Forms.ColumnHeader();
            nameColumnHeader.Text = "Name";

            TalreLio.CodeObjectModel.Reflection.IProjectService projectService = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));
            TalreLio.CodeObjectModel.Reflection.ISolution solution = projectService.CurrentOpenSolution;
            if (solution.HasProjectNameDuplicates())
            {
                nameColumnHeader.Width = 400;
            }
            else
            {
                nameColumnHeader.Width = 250;
            }

            this.projectListView.ListView.Columns.Add(nameColumnHeader);
            this.projectListView.ListView.ShowItemToolTips = true;
            this.projectListView.ListView.View = System.Windows.Forms.View.List;
            this.projectListView.Name = "SdkListView";
            this.projectListView.Size = new System.Drawing.Size(808, 189);
            this.projectListView.TabIndex = 34;
            this.projectListView.ListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.projectListView.ListView.CheckBoxes = true;
            this.projectListView.ListView.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.OnProjectItemChecked);

            this.primaryImageLink.BackColor = this.BackColor;
            this.primaryImageLink.Image = Resources2.CheckAll;
            this.primaryImageLink.LinkText = "Check all";
            this.primaryImageLink.Location = new System.Drawing.Point(10, 522);
            this.primaryImageLink.Name = "CheckAllImageLink";
            this.primaryImageLink.Size = new System.Drawing.Size(80, 16);
            this.primaryImageLink.TabIndex = 35;
            this.primaryImageLink.Click += new System.EventHandler(this.OnSelectAllClicked);

            this.benefitsImageLink.BackColor = this.BackColor;
            this.benefitsImageLink.Image = Resources2.UncheckAll;
            this.benefitsImageLink.LinkText = "Uncheck all";
            this.benefitsImageLink.Location = new System.Drawing.Point(95, 522);
            this.benefitsImageLink.Name = "UncheckAllImageLink";
            this.benefitsImageLink.Size = new System.Drawing.Size(88, 16);
            this.benefitsImageLink.TabIndex = 36;
            this.benefitsImageLink.Click += new System.EventHandler(this.OnDeselectAllClicked);

            this.includeCheckBox.Location = new System.Drawing.Point(8, 20);
            this.includeCheckBox.Name = "DocumentPublicsCheckBox";
            this.includeCheckBox.Size = new System.Drawing.Size(120, 18);
            this.includeCheckBox.TabIndex = 14;
            this.includeCheckBox.Text = "&Public";
            this.includeCheckBox.CheckedChanged += new System.EventHandler(this.OnConfigurationChanged);

            this.examplesCheckBox.Location = new System.Drawing.Point(96, 20);
            this.examplesCheckBox.Name = "DocumentInternalsCheckBox";
            this.examplesCheckBox.Size = new System.Drawing.Size(120, 18);
            this.examplesCheckBox.TabIndex = 15;
            this.examplesCheckBox.Text = "&Internal";
            this.examplesCheckBox.CheckedChanged += new System.EventHandler(this.OnProjectsChanged);

            this.linkCheckBox.Location = new System.Drawing.Point(184, 20);
            this.linkCheckBox.Name = "DocumentProtectedCheckBox";
            this.linkCheckBox.Size = new System.Drawing.Size(120, 18);
            this.linkCheckBox.TabIndex = 16;
            this.linkCheckBox.Text = "Pro&tected";
            this.linkCheckBox.CheckedChanged += new System.EventHandler(this.OnLinkLabelClicked);

            this.scopePropertiesCheck.Location = new System.Drawing.Point(272, 20);
            this.scopePropertiesCheck.Name = "DocumentPrivatesCheckBox";
            this.scopePropertiesCheck.Size = new System.Drawing.Size(120, 18);
            this.scopePropertiesCheck.TabIndex = 17;
            this.scopePropertiesCheck.Text = "P&rivate";
            this.scopePropertiesCheck.CheckedChanged += new System.EventHandler(this.OnTagsCheckChanged);

            this.scopeEventsCheck.Location = new System.Drawing.Point(320, 20);
            this.scopeEventsCheck.Name = "DocumentInheritedCheckBox";
            this.scopeEventsCheck.Size = new System.Drawing.Size(120, 18);
            this.scopeEventsCheck.TabIndex = 18;
            this.scopeEventsCheck.Text = "I&nherited";
            this.scopeEventsCheck.CheckedChanged += new System.EventHandler(this.OnFormatSelectionChanged);

            this.codeCheckBox.Location = new System.Drawing.Point(320, 20);
            this.codeCheckBox.Name = "DocumentInheritedFromReferencesCheckBox";
            this.codeCheckBox.Size = new System.Drawing.Size(120, 18);
            this.codeCheckBox.TabIndex = 19;
            this.codeCheckBox.Text = "Inherited from &references";
            this.codeCheckBox.CheckedChanged += new System.EventHandler(this.OnHelpTypeChanged);

            this.notesCheckBox.Location = new System.Drawing.Point(8, 20);
            this.notesCheckBox.Name = "TaggedWithCheckBox";
            this.notesCheckBox.Size = new System.Drawing.Size(120, 20);
            this.notesCheckBox.TabIndex = 20;
            this.notesCheckBox.Text = "Ta&gged with:";
            this.notesCheckBox.CheckedChanged += new System.EventHandler(this.OnConfigurationSelectionChanged);

            this.imageFolderTextBox.TextBox.BackColor = System.Drawing.SystemColors.Window;
            this.imageFolderTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.imageFolderTextBox.Location = new System.Drawing.Point(190, 18);
            this.imageFolderTextBox.Name = "TaggedWithFlatTextBox";
            this.imageFolderTextBox.Size = new System.Drawing.Size(190, 22);
            this.imageFolderTextBox.TabIndex = 21;
            this.imageFolderTextBox.TextBox.TextChanged += new System.EventHandler(this.OnLanguageCheckChanged);

            this.contentIconBox.Location = new System.Drawing.Point(310, 18);
            this.contentIconBox.Name = "TaggedWithHintPictureBox";
            this.contentIconBox.Size = new System.Drawing.Size(16, 16);
            this.contentIconBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.contentIconBox.Image = Resources2.Hint;

            this.languageLabel.AutoSize = true;
            this.languageLabel.Location = new System.Drawing.Point(330, 20);
            this.languageLabel.Name = "AutoGeneratedDocsLabel";
            this.languageLabel.Size = new System.Drawing.Size(70, 20);
            this.languageLabel.TabIndex = 22;
            this.languageLabel.Text = "Auto-generated docs:";

            this.languageComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.languageComboBox.FormattingEnabled = true;
            this.languageComboBox.Location = new System.Drawing.Point(10, 18);
            this.languageComboBox.Name = "AutoGeneratedDocsComboBox";
            this.languageComboBox.Size = new System.Drawing.Size(70, 24);
            this.languageComboBox.TabIndex = 23;
            this.languageComboBox.Items.AddRange(new object[] { "Include", "Ignore", "Highlight" });
            this.languageComboBox.SelectedIndex = 2;
            this.languageComboBox.SelectedIndexChanged += new System.EventHandler(this.OnGeneralChanged);

            this.codeLabel.AutoSize = true;
            this.codeLabel.Location = new System.Drawing.Point(330, 20);
            this.codeLabel.Name = "DocsThatRequireEditingLabel";
            this.codeLabel.Size = new System.Drawing.Size(70, 20);
            this.codeLabel.TabIndex = 24;
            this.codeLabel.Text = "Docs that require editing:";

            this.codeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.codeComboBox.FormattingEnabled = true;
            this.codeComboBox.Location = new System.Drawing.Point(10, 18);
            this.codeComboBox.Name = "DocsThatRequireEditingComboBox";
            this.codeComboBox.Size = new System.Drawing.Size(70, 24);
            this.codeComboBox.TabIndex = 25;
            this.codeComboBox.Items.AddRange(new object[] { "Include", "Ignore", "Highlight" });
            this.codeComboBox.SelectedIndex = 2;
            this.codeComboBox.SelectedIndexChanged += new System.EventHandler(this.OnStyleChanged);

            this.compactTooltip = new DevComponents.DotNetBar.SuperTooltipInfo();
            this.compactTooltip.FooterVisible = false;
            this.compactTooltip.HeaderText = " ";
            this.compactTooltip.HeaderVisible = true;
            this.compactTooltip.BodyText = "<p>Comma or semicolon delimited list of tags defined in &lt;tags&gt;&lt;/tags&gt; XML comment tag.</p><p>For example, &lt;tags&gt;API;End User&lt;/tags&gt;</p>";
            this.superTooltip.SetSuperTooltip(this.contentIconBox, this.compactTooltip);

            this.advancedGroupBox.Controls.Add(this.includeCheckBox);
            this.advancedGroupBox.Controls.Add(this.examplesCheckBox);
            this.advancedGroupBox.Controls.Add(this.scopePropertiesCheck);
            this.advancedGroupBox.Controls.Add(this.linkCheckBox);
            this.advancedGroupBox.Controls.Add(this.scopeEventsCheck);
            this.advancedGroupBox.Controls.Add(this.codeCheckBox);
            this.advancedGroupBox.Controls.Add(this.notesCheckBox);
            this.advancedGroupBox.Controls.Add(this.imageFolderTextBox);
            this.advancedGroupBox.Controls.Add(this.contentIconBox);
            this.advancedGroupBox.Controls.Add(this.languageLabel);
            this.advancedGroupBox.Controls.Add(this.languageComboBox);
            this.advancedGroupBox.Controls.Add(this.codeLabel);
            this.advancedGroupBox.Controls.Add(this.codeComboBox);
            this.advancedGroupBox.Location = new System.Drawing.Point(10, 148);
            this.advancedGroupBox.Name = "VisibilityGroupBox";
            this.advancedGroupBox.Size = new System.Drawing.Size(808, 75);
            this.advancedGroupBox.TabIndex = 13;
            this.advancedGroupBox.TabStop = false;
            this.advancedGroupBox.Text = "Scope to include:";

            this.noticeLabel.AutoSize = true;
            this.noticeLabel.Location = new System.Drawing.Point(406, 296);
            this.noticeLabel.Name = "ImageFolderLabel";
            this.noticeLabel.Size = new System.Drawing.Size(90, 20);
            this.noticeLabel.TabIndex = 31;
            this.noticeLabel.Text = "I&mage Folder:";

            this.formatTextBox.Location = new System.Drawing.Point(502, 294);
            this.formatTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.formatTextBox.Name = "ImageFolderTextBox";
            this.formatTextBox.Size = new System.Drawing.Size(200, 22);
            this.formatTextBox.TabIndex = 32;
            this.formatTextBox.TextBox.Text = "";
            this.formatTextBox.TextBox.TextChanged += new System.EventHandler(this.OnFormShown);

            this.formatIconPictureBox.Location = new System.Drawing.Point(782, 293);
            this.formatIconPictureBox.Name = "ImageFolderHintPictureBox";
            this.formatIconPictureBox.Size = new System.Drawing.Size(16, 16);
            this.formatIconPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.formatIconPictureBox.Image = Resources2.Hint;
            this.proTooltipInfo = new DevComponents.DotNetBar.SuperTooltipInfo();
            this.proTooltipInfo.FooterVisible = false;
            this.proTooltipInfo.HeaderText = " ";
            this.proTooltipInfo.HeaderVisible = true;
            this.proTooltipInfo.BodyText = @"<p>Specify image folder path and use <b>{ImageFolder}</b> macro for images in XML Comments like:<br/><br/><i>&lt;img src=""{ImageFolder}/ClassUML.gif"" /&gt;</i></p>";
            this.superTooltip.SetSuperTooltip(this.formatIconPictureBox, this.proTooltipInfo);

            this.formatButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.formatButton.Location = new System.Drawing.Point(707, 293);
            this.formatButton.Name = "ImageFolderBrowseButton";
            this.formatButton.Size = new System.Drawing.Size(74, 25);
            this.formatButton.TabIndex = 33;
            this.formatButton.Text = "Brow&se...";
            this.formatButton.Click += new System.EventHandler(this.OnBrowseImagesClicked);

            this.optionsPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.optionsPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(225)))));
            this.optionsPanel.Location = new System.Drawing.Point(10, 61);
            this.optionsPanel.Name = "TeaserPanel";
            this.optionsPanel.Size = new System.Drawing.Size(340, 23);
            this.optionsPanel.Visible = false;

            this.proLabel.AutoSize = true;
            this.proLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.proLabel.Location = new System.Drawing.Point(7, 5);
            this.proLabel.Name = "TeaserLabel1";
            this.proLabel.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.proLabel.Size = new System.Drawing.Size(340, 44);
            this.proLabel.TabIndex = 8;
            this.proLabel.Visible = false;
            
            this.helpLinkLabel.AutoSize = true;
            this.helpLinkLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.helpLinkLabel.Name = "_proTeaserLabel2";
            this.helpLinkLabel.Location = new System.Drawing.Point(8, 5);
            this.helpLinkLabel.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.helpLinkLabel.Size = new System.Drawing.Size(340, 44);
            this.helpLinkLabel.TabIndex = 9;
            this.helpLinkLabel.Tag = "http://vendor.example/fwlink/gd-build/benefits-pro";
            this.toolTip.SetToolTip(this.helpLinkLabel, (string)this.helpLinkLabel.Tag);
            this.helpLinkLabel.Visible = false;
            this.helpLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnHelpLinkClicked);
                                                                               
            this.openHelpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.openHelpButton.Location = new System.Drawing.Point(653, 31);
            this.openHelpButton.Name = "BrowseButton";
            this.openHelpButton.Size = new System.Drawing.Size(74, 23);
            this.openHelpButton.TabIndex = 7;
            this.openHelpButton.Text = "&Browse...";
            this.openHelpButton.Click += new System.EventHandler(this.OnBrowseOutputClicked);

            this.AcceptButton = this.loadButton;
            this.CancelButton = this.selectTagsButton;
            this.ClientSize = new System.Drawing.Size(828, 556);
            this.Controls.Add(this.projectListView);
            this.Controls.Add(this.tagsHeaderLabel);
            this.Controls.Add(this.generalGroupBox);
            this.Controls.Add(this.advancedGroupBox);
            this.Controls.Add(this.formatLabel);
            this.Controls.Add(this.codeLanguageCSharpCheck);
            this.Controls.Add(this.codeLanguageVisualBasicCheck);
            this.Controls.Add(this.chmCheckBox);
            this.Controls.Add(this.imageFolderHintLabel);
            this.Controls.Add(this.outputFolderTextBox);
            this.Controls.Add(this.outputFolderLabel);
            this.Controls.Add(this.sampleTextBox);
            this.Controls.Add(this.sampleIconPictureBox);
            this.Controls.Add(this.outputIconPictureBox);
            this.Controls.Add(this.loadButton);
            this.Controls.Add(this.selectTagsButton);
            this.Controls.Add(this.benefitsImageLink);
            this.Controls.Add(this.primaryImageLink);
            this.Controls.Add(this.scopesLabel);
            this.Controls.Add(this.imageFolderLabel);
            this.Controls.Add(this.configurationBox);
            this.Controls.Add(this.browseOutputButton);
            this.Controls.Add(this.browseImageButton);
            this.Controls.Add(this.helpPathTextBox);
            this.Controls.Add(this.openHelpButton);
            this.Controls.Add(this.enableCheckBox);
            this.Controls.Add(this.firstIconBox);
            this.Controls.Add(this.noticeLabel);
            this.Controls.Add(this.formatTextBox);
            this.Controls.Add(this.formatIconPictureBox);
            this.Controls.Add(this.formatButton);
            this.Controls.Add(this.optionsPanel);
            this.optionsPanel.Controls.Add(this.proLabel);
            this.optionsPanel.Controls.Add(this.helpLinkLabel);
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "BuildHelpForm";
            this.MaximizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName + " - Build Help Documentation";
            this.Load += new System.EventHandler(this.BindItemCheckHandler);
            this.Shown += new System.EventHandler(this.ApplyDpiLayout);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.browseOutputButton.ResumeLayout(false);
            this.browseImageButton.ResumeLayout(false);
            this.helpPathTextBox.ResumeLayout(false);
            this.openHelpButton.ResumeLayout(false);
            this.enableCheckBox.ResumeLayout(false);
            this.configurationBox.ResumeLayout(false);
            this.advancedGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

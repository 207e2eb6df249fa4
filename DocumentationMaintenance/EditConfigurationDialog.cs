/*
 * Shows a tabbed options dialog whose six pages edit a working copy of a rule configuration held
 * by a RuleConfigurationFile. The caller sets ConfigurationFile before showing the dialog, and
 * OnLoad copies the file's XML into the working copy, gives each page its part and activates the
 * pages. A ContentChanged event from any page sets a dirty flag, which enables Apply. Apply, and
 * OK, export and import when edits are pending, all go through ApplyChanges. It validates every
 * page, deactivates them, then copies the XML back into the file and saves it. Cancel or the close
 * box asks before pending edits are dropped.
 */
using System;
using System.Windows.Forms;
using System.Media;
using TalreLio.LorvoLor;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.Gui;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.GhostDoc.Platform;
using System.ComponentModel;
using System.Collections;
using System.Xml.Serialization;
using System.Drawing;

namespace DocumentationMaintenance
{
	/// <summary>
	/// Tabbed options dialog. Pages edit a working copy of the configuration, and only ApplyChanges
	/// copies it back into the file and saves it.
	/// </summary>
	internal class EditConfigurationDialog : TabbedPrimaryDialogTemplate
	{
		#region Private fields

		/// <summary>
		/// True after any page reports a change since the last load, apply or rejected import. It
		/// drives the Apply button and the prompts on close, export and import.
		/// </summary>
		private bool m_isDirty;
		private static string s_caption;
		/// <summary>
		/// Set through ConfigurationFile. OnLoad reads from it, and ApplyChanges writes into it and
		/// saves it.
		/// </summary>
		private RuleConfigurationFile m_configurationFile;
		private Label c_lblButtonDivider;
		private Button c_btnCancel;
		private Button c_btnOK;
		private ImageLink c_lnkExport;
		private ImageLink c_lnkImport;
		private ImageLink c_lnkAbout;
		private AcronymsConfigurationPage c_ctlAcronymsConfiguration;
		private OfTheReorderingConfigurationPage c_ctlOfTheReorderingConfiguration;
		private NoTheWordsConfigurationPage c_ctlNoTheWordsConfiguration;
		private Button c_btnApply;
		private Label c_lblApplyDivider;
		private RulesConfigurationPage c_ctlRulesConfiguration;
		private ProxyOptionsPage c_ctlOptions;
		private SpellCheckOptionsPanel c_ctlSpelling;
		private IContainer components;
		/// <summary>
		/// Holds RtfHelpPage items in AddPage order, so a page's index here equals its tab index.
		/// </summary>
		private ArrayList m_pages = new ArrayList();
		/// <summary>
		/// The working copy the pages edit. The file only ever receives its XML text, never this
		/// instance.
		/// </summary>
		private RuleConfiguration m_configuration = new RuleConfiguration();

		#endregion // Private fields

		#region Ctors

		/// <summary>
		/// application is cast to EnvDTE._DTE for the General page, so any other type throws
		/// InvalidCastException here.
		/// </summary>
		public EditConfigurationDialog(object application)
		{
			// Static, so every instance shares it. Validation and import error boxes use it as
			// their caption.
			s_caption = TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName;

			InitializeComponent();
			c_ctlOptions.EnvDTE = (EnvDTE._DTE)application;

			// The order of these calls sets the tab index of each page. ApplyChanges and the
			// selectedTab constructor rely on it: General is 0 and "No the" Words is 5.
			AddPage("General", c_ctlOptions);
			AddPage("Spelling", c_ctlSpelling);
			AddPage("Rules", c_ctlRulesConfiguration);
			AddPage("Acronyms", c_ctlAcronymsConfiguration);
			AddPage("\"Of the\" Reordering", c_ctlOfTheReorderingConfiguration);
			AddPage("\"No the\" Words", c_ctlNoTheWordsConfiguration);

			// Dividers take the panel color at run time, so they show as plain gaps between the
			// buttons.
			c_lblButtonDivider.BackColor = ButtonPanel.BackColor;
			c_lblApplyDivider.BackColor = ButtonPanel.BackColor;

			ConnectToHelp("LorvoLor.chm", @"Html\Reference\GUI\configurationDialog.htm", false);
		}

		/// <summary>
		/// Example: selectedTab 2 opens on the Rules page, following the AddPage order in the other
		/// constructor.
		/// </summary>
		public EditConfigurationDialog(object application, int selectedTab)
			: this(application)
		{
			TabStrip.SelectedIndex = TabStrip.TabIndex = selectedTab;
		}

		#endregion // Ctors

		#region Help methods

		/// <summary>
		/// OK and Cancel carry DialogResult values, so clicking either sets DialogResult and starts
		/// closing, which OnClosing then inspects.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(EditConfigurationDialog));
			c_btnCancel = new Button();
			c_lblButtonDivider = new Label();
			c_btnOK = new Button();
			c_lnkExport = new ImageLink();
			c_lnkImport = new ImageLink();
			c_lnkAbout = new ImageLink();
			c_ctlRulesConfiguration = new RulesConfigurationPage();
			c_ctlAcronymsConfiguration = new AcronymsConfigurationPage();
			c_ctlOfTheReorderingConfiguration = new OfTheReorderingConfigurationPage();
			c_ctlNoTheWordsConfiguration = new NoTheWordsConfigurationPage();
			c_btnApply = new Button();
			c_lblApplyDivider = new Label();
			c_ctlOptions = new ProxyOptionsPage();
			c_ctlSpelling = new SpellCheckOptionsPanel();

			TabPageArea.SuspendLayout();
			ButtonPanel.SuspendLayout();
			WorkspacePanel.SuspendLayout();
			SuspendLayout();

			// TabStrip
			this.TabStrip.Size = new System.Drawing.Size(732, 32);
			this.TabStrip.TabWidth = 128;

			// TabPageArea
			TabPageArea.Controls.Add(c_ctlSpelling);
			TabPageArea.Controls.Add(c_ctlOptions);
			TabPageArea.Controls.Add(c_ctlAcronymsConfiguration);
			TabPageArea.Controls.Add(c_ctlNoTheWordsConfiguration);
			TabPageArea.Controls.Add(c_ctlOfTheReorderingConfiguration);
			TabPageArea.Controls.Add(c_ctlRulesConfiguration);
			TabPageArea.Padding = new System.Windows.Forms.Padding(6, 8, 0, 0);
			TabPageArea.Size = new System.Drawing.Size(732, 462);

			// ButtonPanel
			ButtonPanel.BackColor = Color.Transparent;
			ButtonPanel.Controls.Add(c_lnkImport);
			ButtonPanel.Controls.Add(c_lnkExport);
			ButtonPanel.Controls.Add(c_btnOK);
			ButtonPanel.Controls.Add(c_lblButtonDivider);
			ButtonPanel.Controls.Add(c_btnCancel);
			ButtonPanel.Controls.Add(c_lnkAbout);
			ButtonPanel.Controls.Add(c_lblApplyDivider);
			ButtonPanel.Controls.Add(c_btnApply);
			ButtonPanel.Location = new System.Drawing.Point(0, 533);
			ButtonPanel.Size = new System.Drawing.Size(732, 35);

			// WorkspacePanel
			WorkspacePanel.BackColor = System.Drawing.SystemColors.Window;
			WorkspacePanel.Size = new System.Drawing.Size(732, 494);

			// c_btnCancel
			c_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			c_btnCancel.Dock = System.Windows.Forms.DockStyle.Right;
			c_btnCancel.Location = new System.Drawing.Point(570, 6);
			c_btnCancel.Name = "c_btnCancel";
			c_btnCancel.Size = new System.Drawing.Size(75, 23);
			c_btnCancel.TabIndex = 1;
			c_btnCancel.Text = "Cancel";
			c_btnCancel.UseVisualStyleBackColor = true;

			// c_lblButtonDivider
			c_lblButtonDivider.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(224)))), ((int)(((byte)(192)))));
			c_lblButtonDivider.Dock = System.Windows.Forms.DockStyle.Right;
			c_lblButtonDivider.Location = new System.Drawing.Point(564, 6);
			c_lblButtonDivider.Name = "c_lblButtonDivider";
			c_lblButtonDivider.Size = new System.Drawing.Size(6, 23);
			c_lblButtonDivider.TabIndex = 7;

			// c_btnOK
			c_btnOK.BackColor = Color.Transparent;
			c_btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			c_btnOK.Dock = System.Windows.Forms.DockStyle.Right;
			c_btnOK.Location = new System.Drawing.Point(489, 6);
			c_btnOK.Name = "c_btnOK";
			c_btnOK.Size = new System.Drawing.Size(75, 23);
			c_btnOK.TabIndex = 0;
			c_btnOK.Text = "OK";
			c_btnOK.UseVisualStyleBackColor = true;

			// c_lnkExport
			c_lnkExport.BackColor = SystemColors.Control;
			c_lnkExport.Dock = System.Windows.Forms.DockStyle.Left;
			c_lnkExport.Image = UiResources.Export;
			c_lnkExport.LinkText = "&Export";
			c_lnkExport.Location = new System.Drawing.Point(81, 6);
			c_lnkExport.Name = "c_lnkExport";
			c_lnkExport.Size = new System.Drawing.Size(68, 23);
			c_lnkExport.TabIndex = 4;
			c_lnkExport.Click += new System.EventHandler(OnExportClick);

			// c_lnkImport
			c_lnkImport.BackColor = SystemColors.Control;
			c_lnkImport.Dock = System.Windows.Forms.DockStyle.Left;
			c_lnkImport.Image = UiResources.Import;
			c_lnkImport.LinkText = "&Import";
			c_lnkImport.Location = new System.Drawing.Point(149, 6);
			c_lnkImport.Name = "c_lnkImport";
			c_lnkImport.Size = new System.Drawing.Size(75, 23);
			c_lnkImport.TabIndex = 5;
			c_lnkImport.Click += new System.EventHandler(OnImportClick);

			// c_lnkAbout
			c_lnkAbout.BackColor = SystemColors.Control;
			c_lnkAbout.Dock = System.Windows.Forms.DockStyle.Left;
			c_lnkAbout.Image = UiResources.About;
			c_lnkAbout.LinkText = "About...";
			c_lnkAbout.Location = new System.Drawing.Point(6, 6);
			c_lnkAbout.Name = "c_lnkAbout";
			c_lnkAbout.Size = new System.Drawing.Size(75, 23);
			c_lnkAbout.TabIndex = 3;
			c_lnkAbout.Click += new System.EventHandler(OnAboutClick);
			c_lnkAbout.StretchDisabledImage = false;

			// c_ctlRulesConfiguration
			c_ctlRulesConfiguration.BackColor = System.Drawing.SystemColors.Window;
			c_ctlRulesConfiguration.Configuration = null;
			c_ctlRulesConfiguration.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			c_ctlRulesConfiguration.Location = new System.Drawing.Point(32, 64);
			c_ctlRulesConfiguration.Name = "c_ctlRulesConfiguration";
			c_ctlRulesConfiguration.Padding = new System.Windows.Forms.Padding(2, 6, 2, 8);
			c_ctlRulesConfiguration.RtfFileName = UiResources.RulesHelpPro;
			c_ctlRulesConfiguration.Size = new System.Drawing.Size(208, 168);
			c_ctlRulesConfiguration.TabIndex = 0;

			// c_ctlAcronymsConfiguration
			c_ctlAcronymsConfiguration.BackColor = System.Drawing.SystemColors.Window;
			c_ctlAcronymsConfiguration.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			c_ctlAcronymsConfiguration.Location = new System.Drawing.Point(8, 256);
			c_ctlAcronymsConfiguration.Name = "c_ctlAcronymsConfiguration";
			c_ctlAcronymsConfiguration.Padding = new System.Windows.Forms.Padding(2, 6, 2, 8);
			c_ctlAcronymsConfiguration.RtfFileName = UiResources.AcronymsHelp;
			c_ctlAcronymsConfiguration.Size = new System.Drawing.Size(216, 200);
			c_ctlAcronymsConfiguration.TabIndex = 0;

			// c_ctlOfTheReorderingConfiguration
			c_ctlOfTheReorderingConfiguration.BackColor = System.Drawing.SystemColors.Window;
			c_ctlOfTheReorderingConfiguration.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			c_ctlOfTheReorderingConfiguration.Location = new System.Drawing.Point(256, 40);
			c_ctlOfTheReorderingConfiguration.Name = "c_ctlOfTheReorderingConfiguration";
			c_ctlOfTheReorderingConfiguration.Padding = new System.Windows.Forms.Padding(2, 6, 2, 8);
			c_ctlOfTheReorderingConfiguration.RtfFileName = UiResources.OfTheReorderingHelp;
			c_ctlOfTheReorderingConfiguration.Size = new System.Drawing.Size(248, 160);
			c_ctlOfTheReorderingConfiguration.TabIndex = 0;

			// c_ctlNoTheWordsConfiguration
			c_ctlNoTheWordsConfiguration.BackColor = System.Drawing.SystemColors.Window;
			c_ctlNoTheWordsConfiguration.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			c_ctlNoTheWordsConfiguration.Location = new System.Drawing.Point(240, 224);
			c_ctlNoTheWordsConfiguration.Name = "c_ctlNoTheWordsConfiguration";
			c_ctlNoTheWordsConfiguration.Padding = new System.Windows.Forms.Padding(2, 6, 2, 8);
			c_ctlNoTheWordsConfiguration.RtfFileName = UiResources.NoTheWordsHelp;
			c_ctlNoTheWordsConfiguration.Size = new System.Drawing.Size(248, 200);
			c_ctlNoTheWordsConfiguration.TabIndex = 0;

			// c_btnApply
			c_btnApply.Dock = System.Windows.Forms.DockStyle.Right;
			c_btnApply.Location = new System.Drawing.Point(651, 6);
			c_btnApply.Name = "c_btnApply";
			c_btnApply.Size = new System.Drawing.Size(75, 23);
			c_btnApply.TabIndex = 2;
			c_btnApply.Text = "Apply";
			c_btnApply.UseVisualStyleBackColor = true;
			c_btnApply.Click += new System.EventHandler(OnApplyClick);

			// c_lblApplyDivider
			c_lblApplyDivider.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(224)))), ((int)(((byte)(192)))));
			c_lblApplyDivider.Dock = System.Windows.Forms.DockStyle.Right;
			c_lblApplyDivider.Location = new System.Drawing.Point(645, 6);
			c_lblApplyDivider.Name = "c_lblApplyDivider";
			c_lblApplyDivider.Size = new System.Drawing.Size(6, 23);
			c_lblApplyDivider.TabIndex = 14;

			// c_ctlOptions
			c_ctlOptions.BackColor = System.Drawing.SystemColors.Window;
			c_ctlOptions.Options = null;
			c_ctlOptions.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			c_ctlOptions.Location = new System.Drawing.Point(528, 208);
			c_ctlOptions.Name = "c_ctlOptions";
			c_ctlOptions.Padding = new System.Windows.Forms.Padding(2, 6, 2, 8);
			c_ctlOptions.RtfFileName = UiResources.OptionsHelpPro;
			c_ctlOptions.Size = new System.Drawing.Size(176, 192);
			c_ctlOptions.TabIndex = 1;

			// c_ctlSpelling
			c_ctlSpelling.BackColor = System.Drawing.SystemColors.Window;
			c_ctlSpelling.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			c_ctlSpelling.Location = new System.Drawing.Point(528, 208);
			c_ctlSpelling.Name = "c_ctlSpelling";
			c_ctlSpelling.Padding = new System.Windows.Forms.Padding(2, 6, 2, 8);
			c_ctlSpelling.Size = new System.Drawing.Size(176, 192);
			c_ctlSpelling.TabIndex = 1;

			// EditConfigurationDialog
			AutoScaleDimensions = new System.Drawing.SizeF(5F, 13F);
			BackColor = SystemColors.Control;
			CancelButton = c_btnCancel;
			ClientSize = new System.Drawing.Size(782, 568);
			MaximizeBox = false;
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			HeaderText = "Options";
			Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			MinimumSize = new System.Drawing.Size(720, 600);
			Name = "EditConfigurationDialog";
			SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			TabPageArea.ResumeLayout(false);
			ButtonPanel.ResumeLayout(false);
			WorkspacePanel.ResumeLayout(false);
			ResumeLayout(false);
		}

		/// <summary>
		/// Disposes the components container when disposing, then lets the base form release the
		/// rest.
		/// </summary>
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

		/// <summary>
		/// Pages get data only when ConfigurationFile was set before the dialog loaded.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			if(m_configurationFile != null)
			{
				// Pages edit this copy, so Cancel leaves the file's configuration untouched.
				m_configuration.SetXmlText(m_configurationFile.Configuration.GetXmlText());
				
				m_isDirty = false;

				c_ctlAcronymsConfiguration.AcronymList = m_configuration.Acronyms;

				c_ctlOfTheReorderingConfiguration.OfTheWords = m_configuration.OfTheWords;
				c_ctlOfTheReorderingConfiguration.OfTheWordAdjectives = m_configuration.OfTheWordAdjectives;

				c_ctlNoTheWordsConfiguration.NoTheWords = m_configuration.NoTheWords;

				c_ctlOptions.Options = m_configuration.Options;
				// The Rules page receives the whole working copy, while the other pages receive
				// only the lists or options they edit.
				c_ctlRulesConfiguration.Configuration = m_configuration;
			}

			// Help comes after Cancel in the tab order.
			SetHelpButtonTabIndex(c_btnCancel.TabIndex + 1);

			ActivatePages();
		}

		/// <summary>
		/// Runs for OK, Cancel and the close box alike. Only pending edits lead to an apply or a
		/// prompt.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);

			// Closing was already cancelled elsewhere, so skip the prompts.
			if(e.Cancel)
			{
				return;
			}

			if(m_isDirty)
			{
				// OK's button sets this DialogResult, so this branch means OK was clicked.
				if(DialogResult == System.Windows.Forms.DialogResult.OK)
				{
					// OK with pending edits applies them. A failed validation keeps the dialog
					// open.
					e.Cancel = !ApplyChanges();
				}
				else
				{
					// Cancel or the close box asks first. Answering No keeps the dialog open.
					e.Cancel = !ConfirmDiscard();
				}
			}
		}

		/// <summary>
		/// Export is given the file rather than the working copy, which is why pending edits are
		/// applied and saved first.
		/// </summary>
		private void OnExportClick(object sender, EventArgs e)
		{
			// Pending edits must be confirmed and applied first. Declining, or a failed
			// validation, stops the export.
			if(m_isDirty)
			{
				if(!ConfirmApplyBefore("export"))
				{
					return;
				}

				if(!ApplyChanges())
				{
					return;
				}
			}

			if(m_configurationFile != null)
			{
				using(ExportConfigurationDialog dialog = new ExportConfigurationDialog())
				{
					dialog.ConfigurationFile = m_configurationFile;

					DialogResult result = dialog.ShowDialog(this);
				}
			}
		}

		/// <summary>
		/// Pending edits are applied first, as for export. The chosen file is then loaded and
		/// passed to ImportDialog.
		/// </summary>
		private void OnImportClick(object sender, EventArgs e)
		{
			if(m_isDirty)
			{
				if(!ConfirmApplyBefore("import"))
				{
					return;
				}

				if(!ApplyChanges())
				{
					return;
				}
			}

			// Only one existing file can be picked. Cancelling the picker ends the import with
			// nothing changed.
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Title = "Import";
			dialog.Filter = "LorvoLor config files (*.gdc)|*.gdc|All files (*.*)|*.*";
			dialog.Multiselect = false;
			dialog.RestoreDirectory = true;
			dialog.CheckFileExists = true;
			dialog.ReadOnlyChecked = false;

			if(dialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}

			if(m_configurationFile != null)
			{
				try
				{
					// A format error and any other failure each get their own message. In both
					// cases m_isDirty keeps its prior value, so pages are not reloaded.
					RuleConfigurationFile rcf = new RuleConfigurationFile(dialog.FileName);
					rcf.Load();

					using(ImportDialog importDialog = new ImportDialog())
					{
						// The file just read and the dialog's working copy both go to
						// ImportDialog.
						importDialog.CurrentRules = rcf.Configuration;
						importDialog.DefaultRules = m_configuration;

						// Accepting the import marks changes as pending so Apply or OK saves them.
						// Rejecting it leaves the dialog clean.
						m_isDirty = (importDialog.ShowDialog(this) == DialogResult.OK);
					}
				}
				catch(FileFormatException ex)
				{
					DialogResult dr = MessageBox.Show(this, string.Format("Error in file format of \"{0}\":{1}{2}", 
						dialog.FileName, Environment.NewLine, ex.Message), 
						s_caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				catch(Exception ex)
				{
					DialogResult dr = MessageBox.Show(this, string.Format("Error reading \"{0}\":{1}{2}",
						dialog.FileName, Environment.NewLine, ex.Message), 
						s_caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}

			// Pages are reloaded only when an import was accepted.
			if(m_isDirty)
			{
				ActivatePages();
			}
		}

		private void OnAboutClick(object sender, EventArgs e)
		{
			DialogResult dr = new AboutForm2().ShowDialog(this);
		}

		/// <summary>
		/// ApplyChanges shows its own message and selects the failing tab, so nothing more is done
		/// here.
		/// </summary>
		private void OnApplyClick(object sender, EventArgs e)
		{
			bool dr = ApplyChanges();
		}

		/// <summary>
		/// AddPage subscribes this to every page's ContentChanged.
		/// </summary>
		private void OnPageContentChanged(object sender, EventArgs e)
		{
			// Only the first change needs to enable Apply.
			if(!m_isDirty)
			{
				m_isDirty = true;
				UpdateApplyButton();
			}
		}

		private void UpdateApplyButton()
		{
			c_btnApply.Enabled = m_isDirty;
		}

		/// <summary>
		/// Calls Activate on each page in tab order, then syncs Apply with the dirty flag.
		/// </summary>
		private void ActivatePages()
		{
			foreach(RtfHelpPage page in m_pages)
			{
				page.Activate();
			}

			UpdateApplyButton();
		}

		/// <summary>
		/// Returns false and leaves the file unsaved when a page fails validation or a Deactivate
		/// throws InvalidOperationException. Returns true after saving.
		/// </summary>
		private bool ApplyChanges()
		{
			int i = 0;

			// Every page is validated before any is deactivated. The first invalid page is
			// selected, using the same index as its tab.
			foreach(RtfHelpPage page in m_pages)
			{
				ValidationResult result = page.Validate();
				
				if(!result.IsValid())
				{
					// Example: Acronyms is the fourth entry in m_pages, so if it is invalid, i is
					// 3 and tab 3 is selected.
					TabStrip.SelectedIndex = i;
					SystemSounds.Asterisk.Play();

					DialogResult dr = MessageBox.Show(this, result.Message(), 
						s_caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);

					return false;
				}

				++i;
			}

			foreach(RtfHelpPage page in m_pages)
			{
				try
				{
					page.Deactivate();
				}
				catch(InvalidOperationException)
				{
					// Pages earlier in the list stay deactivated, but nothing is saved.
					return false;
				}
			}

			((TalreLio.CodeObjectModel.Reflection.IPropertyService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService))).
				SetProperty("ConfigurationFolderPath", m_configuration.Options.ConfigurationFolderPath);

			// A fresh instance receives the copy, so the file never shares the dialog's working
			// instance.
			m_configurationFile.Configuration = new RuleConfiguration();

			m_configurationFile.Configuration.SetXmlText(m_configuration.GetXmlText());
			// The file is saved only once its configuration holds the new XML.
			m_configurationFile.Save();

			// Clearing the flag disables Apply and lets a later close skip the prompts.
			m_isDirty = false;
			UpdateApplyButton();

			return true;
		}

		/// <summary>
		/// No is the default button, so pressing Enter keeps the dialog open with its edits.
		/// </summary>
		private bool ConfirmDiscard()
		{
			return DialogResult.Yes == MessageBox.Show(this, "Are you sure you want to discard all changes?", "LorvoLor Configuration", 
				MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
		}

		/// <summary>
		/// action is placed in the message, giving "Before the export, ...". OK is the default
		/// button.
		/// </summary>
		private bool ConfirmApplyBefore(string action)
		{
			return DialogResult.OK == MessageBox.Show(this, "Before the " + action + ", all pending changes will be applied.", 
				"LorvoLor Configuration", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// Must be set before the dialog loads for the pages to receive data. ApplyChanges and
		/// export use it as the save target.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(null)]
		public RuleConfigurationFile ConfigurationFile
		{
			get
			{
				return m_configurationFile;
			}
			set
			{
				m_configurationFile = value;
			}
		}

		/// <summary>
		/// Adds the tab and the list entry together so their indexes stay aligned. Subscribing here
		/// is what lets every page set the dirty flag.
		/// </summary>
		private void AddPage(string title, RtfHelpPage page)
		{
			TabStrip.AddTab(title, page);

			m_pages.Add(page);
			page.ContentChanged += OnPageContentChanged;
			page.Dock = DockStyle.Fill;
		}

		/// <summary>
		/// The topic is reset on every click, so leaving the Rules page brings back the dialog
		/// topic.
		/// </summary>
		public override void c_btnHelp_Click(object sender, EventArgs e)
		{
			ConnectToHelp("LorvoLor.chm", @"Html\Reference\GUI\configurationDialog.htm", false);

			// The dialog topic is the default. It is replaced only while the Rules page is
			// visible.
			foreach(RtfHelpPage page in m_pages)
			{
				if(page.Visible)
				{
					if(page == c_ctlRulesConfiguration)
					{
						ConnectToHelp("LorvoLor.chm", @"Html\Reference\Rules\Pro\ProRules.htm", false);
						break;
					}
				}
			}

			base.c_btnHelp_Click(sender, e);
		}
		#endregion
	}
}

/*
 * Lets the user either write rule templates from a RuleConfiguration into an XML template library
 * file, or read such a file and copy selected templates back onto rules of the same name. The
 * one-argument constructor builds the export view. It fills author, company and email defaults
 * from the property service and lists the first rule of each collection, all checked. The import
 * constructor runs that constructor first, then disables the information fields, empties the list
 * and refills it from the file's named Rule elements. OKButton_Click picks export or import from
 * the enabled state of the library-name box. Editing the output path or checking an item re-runs
 * OnUpdateEnables, which decides whether OK can be pressed.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using TalreLio.CodeItRight.Gui;
using System.Xml;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Util.Resources;

namespace TalreLio.GhostDoc.Gui
{
	/// <summary>
	/// Dialog with two modes. The one-argument constructor exports the first template of each rule
	/// collection to a template library file. The two-argument constructor lists a library file's
	/// templates for import into the configuration.
	/// </summary>
	public sealed class SelectRuleForm : Form
	{
		/// <summary>
		/// Holds the imported template text and enabled flag of one import-mode list item until OK
		/// applies them.
		/// </summary>
		private sealed class ListViewItemData
		{
			/// <summary>
			/// Backing field for RuleText: the InnerText of the file's Rule element, which OK
			/// assigns to the matching rule's T4Template.
			/// </summary>
			private string ruleString;

			/// <summary>
			/// Backing field for Enabled: parsed from the Rule element's Enabled attribute, or true
			/// when that attribute is absent.
			/// </summary>
			private bool enabled;

			public string RuleText
			{
				get
				{
					return ruleString;
				}
				set
				{
					ruleString = value;
				}
			}

			public bool Enabled
			{
				get
				{
					return enabled;
				}
				set
				{
					enabled = value;
				}
			}
		}

		private GroupBox OutputFileGroupBox;

		private FlatTextBox OutputFileTextBox;

		private Infragistics.Win.Misc.UltraButton BrowseButton;

		private GroupBox InformationGroupBox;

		private Label LibraryNameLabel;

		private FlatTextBox LibraryNameTextBox;

		private Label AuthorLabel;

		private FlatTextBox AuthorTextBox;

		private Label CompanyLabel;

		private FlatTextBox CompanyTextBox;

		private Label EmailLabel;

		private FlatTextBox EmailTextBox;

		/// <summary>
		/// InitializeComponent sets this as the list view's SmallImageList, but a later assignment
		/// replaces it with imageList.
		/// </summary>
		private ImageList iconImageList;

		private Infragistics.Win.Misc.UltraButton CheckAllButton;

		private Infragistics.Win.Misc.UltraButton UncheckAllButton;

		private Infragistics.Win.Misc.UltraButton OKButton;

		private Infragistics.Win.Misc.UltraButton CancelBtn;

		private ErrorProvider errorProvider;

		private IContainer components;

		/// <summary>
		/// Holds the folder and rule images plus any custom icons that GetImageIndex appends.
		/// OnResizeIcons replaces the field with a rescaled list, and the indexes in imageLists are
		/// positions in it.
		/// </summary>
		private ImageList imageList;

		/// <summary>
		/// Import assigns T4Template and Enabled on rules looked up through this object, so the
		/// caller's configuration changes only when OK is pressed in import mode.
		/// </summary>
		private RuleConfiguration configuration;

		/// <summary>
		/// Maps an icon name to its index in imageList, so GetImageIndex loads each custom icon
		/// once.
		/// </summary>
		private HybridDictionary imageLists = new HybridDictionary();

		/// <summary>
		/// Index of the Rule image, the third one added in the constructor.
		/// </summary>
		private const int DefaultRuleImageIndex = 2;

		/// <summary>
		/// The same placeholder text is written out literally in the constructor and in
		/// BrowseButton_Click. It stays in the path until OK replaces it.
		/// </summary>
		private const string DefaultOutputFileName = "{LibraryName}.templates.gdp.xml";

		/// <summary>
		/// Each item's Tag depends on the mode: a Rule in export mode and a ListViewItemData in
		/// import mode. OKButton_Click casts the Tag according to the branch it takes.
		/// </summary>
		private FlatListView RuleListView;

		private Label InfoLabel;

		/// <summary>
		/// Receives the XML written during one export. Whatever it holds after the writer is
		/// disposed is the content saved to disk.
		/// </summary>
		private static readonly StringBuilder sb = new StringBuilder(1024);

		public string[] SelectedRules
		{
			get
			{
				string[] array = new string[RuleListView.ListView.CheckedItems.Count];
				return array;
			}
		}

		/// <summary>
		/// Disposing components also disposes the error provider and the two image lists that
		/// InitializeComponent created in that container.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates and places the controls with export wording, and the import constructor later
		/// changes the label and the title. Path edits and item checks are both wired to handlers
		/// that call OnUpdateEnables. CancelBtn carries DialogResult.Cancel, and Enter and Escape
		/// map to OK and Cancel.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			errorProvider = new ErrorProvider(components);
			OutputFileGroupBox = new GroupBox();
			OutputFileTextBox = new FlatTextBox();
			BrowseButton = new Infragistics.Win.Misc.UltraButton();
			InformationGroupBox = new GroupBox();
			LibraryNameLabel = new Label();
			LibraryNameTextBox = new FlatTextBox();
			AuthorLabel = new Label();
			AuthorTextBox = new FlatTextBox();
			CompanyLabel = new Label();
			CompanyTextBox = new FlatTextBox();
			EmailLabel = new Label();
			EmailTextBox = new FlatTextBox();
			iconImageList = new ImageList(components);
			CancelBtn = new Infragistics.Win.Misc.UltraButton();
			OKButton = new Infragistics.Win.Misc.UltraButton();
			InfoLabel = new Label();
			RuleListView = new FlatListView();
			CheckAllButton = new Infragistics.Win.Misc.UltraButton();
			UncheckAllButton = new Infragistics.Win.Misc.UltraButton();
			imageList = new ImageList(components);
			((ISupportInitialize)errorProvider).BeginInit();
			SuspendLayout();
			errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
			errorProvider.ContainerControl = this;
			OutputFileGroupBox.Location = new System.Drawing.Point(10, 10);
			OutputFileGroupBox.Name = "OutputFileGroupBox";
			OutputFileGroupBox.Size = new System.Drawing.Size(404, 63);
			OutputFileGroupBox.TabIndex = 1;
			OutputFileGroupBox.Text = "&Output path:";
			OutputFileTextBox.TextBox.BackColor = System.Drawing.SystemColors.Window;
			OutputFileTextBox.BackColor = System.Drawing.SystemColors.Window;
			OutputFileTextBox.Location = new System.Drawing.Point(10, 24);
			OutputFileTextBox.Name = "OutputFileTextBox";
			OutputFileTextBox.Size = new System.Drawing.Size(307, 22);
			OutputFileTextBox.TabIndex = 2;
			OutputFileTextBox.TextBox.TextChanged += OutputFileTextBox_TextChanged;
			BrowseButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			BrowseButton.Location = new System.Drawing.Point(320, 23);
			BrowseButton.Name = "BrowseButton";
			BrowseButton.Size = new System.Drawing.Size(74, 25);
			BrowseButton.TabIndex = 3;
			BrowseButton.Text = "&Browse...";
			BrowseButton.Click += BrowseButton_Click;
			OutputFileGroupBox.Controls.Add(OutputFileTextBox);
			OutputFileGroupBox.Controls.Add(BrowseButton);
			InformationGroupBox.Location = new System.Drawing.Point(10, 81);
			InformationGroupBox.Name = "InformationGroupBox";
			InformationGroupBox.Size = new System.Drawing.Size(404, 139);
			InformationGroupBox.TabIndex = 4;
			InformationGroupBox.Text = "&Information:";
			LibraryNameLabel.AutoSize = true;
			LibraryNameLabel.Location = new System.Drawing.Point(10, 26);
			LibraryNameLabel.Name = "LibraryNameLabel";
			LibraryNameLabel.Size = new System.Drawing.Size(80, 22);
			LibraryNameLabel.TabIndex = 5;
			LibraryNameLabel.Text = "&Library Name:";
			LibraryNameTextBox.TextBox.BackColor = System.Drawing.SystemColors.Window;
			LibraryNameTextBox.BackColor = System.Drawing.SystemColors.Window;
			LibraryNameTextBox.Location = new System.Drawing.Point(110, 24);
			LibraryNameTextBox.Name = "LibraryNameTextBox";
			LibraryNameTextBox.Size = new System.Drawing.Size(275, 22);
			LibraryNameTextBox.TabIndex = 6;
			AuthorLabel.AutoSize = true;
			AuthorLabel.Location = new System.Drawing.Point(10, 50);
			AuthorLabel.Name = "AuthorLabel";
			AuthorLabel.Size = new System.Drawing.Size(80, 22);
			AuthorLabel.TabIndex = 7;
			AuthorLabel.Text = "&Author:";
			AuthorTextBox.TextBox.BackColor = System.Drawing.SystemColors.Window;
			AuthorTextBox.BackColor = System.Drawing.SystemColors.Window;
			AuthorTextBox.Location = new System.Drawing.Point(110, 48);
			AuthorTextBox.Name = "AuthorTextBox";
			AuthorTextBox.Size = new System.Drawing.Size(275, 22);
			AuthorTextBox.TabIndex = 8;
			CompanyLabel.AutoSize = true;
			CompanyLabel.Location = new System.Drawing.Point(10, 76);
			CompanyLabel.Name = "CompanyLabel";
			CompanyLabel.Size = new System.Drawing.Size(80, 22);
			CompanyLabel.TabIndex = 9;
			CompanyLabel.Text = "&Company:";
			CompanyTextBox.TextBox.BackColor = System.Drawing.SystemColors.Window;
			CompanyTextBox.BackColor = System.Drawing.SystemColors.Window;
			CompanyTextBox.Location = new System.Drawing.Point(110, 74);
			CompanyTextBox.Name = "CompanyTextBox";
			CompanyTextBox.Size = new System.Drawing.Size(275, 22);
			CompanyTextBox.TabIndex = 10;
			EmailLabel.AutoSize = true;
			EmailLabel.Location = new System.Drawing.Point(10, 102);
			EmailLabel.Name = "EmailLabel";
			EmailLabel.Size = new System.Drawing.Size(80, 22);
			EmailLabel.TabIndex = 11;
			EmailLabel.Text = "&Email:";
			EmailTextBox.TextBox.BackColor = System.Drawing.SystemColors.Window;
			EmailTextBox.BackColor = System.Drawing.SystemColors.Window;
			EmailTextBox.Location = new System.Drawing.Point(110, 100);
			EmailTextBox.Name = "EmailTextBox";
			EmailTextBox.Size = new System.Drawing.Size(275, 22);
			EmailTextBox.TabIndex = 12;
			InformationGroupBox.Controls.Add(LibraryNameLabel);
			InformationGroupBox.Controls.Add(LibraryNameTextBox);
			InformationGroupBox.Controls.Add(AuthorLabel);
			InformationGroupBox.Controls.Add(AuthorTextBox);
			InformationGroupBox.Controls.Add(CompanyLabel);
			InformationGroupBox.Controls.Add(CompanyTextBox);
			InformationGroupBox.Controls.Add(EmailLabel);
			InformationGroupBox.Controls.Add(EmailTextBox);
			imageList.ColorDepth = ColorDepth.Depth24Bit;
			imageList.ImageSize = new System.Drawing.Size(16, 16);
			imageList.TransparentColor = System.Drawing.Color.Lime;
			InfoLabel.Location = new System.Drawing.Point(10, 230);
			InfoLabel.Name = "InfoLabel";
			InfoLabel.Size = new System.Drawing.Size(318, 22);
			InfoLabel.TabIndex = 11;
			InfoLabel.Text = "&Select templates to export:";
			iconImageList.ImageSize = new System.Drawing.Size(16, 16);
			RuleListView.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			RuleListView.Location = new System.Drawing.Point(10, 252);
			RuleListView.ListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			RuleListView.ListView.SmallImageList = iconImageList;
			RuleListView.ListView.HideSelection = false;
			RuleListView.ListView.Columns.Add(new ColumnHeader
			{
				Text = "Name",
				Width = 170
			});
			RuleListView.ListView.FullRowSelect = true;
			RuleListView.ListView.View = View.Details;
			RuleListView.Name = "RuleListView";
			RuleListView.Size = new System.Drawing.Size(404, 256);
			RuleListView.TabIndex = 12;
			RuleListView.ListView.CheckBoxes = true;
			RuleListView.ListView.ItemChecked += RuleListView_ItemChecked;
			RuleListView.ListView.SmallImageList = imageList;
			CheckAllButton.BackColor = BackColor;
			CheckAllButton.Text = "C&heck all";
			CheckAllButton.Location = new System.Drawing.Point(10, 517);
			CheckAllButton.Name = "CheckAllButton";
			CheckAllButton.Size = new System.Drawing.Size(80, 25);
			CheckAllButton.TabIndex = 13;
			CheckAllButton.Click += CheckAllButton_Click;
			UncheckAllButton.BackColor = BackColor;
			UncheckAllButton.Text = "&Uncheck all";
			UncheckAllButton.Location = new System.Drawing.Point(95, 517);
			UncheckAllButton.Name = "UncheckAllButton";
			UncheckAllButton.Size = new System.Drawing.Size(88, 25);
			UncheckAllButton.TabIndex = 14;
			UncheckAllButton.Click += UncheckAllButton_Click;
			OKButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			OKButton.Location = new System.Drawing.Point(261, 517);
			OKButton.Name = "OKButton";
			OKButton.Size = new System.Drawing.Size(74, 25);
			OKButton.TabIndex = 15;
			OKButton.Text = "OK";
			OKButton.Click += OKButton_Click;
			CancelBtn.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			CancelBtn.DialogResult = DialogResult.Cancel;
			CancelBtn.Location = new System.Drawing.Point(341, 517);
			CancelBtn.Name = "CancelBtn";
			CancelBtn.Size = new System.Drawing.Size(74, 25);
			CancelBtn.TabIndex = 16;
			CancelBtn.Text = "Cancel";
			CancelBtn.Click += CancelBtn_Click;
			AcceptButton = OKButton;
			CancelButton = CancelBtn;
			ClientSize = new System.Drawing.Size(424, 547);
			base.Controls.Add(RuleListView);
			base.Controls.Add(InfoLabel);
			base.Controls.Add(OKButton);
			base.Controls.Add(CancelBtn);
			base.Controls.Add(UncheckAllButton);
			base.Controls.Add(CheckAllButton);
			base.Controls.Add(OutputFileGroupBox);
			base.Controls.Add(InformationGroupBox);
			MaximizeBox = false;
			MinimizeBox = false;
			Font = new System.Drawing.Font("Tahoma", 8.25f);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Name = "SelectRuleForm";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = Platform.GhostDoc.VersionIndependentName + " - Template Export";
			base.AutoScaleMode = AutoScaleMode.Font;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			((ISupportInitialize)errorProvider).EndInit();
			ResumeLayout(false);
		}

		/// <summary>
		/// InitializeComponent must run first, because every later step uses its controls. The
		/// three images must be added before FillRuleListView, because AddListItem relies on index
		/// 2 and GetImageIndex appends custom icons after those three.
		/// </summary>
		public SelectRuleForm(RuleConfiguration configuration)
		{
			this.configuration = configuration;
			InitializeComponent();
			// The order of these adds sets the indexes: closed folder 0, open folder 1, rule 2.
			// Index 2 is DefaultRuleImageIndex.
			int imageIndex = imageList.Images.Add(Properties.Resources.ClosedFolder, System.Drawing.Color.Lime);
			int imageIndex2 = imageList.Images.Add(Properties.Resources.OpenFolder, System.Drawing.Color.Lime);
			int imageIndex3 = imageList.Images.Add(Properties.Resources.Rule, System.Drawing.Color.Lime);
			// The default output is the Personal folder, with the placeholder kept in the name.
			OutputFileTextBox.TextBox.Text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "{LibraryName}.templates.gdp.xml");
			// Author and company start as the global properties UserName and CompanyName, or as
			// empty text when a property is not defined.
			AuthorTextBox.TextBox.Text = GetGlobalProperty("UserName");
			CompanyTextBox.TextBox.Text = GetGlobalProperty("CompanyName");
			// The email default is the error-report sender setting. When no property service is
			// registered, the box stays empty.
			IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
			if (propertyService != null)
			{
				string text2 = EmailTextBox.TextBox.Text = propertyService.GetProperty("SendErrorReportEmailFrom", string.Empty);
			}
			// Every listed item starts checked, so OK is enabled as soon as the path is not blank.
			FillRuleListView();
			// Runs the handler once with no item so that OK starts in the right enabled state. The
			// handler ignores its arguments.
			RuleListView_ItemChecked(this, new ItemCheckedEventArgs(null));
			// Sizes the single Name column to its header text.
			RuleListView.ListView.AutoResizeColumn(0, ColumnHeaderAutoResizeStyle.HeaderSize);
			// Scales the icons after all images have been added, because the resized list replaces
			// imageList.
			OnResizeIcons();
		}

		/// <summary>
		/// Import mode. The base constructor has already built and filled the export list, and this
		/// constructor discards that list.
		/// </summary>
		public SelectRuleForm(RuleConfiguration configuration, string templateLibraryFilePath)
			: this(configuration)
		{
			// Both the FlatTextBox wrapper and its inner TextBox are disabled, so the fields are
			// read-only in import mode.
			OutputFileTextBox.Enabled = (OutputFileTextBox.TextBox.Enabled = false);
			LibraryNameTextBox.Enabled = (LibraryNameTextBox.TextBox.Enabled = false);
			AuthorTextBox.Enabled = (AuthorTextBox.TextBox.Enabled = false);
			CompanyTextBox.Enabled = (CompanyTextBox.TextBox.Enabled = false);
			EmailTextBox.Enabled = (EmailTextBox.TextBox.Enabled = false);
			BrowseButton.Enabled = false;
			InfoLabel.Text = "&Select templates to import:";
			Text = Platform.GhostDoc.VersionIndependentName + " - Template Import";
			// Clearing the list and re-running the enable check turns OK off. It stays off if the
			// file cannot be loaded or holds no usable rules.
			RuleListView.ListView.Items.Clear();
			RuleListView_ItemChecked(this, new ItemCheckedEventArgs(null));
			// A null result means a missing, empty, locked or malformed file. The dialog then
			// keeps the export defaults in disabled fields and shows an empty list.
			XmlDocument xmlDocument = LoadXmlDocument(templateLibraryFilePath);
			if (xmlDocument == null)
			{
				return;
			}
			// Setting the path raises TextChanged. OK stays disabled here because the list is
			// still empty.
			OutputFileTextBox.TextBox.Text = templateLibraryFilePath;
			// These reads expect the Name, Author, Company and Email elements to exist, which
			// IsValidTemplateLibrary checks before import.
			LibraryNameTextBox.TextBox.Text = xmlDocument.SelectSingleNode("/TemplateLibrary[@product]/Name").InnerText;
			AuthorTextBox.TextBox.Text = xmlDocument.SelectSingleNode("/TemplateLibrary[@product]/Author").InnerText;
			CompanyTextBox.TextBox.Text = xmlDocument.SelectSingleNode("/TemplateLibrary[@product]/Company").InnerText;
			EmailTextBox.TextBox.Text = xmlDocument.SelectSingleNode("/TemplateLibrary[@product]/Email").InnerText;
			// Uses the same XPath that IsValidTemplateLibrary tests, so only Rule elements that
			// carry a Name attribute are taken.
			XmlNodeList elements = xmlDocument.SelectNodes("/TemplateLibrary[@product]/Rules/Rule[@Name]");
			if (elements == null || elements.Count <= 0)
			{
				return;
			}
			// After the refill, the enable check runs again so OK reflects the newly checked
			// items.
			FillRuleListView(elements);
			RuleListView_ItemChecked(this, new ItemCheckedEventArgs(null));
			RuleListView.ListView.AutoResizeColumn(0, ColumnHeaderAutoResizeStyle.HeaderSize);
		}

		/// <summary>
		/// Returns false for a nonexistent path, for a file LoadXmlDocument rejects, or for any
		/// exception, which is logged rather than thrown.
		/// </summary>
		internal static bool IsValidTemplateLibrary(string path)
		{
			try
			{
				if (File.Exists(path))
				{
					XmlDocument xmlDocument = LoadXmlDocument(path);
					// A file counts as a library only if all six header elements exist and at
					// least one Rule carries a Name attribute. Import relies on Name, Author,
					// Company and Email being present.
					if (xmlDocument != null && xmlDocument.SelectSingleNode("/TemplateLibrary[@product]/Name") != null && xmlDocument.SelectSingleNode("/TemplateLibrary[@product]/Company") != null && xmlDocument.SelectSingleNode("/TemplateLibrary[@product]/Author") != null && xmlDocument.SelectSingleNode("/TemplateLibrary[@product]/ModificationDate") != null && xmlDocument.SelectSingleNode("/TemplateLibrary[@product]/Email") != null && xmlDocument.SelectSingleNode("/TemplateLibrary[@product]/Version") != null)
					{
						XmlNodeList xmlNodeList = xmlDocument.SelectNodes("/TemplateLibrary[@product]/Rules/Rule[@Name]");
						if (xmlNodeList != null && xmlNodeList.Count > 0)
						{
							return true;
						}
					}
				}
			}
			catch (Exception exception)
			{
				UnhandledExceptionManager.LogExceptionHandler(exception);
			}
			return false;
		}

		private void BrowseButton_Click(object sender, EventArgs e)
		{
			// Reads the open solution up front. Its location is used only when the output box is
			// empty.
			ISolution currentOpenSolution = ((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).CurrentOpenSolution;
			using (SaveFileDialog saveFileDialog = new SaveFileDialog())
			{
				saveFileDialog.AddExtension = true;
				// The filter's pattern matches the file name that OK produces from the
				// placeholder.
				saveFileDialog.Filter = "Template Library (*.templates.gdp.xml) | *.templates.gdp.xml";
				saveFileDialog.CheckFileExists = false;
				// Suggests the placeholder name. If the user keeps it, OK still replaces
				// {LibraryName} with the entered name.
				saveFileDialog.FileName = "{LibraryName}.templates.gdp.xml";
				if (OutputFileTextBox.TextBox.Text.Length > 0)
				{
					// Starts the dialog in the folder of the current path. Otherwise it uses the
					// open solution's folder, if that folder exists.
					saveFileDialog.InitialDirectory = Path.GetDirectoryName(OutputFileTextBox.TextBox.Text);
				}
				else if (currentOpenSolution != null && currentOpenSolution.Location != null && Directory.Exists(Path.GetDirectoryName(currentOpenSolution.Location)))
				{
					saveFileDialog.InitialDirectory = Path.GetDirectoryName(currentOpenSolution.Location);
				}
				// Restores the process working directory after the dialog closes.
				saveFileDialog.RestoreDirectory = true;
				// Only a confirmed dialog changes the path, and that change raises TextChanged,
				// which re-runs the enable check.
				if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
				{
					OutputFileTextBox.TextBox.Text = saveFileDialog.FileName;
				}
			}
		}

		/// <summary>
		/// Re-evaluates OK whenever the path changes, so a blank path disables it.
		/// </summary>
		private void OutputFileTextBox_TextChanged(object sender, EventArgs e)
		{
			OnUpdateEnables();
		}

		private void RuleListView_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			OnUpdateEnables();
		}

		/// <summary>
		/// Setting Checked on each item raises ItemChecked each time, so the OK state follows
		/// along.
		/// </summary>
		private void CheckAllButton_Click(object sender, EventArgs e)
		{
			CheckedAllItems(checkedValue: true);
		}

		private void UncheckAllButton_Click(object sender, EventArgs e)
		{
			CheckedAllItems(checkedValue: false);
		}

		/// <summary>
		/// CancelBtn's DialogResult is Cancel, so closing here reports Cancel.
		/// </summary>
		private void CancelBtn_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Validates the input, then either serialises the checked rules to the resolved path or
		/// applies the checked imported templates, and closes with OK.
		/// </summary>
		private void OKButton_Click(object sender, EventArgs e)
		{
			// LibraryNameTextBox's inner TextBox is enabled only in export mode, because the
			// import constructor disables it. This flag is what picks the branch, so keep the two
			// in step.
			if (LibraryNameTextBox.TextBox.Enabled)
			{
				// sb is static and shared by every instance, so it is emptied first, or text from
				// an earlier export would be written ahead of this one.
				sb.Length = 0;
				// Removes error marks left by an earlier failed attempt before validating again.
				errorProvider.Clear();
				// If no message service is registered, the failures below are only logged.
				IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
				// The trimmed name is used both as the placeholder value and as the content of the
				// Name element.
				string text = LibraryNameTextBox.TextBox.Text.Trim();
				if (text.Length == 0)
				{
					errorProvider.SetError(LibraryNameTextBox, "Library Name is required.");
				}
				else if (!FileUtilityService.IsValidFileName(text))
				{
					errorProvider.SetError(LibraryNameTextBox, "Library Name is invalid.");
				}
				else if (RuleListView.ListView.CheckedItems.Count > 0)
				{
					// Only the trimmed library name replaces the placeholder. For example,
					// "C:\Docs\{LibraryName}.templates.gdp.xml" with name "Core" becomes
					// "C:\Docs\Core.templates.gdp.xml". That is why the name must pass the
					// file-name check above.
					string text2 = OutputFileTextBox.TextBox.Text.Replace("{LibraryName}", text);
					// The folder of the resolved path. It is created when it does not exist yet.
					string directoryName = Path.GetDirectoryName(text2);
					// A failure to create it is logged and reported, and the export still goes on
					// to the save step.
					if (!Directory.Exists(directoryName))
					{
						try
						{
							Directory.CreateDirectory(directoryName);
						}
						catch (Exception exception)
						{
							UnhandledExceptionManager.LogExceptionHandler(exception);
							if (messageService != null)
							{
								messageService.ShowError(this, "Cannot create directory \"" + directoryName + "\"", Text);
							}
						}
					}
					XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
					xmlWriterSettings.Indent = true;
					// An XmlWriter over a StringBuilder would declare UTF-16, and that need not
					// match how SaveContentToFile writes the file, so no declaration is written.
					xmlWriterSettings.OmitXmlDeclaration = true;
					// Keeps each Rule element's Name and Enabled attributes on the element's own
					// line.
					xmlWriterSettings.NewLineOnAttributes = false;
					// Disposing the writer at the end of this block flushes all output into sb, so
					// the length check that follows sees the complete XML.
					using (XmlWriter xmlWriter = XmlWriter.Create(sb, xmlWriterSettings))
					{
						xmlWriter.WriteStartElement("TemplateLibrary");
						// Every reader path here requires /TemplateLibrary[@product]. Without this
						// attribute, IsValidTemplateLibrary and import find nothing.
						xmlWriter.WriteAttributeString("product", Platform.GhostDoc.VersionIndependentName);
						xmlWriter.WriteAttributeString("format", "1.0");
						xmlWriter.WriteStartElement("Name");
						xmlWriter.WriteValue(text);
						xmlWriter.WriteEndElement();
						xmlWriter.WriteStartElement("Company");
						xmlWriter.WriteValue(CompanyTextBox.TextBox.Text);
						xmlWriter.WriteEndElement();
						xmlWriter.WriteStartElement("Author");
						xmlWriter.WriteValue(AuthorTextBox.TextBox.Text);
						xmlWriter.WriteEndElement();
						xmlWriter.WriteStartElement("ModificationDate");
						// The date is written in the current culture's short format.
						// IsValidTemplateLibrary only checks that the element exists.
						xmlWriter.WriteValue(DateTime.Now.ToShortDateString());
						xmlWriter.WriteEndElement();
						xmlWriter.WriteStartElement("Email");
						xmlWriter.WriteValue(EmailTextBox.TextBox.Text);
						xmlWriter.WriteEndElement();
						xmlWriter.WriteStartElement("Version");
						string text3 = Assembly.GetExecutingAssembly().GetName().Version.ToString();
						if (text3 != null && text3.Length > 0)
						{
							text3 = text3.Substring(0, text3.LastIndexOf('.'));
						}
						xmlWriter.WriteValue(text3);
						xmlWriter.WriteEndElement();
						xmlWriter.WriteStartElement("Rules");
						// Rules are written in list order, and only checked items are written.
						foreach (ListViewItem checkedItem in RuleListView.ListView.CheckedItems)
						{
							xmlWriter.WriteStartElement("Rule");
							// In export mode the Tag is a Rule, set by AddListItem. In import mode
							// it is a ListViewItemData instead.
							xmlWriter.WriteAttributeString("Name", ((Rule)checkedItem.Tag).Name);
							// bool.ToString gives "True" or "False". bool.Parse reads either back
							// on import.
							xmlWriter.WriteAttributeString("Enabled", ((Rule)checkedItem.Tag).Enabled.ToString());
							// WriteValue escapes markup characters in the template. InnerText on
							// import returns the original text.
							xmlWriter.WriteValue(((Rule)checkedItem.Tag).T4Template);
							xmlWriter.WriteEndElement();
						}
						xmlWriter.WriteEndElement();
						xmlWriter.WriteEndElement();
					}
					// When sb is empty nothing is saved, but the dialog still closes with OK.
					if (sb.Length > 0)
					{
						try
						{
							FileUtilityService.SaveContentToFile(text2, sb.ToString());
						}
						catch (Exception exception2)
						{
							UnhandledExceptionManager.LogExceptionHandler(exception2);
							if (messageService != null)
							{
								messageService.ShowError(this, "Cannot save template library to \"" + text2 + "\"", Text);
							}
						}
					}
					// OK is returned after the save attempt, whether or not the attempt succeeded.
					DialogResult = DialogResult.OK;
					Close();
				}
			}
			else if (RuleListView.ListView.CheckedItems.Count > 0)
			{
				// If the file listed the same name twice, both items update the same rule in list
				// order, so the later item's text and flag remain.
				foreach (ListViewItem checkedItem2 in RuleListView.ListView.CheckedItems)
				{
					if (checkedItem2.Checked)
					{
						// Import overwrites the template text and enabled flag of the existing
						// rule with that name. The list only holds names that GetTemplateByName
						// found when it was filled, so this lookup uses the same search.
						Rule rule = GetTemplateByName(configuration, checkedItem2.Text);
						rule.T4Template = ((ListViewItemData)checkedItem2.Tag).RuleText;
						rule.Enabled = ((ListViewItemData)checkedItem2.Tag).Enabled;
					}
				}
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		/// <summary>
		/// Returns a cached image index for each icon name. A rule with no icon gets the default
		/// rule image. The first use of a name loads the embedded image from the rule's own
		/// assembly and appends it, so the first custom icon gets index 3.
		/// </summary>
		private int GetImageIndex(Rule rule)
		{
			if (rule.IconName == null)
			{
				return DefaultRuleImageIndex;
			}
			// HybridDictionary returns null for a missing key, which marks an icon not yet loaded.
			object obj = imageLists[rule.IconName];
			if (obj != null)
			{
				return (int)obj;
			}
			int count = imageList.Images.Count;
			// The image is read from the assembly that defines the rule's runtime type, under the
			// rule's IconName.
			imageList.Images.Add(EmbeddedResources.GetImage(rule.GetType().Assembly, rule.IconName));
			// The count taken before the add is the new image's index. With the three default
			// images, count is 3, so the first custom icon is stored as 3.
			imageLists.Add(rule.IconName, count);
			return count;
		}

		/// <summary>
		/// OK is enabled only when the output path is not blank and at least one item is checked.
		/// </summary>
		private void OnUpdateEnables()
		{
			// A path that is empty or only whitespace disables OK whatever is checked.
			if (OutputFileTextBox.TextBox.Text.Trim().Length == 0)
			{
				OKButton.Enabled = false;
				return;
			}
			// Starts as "nothing checked", and the first checked item found flips it. With no
			// checked items, OK ends up disabled.
			bool checkedValue = true;
			foreach (ListViewItem item in RuleListView.ListView.Items)
			{
				if (item.Checked)
				{
					checkedValue = false;
					break;
				}
			}
			OKButton.Enabled = !checkedValue;
		}

		/// <summary>
		/// Lists only the first rule of each collection, in this fixed order. Empty or null
		/// collections add nothing.
		/// </summary>
		private void FillRuleListView()
		{
			// Suspends layout on the form while the list is rebuilt.
			SuspendLayout();
			RuleListView.ListView.Items.Clear();
			if (configuration.FileRules != null && configuration.FileRules.Count > 0)
			{
				// Each added rule's icon index comes from GetImageIndex, so custom icons are
				// loaded here.
				AddListItem(configuration.FileRules[0]);
			}
			if (configuration.NamespaceRules != null && configuration.NamespaceRules.Count > 0)
			{
				AddListItem(configuration.NamespaceRules[0]);
			}
			if (configuration.ClassRules != null && configuration.ClassRules.Count > 0)
			{
				AddListItem(configuration.ClassRules[0]);
			}
			if (configuration.InterfaceRules != null && configuration.InterfaceRules.Count > 0)
			{
				AddListItem(configuration.InterfaceRules[0]);
			}
			if (configuration.StructRules != null && configuration.StructRules.Count > 0)
			{
				AddListItem(configuration.StructRules[0]);
			}
			if (configuration.EnumRules != null && configuration.EnumRules.Count > 0)
			{
				AddListItem(configuration.EnumRules[0]);
			}
			if (configuration.DelegateRules != null && configuration.DelegateRules.Count > 0)
			{
				AddListItem(configuration.DelegateRules[0]);
			}
			if (configuration.FieldRules != null && configuration.FieldRules.Count > 0)
			{
				AddListItem(configuration.FieldRules[0]);
			}
			if (configuration.EventRules != null && configuration.EventRules.Count > 0)
			{
				AddListItem(configuration.EventRules[0]);
			}
			if (configuration.PropertyRules != null && configuration.PropertyRules.Count > 0)
			{
				AddListItem(configuration.PropertyRules[0]);
			}
			if (configuration.IndexerRules != null && configuration.IndexerRules.Count > 0)
			{
				AddListItem(configuration.IndexerRules[0]);
			}
			if (configuration.ConstructorRules != null && configuration.ConstructorRules.Count > 0)
			{
				AddListItem(configuration.ConstructorRules[0]);
			}
			if (configuration.MethodRules != null && configuration.MethodRules.Count > 0)
			{
				AddListItem(configuration.MethodRules[0]);
			}
			// The property name is spelled as the configuration type defines it.
			if (configuration.JavaScriptVarialbeRules != null && configuration.JavaScriptVarialbeRules.Count > 0)
			{
				AddListItem(configuration.JavaScriptVarialbeRules[0]);
			}
			if (configuration.JavaScriptFunctionRules != null && configuration.JavaScriptFunctionRules.Count > 0)
			{
				AddListItem(configuration.JavaScriptFunctionRules[0]);
			}
			if (configuration.TypeScriptClassRules != null && configuration.TypeScriptClassRules.Count > 0)
			{
				AddListItem(configuration.TypeScriptClassRules[0]);
			}
			if (configuration.TypeScriptInterfaceRules != null && configuration.TypeScriptInterfaceRules.Count > 0)
			{
				AddListItem(configuration.TypeScriptInterfaceRules[0]);
			}
			if (configuration.TypeScriptEnumRules != null && configuration.TypeScriptEnumRules.Count > 0)
			{
				AddListItem(configuration.TypeScriptEnumRules[0]);
			}
			if (configuration.TypeScriptConstructorRules != null && configuration.TypeScriptConstructorRules.Count > 0)
			{
				AddListItem(configuration.TypeScriptConstructorRules[0]);
			}
			if (configuration.TypeScriptPropertyRules != null && configuration.TypeScriptPropertyRules.Count > 0)
			{
				AddListItem(configuration.TypeScriptPropertyRules[0]);
			}
			if (configuration.TypeScriptIndexerRules != null && configuration.TypeScriptIndexerRules.Count > 0)
			{
				AddListItem(configuration.TypeScriptIndexerRules[0]);
			}
			if (configuration.TypeScriptMethodRules != null && configuration.TypeScriptMethodRules.Count > 0)
			{
				AddListItem(configuration.TypeScriptMethodRules[0]);
			}
			if (configuration.TypeScriptMemberVariableRules != null && configuration.TypeScriptMemberVariableRules.Count > 0)
			{
				AddListItem(configuration.TypeScriptMemberVariableRules[0]);
			}
			if (configuration.TypeScriptVariableRules != null && configuration.TypeScriptVariableRules.Count > 0)
			{
				AddListItem(configuration.TypeScriptVariableRules[0]);
			}
			ResumeLayout(false);
		}

		/// <summary>
		/// Lists the file's rules that exist in the configuration, each checked and showing the
		/// default rule image.
		/// </summary>
		private void FillRuleListView(XmlNodeList elements)
		{
			SuspendLayout();
			RuleListView.ListView.Items.Clear();
			foreach (XmlNode element in elements)
			{
				// Skips non-element nodes in the node list.
				if (!(element is XmlElement xmlElement))
				{
					continue;
				}
				// The XPath filter guarantees the Name attribute exists, so reading Value here is
				// safe.
				string value = xmlElement.Attributes["Name"].Value;
				// Rules in the file with no rule of the same name in the configuration are left
				// out silently.
				if (GetTemplateByName(configuration, value) != null)
				{
					// Index 2 is DefaultRuleImageIndex, the plain rule image, because imported
					// rules carry no icon name.
					ListViewItem listViewItem = new ListViewItem(xmlElement.Attributes["Name"].Value, 2);
					listViewItem.Checked = true;
					// An Enabled value that bool.Parse cannot read, such as "yes", throws out of
					// the import constructor.
					listViewItem.Tag = new ListViewItemData
					{
						RuleText = xmlElement.InnerText,
						Enabled = ((xmlElement.Attributes["Enabled"] != null) ? bool.Parse(xmlElement.Attributes["Enabled"].Value) : true)
					};
					ListViewItem value2 = RuleListView.ListView.Items.Add(listViewItem);
				}
			}
			ResumeLayout(false);
		}

		/// <summary>
		/// Sets every item's checked state, checked or not, according to checkedValue.
		/// </summary>
		private void CheckedAllItems(bool checkedValue)
		{
			foreach (ListViewItem item in RuleListView.ListView.Items)
			{
				item.Checked = checkedValue;
			}
		}

		/// <summary>
		/// Export items start checked and keep the Rule itself in Tag, which OK reads when writing.
		/// </summary>
		private void AddListItem(Rule rule)
		{
			ListViewItem value = RuleListView.ListView.Items.Add(new ListViewItem(rule.Name, GetImageIndex(rule))
			{
				Checked = true,
				Tag = rule
			});
		}

		/// <summary>
		/// Returns the value of the first global property with this exact name. It returns an empty
		/// string when no such property exists or the list is null.
		/// </summary>
		private static string GetGlobalProperty(string propertyName)
		{
			// Names are compared with string ==, so the match is ordinal and case-sensitive.
			GlobalProperty[] globalProperties = ((IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService))).GetGlobalProperties();
			if (globalProperties != null)
			{
				int num = globalProperties.Length;
				for (int i = 0; i < num; i++)
				{
					GlobalProperty globalProperty = globalProperties[i];
					if (globalProperty.Name == propertyName)
					{
						return globalProperty.Value;
					}
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns null for a missing, empty, unreadable or malformed file, and logs any exception.
		/// FileShare.None makes the open fail while another handle holds the file.
		/// </summary>
		private static XmlDocument LoadXmlDocument(string path)
		{
			try
			{
				string text = string.Empty;
				if (File.Exists(path))
				{
					using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None))
					{
						using (StreamReader streamReader = new StreamReader(stream))
						{
							// Trimming matters because an XML declaration must be the very first
							// text, so leading whitespace would make LoadXml fail.
							text = streamReader.ReadToEnd().Trim();
						}
					}
					if (text.Length > 0)
					{
						XmlDocument xmlDocument = new XmlDocument();
						// With no resolver, loading does not fetch external DTDs or entities.
						xmlDocument.XmlResolver = null;
						// LoadXml throws on malformed text, and the catch below turns that into a
						// null result.
						xmlDocument.LoadXml(text);
						return xmlDocument;
					}
				}
			}
			catch (Exception exception)
			{
				UnhandledExceptionManager.LogExceptionHandler(exception);
			}
			return null;
		}

		/// <summary>
		/// Searches the collections in this order and returns the first rule whose name matches. It
		/// returns null when none matches.
		/// </summary>
		private static Rule GetTemplateByName(RuleConfiguration configuration, string name)
		{
			Rule rule = null;
			if (configuration.FileRules != null && configuration.FileRules.Count > 0 && (rule = configuration.FileRules.FindByName(name)) != null)
			{
				return rule;
			}
			if (configuration.NamespaceRules != null && configuration.NamespaceRules.Count > 0 && (rule = configuration.NamespaceRules.FindByName(name)) != null)
			{
				return rule;
			}
			if (configuration.ClassRules != null && configuration.ClassRules.Count > 0 && (rule = configuration.ClassRules.FindByName(name)) != null)
			{
				return rule;
			}
			if (configuration.InterfaceRules != null && configuration.InterfaceRules.Count > 0 && (rule = configuration.InterfaceRules.FindByName(name)) != null)
			{
				return rule;
			}
			if (configuration.StructRules != null && configuration.StructRules.Count > 0 && (rule = configuration.StructRules.FindByName(name)) != null)
			{
				return rule;
			}
			if (configuration.EnumRules != null && configuration.EnumRules.Count > 0 && (rule = configuration.EnumRules.FindByName(name)) != null)
			{
				return rule;
			}
			if (configuration.DelegateRules != null && configuration.DelegateRules.Count > 0 && (rule = configuration.DelegateRules.FindByName(name)) != null)
			{
				return rule;
			}
			if (configuration.FieldRules != null && configuration.FieldRules.Count > 0 && (rule = configuration.FieldRules.FindByName(name)) != null)
			{
				return rule;
			}
			if (configuration.EventRules != null && configuration.EventRules.Count > 0 && (rule = configuration.EventRules.FindByName(name)) != null)
			{
				return rule;
			}
			if (configuration.PropertyRules != null && configuration.PropertyRules.Count > 0 && (rule = configuration.PropertyRules.FindByName(name)) != null)
			{
				return rule;
			}
			if (configuration.IndexerRules != null && configuration.IndexerRules.Count > 0 && (rule = configuration.IndexerRules.FindByName(name)) != null)
			{
				return rule;
			}
			if (configuration.ConstructorRules != null && configuration.ConstructorRules.Count > 0 && (rule = configuration.ConstructorRules.FindByName(name)) != null)
			{
				return rule;
			}
			if (configuration.MethodRules != null && configuration.MethodRules.Count > 0 && (rule = configuration.MethodRules.FindByName(name)) != null)
			{
				return rule;
			}
			if (configuration.JavaScriptVarialbeRules != null && configuration.JavaScriptVarialbeRules.Count > 0 && (rule = configuration.JavaScriptVarialbeRules.FindByName(name)) != null)
			{
				return rule;
			}
			if (configuration.JavaScriptFunctionRules != null && configuration.JavaScriptFunctionRules.Count > 0 && (rule = configuration.JavaScriptFunctionRules.FindByName(name)) != null)
			{
				return rule;
			}
			if (configuration.TypeScriptClassRules != null && configuration.TypeScriptClassRules.Count > 0 && (rule = configuration.TypeScriptClassRules.FindByName(name)) != null)
			{
				return rule;
			}
			if (configuration.TypeScriptInterfaceRules != null && configuration.TypeScriptInterfaceRules.Count > 0 && (rule = configuration.TypeScriptInterfaceRules.FindByName(name)) != null)
			{
				return rule;
			}
			if (configuration.TypeScriptEnumRules != null && configuration.TypeScriptEnumRules.Count > 0 && (rule = configuration.TypeScriptEnumRules.FindByName(name)) != null)
			{
				return rule;
			}
			if (configuration.TypeScriptConstructorRules != null && configuration.TypeScriptConstructorRules.Count > 0 && (rule = configuration.TypeScriptConstructorRules.FindByName(name)) != null)
			{
				return rule;
			}
			if (configuration.TypeScriptPropertyRules != null && configuration.TypeScriptPropertyRules.Count > 0 && (rule = configuration.TypeScriptPropertyRules.FindByName(name)) != null)
			{
				return rule;
			}
			if (configuration.TypeScriptIndexerRules != null && configuration.TypeScriptIndexerRules.Count > 0 && (rule = configuration.TypeScriptIndexerRules.FindByName(name)) != null)
			{
				return rule;
			}
			if (configuration.TypeScriptMethodRules != null && configuration.TypeScriptMethodRules.Count > 0 && (rule = configuration.TypeScriptMethodRules.FindByName(name)) != null)
			{
				return rule;
			}
			if (configuration.TypeScriptMemberVariableRules != null && configuration.TypeScriptMemberVariableRules.Count > 0 && (rule = configuration.TypeScriptMemberVariableRules.FindByName(name)) != null)
			{
				return rule;
			}
			if (configuration.TypeScriptVariableRules != null && configuration.TypeScriptVariableRules.Count > 0 && (rule = configuration.TypeScriptVariableRules.FindByName(name)) != null)
			{
				return rule;
			}
			// Every check above either returned or left rule null, so this line returns null.
			return rule;
		}

		/// <summary>
		/// Scales the 16-pixel icons to the current DPI. ResizeImageList returns a new list, so the
		/// list view is pointed at that new instance.
		/// </summary>
		private void OnResizeIcons()
		{
			// The icon edge length in pixels at the current DPI, based on the 16-pixel design
			// size.
			int num = ControlScale.DPI(16);
			imageList = ControlScale.ResizeImageList(imageList, 16);
			RuleListView.ListView.SmallImageList.ImageSize = new System.Drawing.Size(num, num);
			RuleListView.ListView.SmallImageList = imageList;
			// The error icon is rescaled to the same DPI-based size as the list icons.
			errorProvider.Icon = ControlScale.ResizeIcon(errorProvider.Icon, new System.Drawing.Size(ControlScale.DPI(16), ControlScale.DPI(16)));
		}
	}
}

/*
 * A settings dialog for producing help output from code documentation. The constructor loads the
 * project list and syncs it through the item-checked handler. It then disables most option
 * controls, shows a notice that those options need an upgrade, and fills in a default help folder
 * beside the open solution. Callers read the chosen path and the checked project list entries
 * through two read-only properties. A timer handler checks which help compilers are installed and
 * hands the results to a context object that applies them through queued delegates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using Infragistics.Win;
using Infragistics.Win.Misc;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.Gui;
using FlatListView = TalreLio.CodeItRight.Gui.FlatListView;
using FlatTextBox = TalreLio.CodeItRight.Gui.FlatTextBox;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using Analysis;

namespace DocComments
{
	internal partial class HelpConfigurationForm : Form
	{
		/// <summary>
		/// User-facing validation texts; in the separate-generation text below, the {0} placeholder
		/// is filled with the name of an output format.
		/// </summary>
		private const string ScopeRequiredMessage = "You must select at least one of the Scopes.";
		private const string TagRequiredMessage = "You must provide at least one of the Tags.";
		private const string InvalidImageFolderMessage = "The image folder is invalid.";
		private const string InvalidOutputFolderMessage = "The output folder is invalid.";
		private const string SeparateGenerationMessage =
			"{0} format can only be generated separately from other formats.\nAs an option you can create separate Help Configuration for {0} output.";
		private const string LanguageRequiredMessage = "Must have at least one Code Sample Language selected.";
		/// <summary>
		/// Markers that can end a project list entry's text; SelectedLanguages cuts the entry at
		/// the marker to get the bare name.
		/// </summary>
		private const string NotLoadedSuffix = " (Not Loaded)";
		private const string ToBeLoadedSuffix = " (To Be Loaded)";
		private Label scopesLabel;
		private ComboBox configurationBox;
		private Label labelPrefix;
		private ComboBox patternComboBox;
		private UltraButton browseOutputButton;
		private UltraButton browseImageButton;
		private Label imageFolderLabel;
		private FlatTextBox helpPathTextBox;
		private CheckBox enableCheckBox;
		private PictureBox firstIconBox;
		private UltraButton openHelpButton;
		private GroupBox generalGroupBox;
		private CheckBox chmFormatCheck;
		private CheckBox methodScopeCheckBox;
		private CheckBox helpViewerCheckBox;
		private CheckBox eventScopeCheckBox;
		private CheckBox codeSampleCheckBox;
		private PictureBox codeSampleIconPictureBox;
		private UltraButton loadButton;
		private UltraButton selectTagsButton;
		private Label tagsHeaderLabel;
		private FlatListView projectListView;
		private ImageList languageImageList;
		private ImageLink primaryImageLink;
		private ImageLink benefitsImageLink;
		private GroupBox advancedGroupBox;
		private CheckBox includeCheckBox;
		private CheckBox examplesCheckBox;
		private CheckBox scopePropertiesCheck;
		private CheckBox linkCheckBox;
		private CheckBox scopeEventsCheck;
		private CheckBox codeCheckBox;
		private CheckBox notesCheckBox;
		private FlatTextBox imageFolderTextBox;
		private PictureBox contentIconBox;
		private Label imageFolderHintLabel;
		private FlatTextBox outputFolderTextBox;
		private Label outputFolderLabel;
		private FlatTextBox sampleTextBox;
		private PictureBox sampleIconPictureBox;
		private PictureBox outputIconPictureBox;
		private SuperTooltip superTooltip;
		private Label noticeLabel;
		private FlatTextBox formatTextBox;
		private PictureBox formatIconPictureBox;
		private UltraButton formatButton;
		private Label formatLabel;
		private CheckBox codeLanguageCSharpCheck;
		private CheckBox codeLanguageVisualBasicCheck;
		private CheckBox chmCheckBox;
        private System.Windows.Forms.Panel optionsPanel;
        private System.Windows.Forms.Label proLabel;
        private System.Windows.Forms.LinkLabel helpLinkLabel;
		private ToolTip toolTip;
		private Label languageLabel;
		private ComboBox languageComboBox;
		private Label codeLabel;
		private ComboBox codeComboBox;
		private SuperTooltipInfo scopesTooltipInfo;
		private SuperTooltipInfo largeTooltip;
		private SuperTooltipInfo formatTooltipInfo;
		private SuperTooltipInfo compactTooltip;
		private SuperTooltipInfo proTooltipInfo;
		/// <summary>
		/// Holds designer-created components so that Dispose can release them together.
		/// </summary>
		private System.ComponentModel.Container components;

		public HelpConfigurationForm()
		{
			InitializeComponent();
			this.Icon = VsPackage.AboutBoxIcon;

			var solutionService = (IProjectService) ServiceManager.Services.GetService(
				typeof(IProjectService));
			var curSolution = solutionService.CurrentOpenSolution;

			// The list is filled first so the handler call below and the column sizing see the
			// real entries.
			InitializeProjectList();
			// Runs the check handler once with no item, so controls that depend on which entries
			// are checked start in step with the list.
			OnProjectItemChecked(this, new ItemCheckedEventArgs(null));
			// In Windows Forms, a column width of -1 sizes the column to its longest item.
			projectListView.ListView.Columns[0].Width = -1;
			scopesLabel.Enabled = false;
			chmFormatCheck.Checked = true;
			labelPrefix.Enabled = false;
			patternComboBox.Enabled = false;
			enableCheckBox.Enabled = false;
			enableCheckBox.Checked = true;
			firstIconBox.Enabled = false;
			generalGroupBox.Enabled = false;
			advancedGroupBox.Enabled = false;
			includeCheckBox.Checked = true;
			browseOutputButton.Enabled = false;
			browseImageButton.Enabled = false;
			imageFolderHintLabel.Enabled = false;
			outputFolderTextBox.Enabled = false;
			imageFolderTextBox.Enabled = false;
			outputFolderLabel.Enabled = false;
			sampleTextBox.Enabled = false;
			sampleIconPictureBox.Enabled = false;
			outputIconPictureBox.Enabled = false;
			noticeLabel.Enabled = false;
			formatTextBox.Enabled = false;
			formatButton.Enabled = false;
			formatLabel.Enabled = false;
			codeLanguageCSharpCheck.Enabled = false;
			codeLanguageVisualBasicCheck.Enabled = false;
			chmCheckBox.Enabled = false;
			primaryImageLink.Enabled = false;
			benefitsImageLink.Enabled = false;
			tagsHeaderLabel.Enabled = false;
			projectListView.Enabled = false;
			codeSampleCheckBox.Checked = true;
			// The default is set only when there is an open solution whose folder exists; for a
			// solution at C:\Src\App.sln the path becomes C:\Src\Help, and otherwise the
			// designer's text stays.
			if (curSolution != null)
			{
				if (Directory.Exists(Path.GetDirectoryName(curSolution.Location)))
				{
					helpPathTextBox.TextBox.Text = Path.Combine(Path.GetDirectoryName(curSolution.Location), "Help");
				}
			}
            optionsPanel.Visible = true;
            proLabel.Visible = true;
			proLabel.Text = "Disabled options on this screen are available in the Pro version - ";
            helpLinkLabel.Visible = true;
			helpLinkLabel.Text = "see the benefits of upgrading to GhostDoc Pro";
			// Makes the whole text clickable, not just part of it.
			helpLinkLabel.LinkArea = new LinkArea(0, helpLinkLabel.Text.Length);
			// The layout handler is called directly with empty arguments so the DPI adjustments
			// apply before the form is first shown.
			ApplyDpiLayout(this, EventArgs.Empty);
			ApplyDpiScaling();
			LoadThemes();
		}

		public string HelpFilePath
		{
			get { return helpPathTextBox.TextBox.Text; }
		}

		/// <summary>
		/// Returns the text of every checked entry in the project list, cut at the first not-loaded
		/// or to-be-loaded marker. Each name appears only once, so two checked entries that reduce
		/// to the same name give a single result.
		/// </summary>
		public string[] SelectedLanguages
		{
			get
			{
				var result = new Dictionary<string, string>();
				foreach (ListViewItem item in projectListView.ListView.Items)
				{
					if (item.Checked)
					{
						// For "Core (Not Loaded)" this yields "Core"; a marker found at index 0 is
						// not cut, because the test is > 0, and text with no marker is kept whole.
						string language = item.Text.IndexOf(NotLoadedSuffix) > 0 ? item.Text.Substring(
							   0, item.Text.IndexOf(NotLoadedSuffix)) : item.Text.IndexOf(ToBeLoadedSuffix) > 0 ? item.Text.Substring(
							   0, item.Text.IndexOf(ToBeLoadedSuffix)) : item.Text;
						// The dictionary is used only as a set of names; its values stay null.
						if (!result.ContainsKey(language))
						{
							result.Add(language, null);
						}
					}
				}

				string[] categories = new string[result.Count];
				result.Keys.CopyTo(categories, 0);
				return categories;
			}
		}

		/// <summary>
		/// Runs on a timer thread. It gathers the installed-tool checks into a context and queues
		/// that context's primary and secondary apply steps through the UI invoker service.
		/// </summary>
		private void OnLoadTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			try
			{
				var context = new TimerLoadContext();
				context.owner = this;
				((System.Timers.Timer) sender).Stop();
				context.suppressReset = IsNetFramework4Installed();
				context.hasPendingChange = XmlDocumentationTools.HasHtmlHelpCompiler();
				context.uiInvoker = (UserInterfaceInvokerService) ServiceManager.Services.GetService(
					typeof(UserInterfaceInvokerService));
				FastInvokeDelegate primary = new FastInvokeDelegate(context.ScheduleApplyPrimary);
				// The primary step is queued before the MS Help 2 check, so the secondary flag is
				// set only after that call starts.
				primary.BeginInvokeFast(null, null);
				context.keepSecondaryState = XmlDocumentationTools.HasMsHelp2Compiler();
				FastInvokeDelegate secondary = new FastInvokeDelegate(context.ScheduleApplySecondary);
				secondary.BeginInvokeFast(null, null);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Releases the designer components only on an explicit dispose, then runs the base form's
		/// cleanup on every path.
		/// </summary>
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
	}
}

/*
 * Event handlers for a help-configuration dialog that checks the user's choices before help is
 * generated. The format checkbox handler turns the compiled-help option back off when a help
 * compiler or .NET Framework 4 is missing. The project list handlers keep a suffix on each item's
 * text that marks the project's load state. The remaining handlers manage the configuration list
 * and the folder pickers. The Generate handler validates the inputs in order, creates the output
 * folder, loads deferred projects and strips the suffixes, then closes with DialogResult.OK.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.GhostDoc.Gui;
using Infragistics.Win.Misc;

namespace DocComments
{
	partial class HelpConfigurationForm : Form
	{
        #region Event Handlers

        private void OnFormatCheckedChanged(object sender,
			EventArgs e)
		{
            // Both prerequisites are checked on every toggle, including when the box is being
            // cleared, so each check runs even when its result is not used.
            bool IsChmOk = XmlDocumentationTools.HasHtmlHelpCompiler();
            bool IsNetOk = IsNetFramework4Installed();

            if (chmFormatCheck.Checked)
            {
                //switch off if some problem detected
                if (!IsChmOk || !IsNetOk)
                {
                    //event is catched to avoid second error message to show
                    chmFormatCheck.CheckedChanged -= new EventHandler(OnFormatCheckedChanged);
                    chmFormatCheck.Checked = false;

                    chmFormatCheck.CheckedChanged += new EventHandler(OnFormatCheckedChanged);

                    //present only appropriate error message
                    if (!IsChmOk)
                    {
                        using (CustomMessageBoxWithLinkLabel Message = new CustomMessageBoxWithLinkLabel("You do not have HTML Help Workshop installed.\nYou can download and install it from:",
                            "HTML Help Workshop download.",
                            "http://go.microsoft.com/fwlink/?LinkId=14188"))
                        {
                            Message.ShowDialog(this);
                        }
                        return;
                    }

                    if (!IsNetOk)
                    {
                        using (CustomMessageBoxWithLinkLabel Message = new CustomMessageBoxWithLinkLabel("Microsoft .NET Framework 4 must be installed on this computer" +
                                                            " in order to build help file of the format you selected." +
                                                            "\n\nYou can download and install it from:",
                           "Microsoft .NET Framework download.",
                           "http://www.microsoft.com/download/details.aspx?id=17851"))
                        {
                            Message.ShowDialog(this);
                        }
                        return;
                    }
                }
            }

			// Runs when the box is cleared or was checked with both prerequisites present. A true
			// result skips the button-state update.
			if (ValidateHelpFormat(chmFormatCheck))
			{
				return;
			}
			UpdateButtonState();
		}

		/// <summary>
		/// Many handlers below have empty bodies, so the events they handle cause no action in this
		/// file.
		/// </summary>
		private void OnTagsTextChanged(object sender,
			EventArgs e)
		{}

		private void OnOutputFolderTextChanged(object sender,
			EventArgs e)
		{}

		private void OnImageFolderTextChanged(object sender,
			EventArgs e)
		{}

		private void OnScopeCheckChanged(object sender,
			EventArgs e)
		{}

		private void OnLanguageCheckChanged(object sender,
			EventArgs e)
		{}

		private void OnTagsCheckChanged(object sender,
			EventArgs e)
		{}

		private void OnHelpTypeChanged(object sender,
			EventArgs e)
		{}

		private void OnFormatSelectionChanged(object sender,
			EventArgs e)
		{}

		private void OnLinkLabelClicked(object sender,
			EventArgs e)
		{}

		private void OnProjectsChanged(object sender,
			EventArgs e)
		{}

		private void OnConfigurationChanged(object sender,
			EventArgs e)
		{}

		private void OnConfigurationSelectionChanged(object sender,
			EventArgs e)
		{}

		private void OnExpandAllClicked(object sender,
			EventArgs e)
		{}

		private void OnCollapseAllClicked(object sender,
			EventArgs e)
		{}

        private void OnProjectItemChecking(object sender, ItemCheckEventArgs e)
        {}

	    private void OnProjectItemChecked(object sender, ItemCheckedEventArgs e)
	    {
	        // Items that already carry ToBeLoadedSuffix are skipped, so checking an item twice
	        // never appends the suffix twice.
	        if (e.Item != null && e.Item.Checked && e.Item.Text.IndexOf(ToBeLoadedSuffix) < 0)
	        {
	            var Project = e.Item.Tag as IProject;
                if (Project != null && Project.IsInDeferredState)
                {
                    string Name = e.Item.Text;

                    // The test is > 0 rather than >= 0, so a suffix at the very start of the text
                    // is not treated as a marker. For a name followed by NotLoadedSuffix, the text
                    // before the suffix is kept and ToBeLoadedSuffix is appended to it.
                    if (Name.IndexOf(NotLoadedSuffix) > 0)
                    {
                        Name = Name.Substring(0, Name.IndexOf(NotLoadedSuffix));
                    }
                    e.Item.Text = Name + ToBeLoadedSuffix;
                }
	        }
	    }

	    private void OnSelectAllClicked(object sender,
			EventArgs e)
		{
            // Only ItemCheck is detached, so OnProjectItemChecking does not run once per item
            // during the bulk change. ItemChecked handling is not changed here.
            projectListView.ListView.ItemCheck -= OnProjectItemChecking;
			SetAllChecked(true);
            projectListView.ListView.ItemCheck += OnProjectItemChecking;
		}

		private void OnDeselectAllClicked(object sender,
			EventArgs e)
		{
            projectListView.ListView.ItemCheck -= OnProjectItemChecking;
		    SetAllChecked(false);
            projectListView.ListView.ItemCheck += OnProjectItemChecking;
		}

		private void OnCancelClicked(object sender, EventArgs e)
		{
            Close();
		}

		private void OnFormLoad(object sender,
			EventArgs e)
		{}

        void OnRemoveConfigurationClicked(object sender, EventArgs e)
        {
            // Removal happens only when the user confirms. The code assumes an item is selected,
            // because RemoveAt with index -1 throws.
            var messageService = (NotificationService)ServiceManager.Services.GetService(typeof(NotificationService));

            if (messageService.AskQuestion(this, "Are you sure want to remove this help configuration?", Text))
            {
                int selectedIndex = configurationBox.SelectedIndex;
                configurationBox.Items.RemoveAt(selectedIndex);

                OnCountChanged(selectedIndex);
                if (configurationBox.Items.Count <= 0)
                {
                    configurationBox.Enabled = false;
                    browseImageButton.Enabled = false;
                }
                else if (selectedIndex >= configurationBox.Items.Count)
                {
                    configurationBox.SelectedIndex = selectedIndex - 1;
                }
                else
                {
                    configurationBox.SelectedIndex = selectedIndex;
                }
            }
        }

        private void OnBrowseOutputClicked(object sender, EventArgs e)
        {
            var ProjectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            ISolution solution = ProjectService.CurrentOpenSolution;

            // The dialog opens at the current text, and the textbox changes only on OK. Dispose in
            // finally runs even if ShowDialog throws.
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            try
            {
                dialog.Description = "Please select output folder for generating help:";
                dialog.ShowNewFolderButton = true;
                dialog.SelectedPath = helpPathTextBox.TextBox.Text;

                DialogResult result = dialog.ShowDialog(this);
                if (result == DialogResult.OK)
                {
                    helpPathTextBox.TextBox.Text = dialog.SelectedPath;
                }
            }
            finally
            {
                if (dialog != null) dialog.Dispose();
            }
        }

		private void OnFormShown(object sender,
			EventArgs e)
		{}

        private void OnBrowseImagesClicked(object sender, EventArgs e)
        {
            var ProjectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            ISolution solution = ProjectService.CurrentOpenSolution;

            FolderBrowserDialog dialog = new FolderBrowserDialog();
            try
            {
                dialog.Description = "Please select the folder with images:";
                dialog.ShowNewFolderButton = true;
                // Works the same way as the output-folder browser, but reads and writes
                // formatTextBox.
                dialog.SelectedPath = formatTextBox.TextBox.Text;

                DialogResult result = dialog.ShowDialog(this);
                if (result == DialogResult.OK)
                {
                    formatTextBox.TextBox.Text = dialog.SelectedPath;
                }
            }
            finally
            {
                if (dialog != null) dialog.Dispose();
            }
        }

        private void OnGenerateClicked(object sender, EventArgs e)
        {
            // With no projects listed, the click does nothing and the form stays open.
            if (projectListView.ListView.Items.Count <= 0)
            {
                return;
            }

            // Whitespace is trimmed first, then surrounding quotes, so "  \"C:\\Out\"  " becomes
            // C:\Out. Spaces inside the quotes are kept.
            helpPathTextBox.TextBox.Text = helpPathTextBox.TextBox.Text.Trim().Trim('"');
            formatTextBox.TextBox.Text = formatTextBox.TextBox.Text.Trim().Trim('"');

            var messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));

            // The checks below run in order. Each failing check shows an exclamation, moves focus
            // to the related control and returns, so only the first problem is reported and the
            // form stays open.
            if (!includeCheckBox.Checked && !examplesCheckBox.Checked && !linkCheckBox.Checked
                && !scopePropertiesCheck.Checked && !scopeEventsCheck.Checked
                && !codeCheckBox.Checked && !notesCheckBox.Checked
                && projectListView.ListView.Items.Count > 0)
            {
                messageService.ShowExclamation(this, ScopeRequiredMessage,
                    TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
                includeCheckBox.Focus();
                return;
            }

            if (!codeLanguageCSharpCheck.Checked && !codeLanguageVisualBasicCheck.Checked && !chmCheckBox.Checked)
            {
                messageService.ShowExclamation(this, LanguageRequiredMessage,
                    TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
                codeLanguageCSharpCheck.Focus();
                return;
            }

            // When notesCheckBox is checked, imageFolderTextBox must contain non-blank text.
            if (notesCheckBox.Checked && imageFolderTextBox.TextBox.Text.Trim().Length == 0
                && projectListView.ListView.Items.Count > 0)
            {
                messageService.ShowExclamation(this, TagRequiredMessage,
                    TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
                imageFolderTextBox.TextBox.Focus();
                return;
            }

            // An empty formatTextBox is allowed. A non-empty value must name an existing
            // directory.
            if (formatTextBox.TextBox.Text.Trim().Length > 0 && !Directory.Exists(formatTextBox.TextBox.Text)
                && projectListView.ListView.Items.Count > 0)
            {
                messageService.ShowExclamation(this, InvalidImageFolderMessage,
                    TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
                formatTextBox.TextBox.Focus();
                return;
            }

            // check the output folder
            string OutputFolder = helpPathTextBox.TextBox.Text;
            // The output folder is created when it is missing. Any exception from the creation is
            // reported together with the path instead of being allowed to escape the handler.
            if (!Directory.Exists(OutputFolder))
            {
                try
                {
                    DirectoryInfo TempInfo = Directory.CreateDirectory(OutputFolder);

                    if (!Directory.Exists(OutputFolder))
                    {
                        messageService.ShowExclamation(this, InvalidOutputFolderMessage,
                            TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
                        helpPathTextBox.TextBox.Focus();
                        return;
                    }
                }
                catch (Exception)
                {
                    messageService.ShowExclamation(this, "Cannot create directory \"" + OutputFolder
                        + "\"",
                        TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
                    helpPathTextBox.TextBox.Focus();
                    return;
                }
            }

            // The || short-circuits, so helpViewerCheckBox is validated only when the first call
            // returns false.
            if (ValidateHelpFormat(methodScopeCheckBox) || ValidateHelpFormat(helpViewerCheckBox))
            {
                return;
            }

            DirectoryInfo directoryInfo;
            string dir = helpPathTextBox.TextBox.Text;
            if (!Directory.Exists(dir))
            {
                directoryInfo = Directory.CreateDirectory(dir);
            }

            // Deferred projects are loaded before the suffixes are stripped and before the form
            // closes with OK.
            LoadDeferredProjects();

            // to remove system suffix
            foreach (ListViewItem item in projectListView.ListView.Items)
            {
                // Removes NotLoadedSuffix and anything after it from each item's text, so the list
                // shows plain names once loading has been requested.
                if (item.Text.IndexOf(NotLoadedSuffix) > 0)
                {
                    item.Text = item.Text.Substring(0, item.Text.IndexOf(NotLoadedSuffix));
                }
            }

            // Setting DialogResult tells the caller the configuration was accepted.
            // OnCancelClicked closes without setting it.
            DialogResult = DialogResult.OK;
            Close();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Looks up a project hierarchy by its unique name through the solution service obtained
        /// from the package service. It returns null when that service is unavailable, and
        /// otherwise whatever value the lookup writes to its out parameter. The HRESULT the call
        /// returns is not checked.
        /// </summary>
        private static IVsHierarchy GetHierarchyForPath(string strHierarchy)
        {
            IVsHierarchy ivsHier = null;
            IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            var vsSolution = (IVsSolution)packageService.GetService(typeof(SVsSolution));
            if (vsSolution != null)
                vsSolution.GetProjectOfUniqueName(strHierarchy, out ivsHier);

            return ivsHier;
        }

        #endregion
    }

}

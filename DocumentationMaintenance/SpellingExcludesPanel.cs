/*
 * Builds a two-list editor for the open solution's spelling ignore settings: one list holds
 * ignored file paths relative to the solution directory, the other holds ignored extensions. The
 * constructor must run InitializeComponent, then LoadSettings, then the extension selection
 * handler. That order lets LoadSettings fill controls that already exist, and lets the button
 * states match the loaded selection. Add, Edit and Remove handlers change only the list box items,
 * and selection-change handlers turn the Edit and Remove buttons on or off. OnAdjustLayout
 * repositions lists and buttons on every Resize, and the panel's Refresh reads the list boxes and
 * hands them to SolutionPropertyService.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc.Gui;
using TalreLio.GhostDoc.Gui.Dialogs;
using TalreLio.Spelling.Services;
using TalreLio.Spelling.State;
using TalreLio.CodeItRight.Gui;
using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Panel that edits the solution's spelling ignore lists, held as file paths and extensions;
    /// edits stay in the list boxes until Refresh writes them back.
    /// </summary>
    internal class SpellingExcludesPanel : UserControl, IDescribable
    {
        /// <summary>
        /// Caption text handed out by Description2.
        /// </summary>
        private const string DescriptionText = "Spelling Ignore List";
        private const string EmptyItemText = "<empty>";

        private GroupBox excludeFileGroupBox;
        private FlatListBox excludeFileListBox;
        private UltraButton addExcludeFileButton;
        private UltraButton removeExcludeFileButton;
        private GroupBox solutionIgnoreListGroupBox;
        private FlatListBox solutionIgnoreListBox;
        private UltraButton addSolutionIgnoreListButton;
        private UltraButton editExcludeExtensionButton;
        private UltraButton removeSolutionIgnoreListButton;
        /// <summary>
        /// Disposed together with the panel when Dispose runs with disposing set to true.
        /// </summary>
        private System.ComponentModel.Container components;

        public SpellingExcludesPanel()
        {
            // Must come first, because LoadSettings and the selection handler below use the
            // controls and handlers it creates.
            InitializeComponent();
            LoadSettings();
            // Sets the Edit and Remove extension buttons from the selection LoadSettings left
            // behind, including when the list is empty.
            OnExtensionSelectedIndexChanged(solutionIgnoreListBox, EventArgs.Empty);
        }

        /// <summary>
        /// Supplies the caption for this panel through IDescribable.
        /// </summary>
        public string Description2()
        {
            return DescriptionText;
        }

        protected override void Dispose(bool disposing)
        {
            // Contained components are released only on an explicit Dispose; the finalizer path
            // passes false and skips them.
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates both group boxes with their lists and buttons and wires every click,
        /// double-click, selection and resize handler. The Add and Edit extension buttons start at
        /// the same point, and only OnAdjustLayout stacks them apart.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            excludeFileGroupBox = new GroupBox();
            excludeFileListBox = new FlatListBox();
            addExcludeFileButton = new UltraButton();
            removeExcludeFileButton = new UltraButton();
            solutionIgnoreListGroupBox = new GroupBox();
            solutionIgnoreListBox = new FlatListBox();
            addSolutionIgnoreListButton = new UltraButton();
            editExcludeExtensionButton = new UltraButton();
            removeSolutionIgnoreListButton = new UltraButton();
            excludeFileGroupBox.SuspendLayout();
            solutionIgnoreListGroupBox.SuspendLayout();
            SuspendLayout();

            excludeFileGroupBox.Location = new Point(18, 12);
            excludeFileGroupBox.Name = "ExcludeFileGroupBox";
            excludeFileGroupBox.Size = new Size(252, 136);
            excludeFileGroupBox.TabIndex = 1;
            excludeFileGroupBox.TabStop = false;
            excludeFileGroupBox.Text = "Ignore Files:";
            excludeFileGroupBox.Controls.Add(excludeFileListBox);
            excludeFileGroupBox.Controls.Add(addExcludeFileButton);
            excludeFileGroupBox.Controls.Add(removeExcludeFileButton);

            excludeFileListBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            excludeFileListBox.Location = new Point(8, 20);
            excludeFileListBox.BackColor = SystemColors.Window;
            excludeFileListBox.Name = "ExcludeFileListBox";
            excludeFileListBox.Size = new Size(242, 105);
            excludeFileListBox.TabIndex = 2;
            excludeFileListBox.ListBox.FormattingEnabled = true;
            excludeFileListBox.ListBox.SelectionMode = SelectionMode.MultiExtended;
            excludeFileListBox.ListBox.SelectedIndexChanged += new EventHandler(OnExcludeFileSelectedIndexChanged);

            addExcludeFileButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            addExcludeFileButton.Location = new Point(257, 35);
            addExcludeFileButton.Name = "AddExcludeFileButton";
            addExcludeFileButton.Size = new Size(74, 25);
            addExcludeFileButton.TabIndex = 3;
            addExcludeFileButton.Text = "Add...";
            addExcludeFileButton.Click += new EventHandler(OnAddExcludeFileClick);

            removeExcludeFileButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            removeExcludeFileButton.Location = new Point(257, 93);
            removeExcludeFileButton.Name = "RemoveExcludeFileButton";
            removeExcludeFileButton.Size = new Size(74, 25);
            removeExcludeFileButton.TabIndex = 4;
            removeExcludeFileButton.Text = "Remove...";
            removeExcludeFileButton.Click += new EventHandler(OnRemoveExcludeFileClick);

            solutionIgnoreListGroupBox.Location = new Point(18, 158);
            solutionIgnoreListGroupBox.Name = "SolutionIgnoreListGroupBox";
            solutionIgnoreListGroupBox.Size = new Size(252, 136);
            solutionIgnoreListGroupBox.TabIndex = 5;
            solutionIgnoreListGroupBox.TabStop = false;
            solutionIgnoreListGroupBox.Text = "Ignore Files by Extension:";
            solutionIgnoreListGroupBox.Controls.Add(solutionIgnoreListBox);
            solutionIgnoreListGroupBox.Controls.Add(addSolutionIgnoreListButton);
            solutionIgnoreListGroupBox.Controls.Add(editExcludeExtensionButton);
            solutionIgnoreListGroupBox.Controls.Add(removeSolutionIgnoreListButton);

            solutionIgnoreListBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            solutionIgnoreListBox.Location = new Point(8, 20);
            solutionIgnoreListBox.BackColor = SystemColors.Window;
            solutionIgnoreListBox.Name = "SolutionIgnoreListBox";
            solutionIgnoreListBox.Size = new Size(242, 105);
            solutionIgnoreListBox.TabIndex = 6;
            solutionIgnoreListBox.ListBox.FormattingEnabled = true;
            solutionIgnoreListBox.ListBox.DoubleClick += new EventHandler(OnExtensionDoubleClick);
            solutionIgnoreListBox.ListBox.SelectionMode = SelectionMode.MultiExtended;
            solutionIgnoreListBox.ListBox.SelectedIndexChanged += new EventHandler(OnExtensionSelectedIndexChanged);

            addSolutionIgnoreListButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            addSolutionIgnoreListButton.Location = new Point(257, 35);
            addSolutionIgnoreListButton.Name = "AddSolutionIgnoreListButton";
            addSolutionIgnoreListButton.Size = new Size(74, 25);
            addSolutionIgnoreListButton.TabIndex = 7;
            addSolutionIgnoreListButton.Text = "Add...";
            addSolutionIgnoreListButton.Click += new EventHandler(OnAddExtensionClick);

            editExcludeExtensionButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            editExcludeExtensionButton.Location = new Point(257, 35);
            editExcludeExtensionButton.Name = "EditExcludeExtensionButton";
            editExcludeExtensionButton.Size = new Size(74, 25);
            editExcludeExtensionButton.TabIndex = 8;
            editExcludeExtensionButton.Text = "Edit...";
            editExcludeExtensionButton.Click += new EventHandler(OnEditExtensionClick);

            removeSolutionIgnoreListButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            removeSolutionIgnoreListButton.Location = new Point(257, 93);
            removeSolutionIgnoreListButton.Name = "RemoveSolutionIgnoreListButton";
            removeSolutionIgnoreListButton.Size = new Size(74, 25);
            removeSolutionIgnoreListButton.TabIndex = 9;
            removeSolutionIgnoreListButton.Text = "Remove...";
            removeSolutionIgnoreListButton.Click += new EventHandler(OnRemoveExtensionClick);

            Controls.Add(excludeFileGroupBox);
            Controls.Add(solutionIgnoreListGroupBox);
            Dock = DockStyle.Fill;
            Font = new Font("Tahoma", 8.25f);
            Name = "SpellingExcludesPanel";
            Size = new Size(424, 280);
            Resize += new EventHandler(OnAdjustLayout);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScaleDimensions = new SizeF(6f, 13f);
            excludeFileGroupBox.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Shows the file picker with the current entries, then appends each chosen file as a path
        /// relative to the solution's directory.
        /// </summary>
        private void OnAddExcludeFileClick(object sender, EventArgs e)
        {
            try {
                Collection<string> existingFiles = new Collection<string>();
                // The foreach casts each item to string, so a non-string item would throw here;
                // the catch below logs that failure.
                foreach (string item in excludeFileListBox.ListBox.Items) {
                    existingFiles.Add(item.ToString());
                }
                using (AddExcludeFileForm form = new AddExcludeFileForm(existingFiles)) {
                    if (form.ShowDialog(this) == DialogResult.OK) {
                        IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                        // CurrentOpenSolution is used without a null check; this relies on
                        // LoadSettings disabling the Add button when no solution is open.
                        string basePath = Path.GetDirectoryName(projectService.CurrentOpenSolution.Location);
                        // A null or empty selection from the dialog adds nothing.
                        FileCollection files = form.SelectedFiles;
                        if (files != null) {
                            if (files.Count > 0) {
                                for (int index = 0; index < files.Count; index++) {
                                    FileCollection.FileItem file = files[index];
                                    // Paths are stored relative to the solution directory.
                                    // Duplicates are not filtered here; the dialog is given the
                                    // existing entries instead.
                                    excludeFileListBox.ListBox.Items.Add(FileUtilityService.AbsoluteToRelativePath(basePath, file.FileName));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                // A failure is logged and not rethrown, so files added before the failing one stay
                // in the list.
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Confirms with the user before removing every selected file entry. The panel's Text
        /// serves as the question's caption, and nothing happens when no item is selected.
        /// </summary>
        private void OnRemoveExcludeFileClick(object sender, EventArgs e)
        {
            ListBox listBox = excludeFileListBox.ListBox;
            if (listBox.SelectedIndices != null) {
                if (listBox.SelectedIndices.Count > 0) {
                    string message = "Are you sure want to remove these files?";
                    // A single selection gets the singular wording.
                    if (listBox.SelectedIndices.Count == 1) {
                        message = "Are you sure want to remove this file?";
                    }
                    // AskQuestion returning false leaves the list untouched.
                    GrowlMessageService messageService = (GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService));
                    if (messageService.AskQuestion(this, message, Text)) {
                        // Selected items are collected first, because removing items while walking
                        // SelectedIndices shifts the remaining indices.
                        ArrayList selectedItems = new ArrayList();
                        foreach (int index in listBox.SelectedIndices) {
                            selectedItems.Add(listBox.Items[index]);
                        }
                        // Remove drops the first equal item, so with duplicate entries the visible
                        // result is the same whichever copy was selected.
                        foreach (object item in selectedItems) {
                            listBox.Items.Remove(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the Remove file button enabled only while at least one file entry is selected; the
        /// Add button is not affected.
        /// </summary>
        private void OnExcludeFileSelectedIndexChanged(object sender, EventArgs e)
        {
            ListBox listBox = excludeFileListBox.ListBox;
            bool hasSelection;
            if (listBox.SelectedItems != null) {
                hasSelection = listBox.SelectedItems.Count > 0;
            }
            else {
                hasSelection = false;
            }
            removeExcludeFileButton.Enabled = hasSelection;
        }

        /// <summary>
        /// Appends the extension the dialog returns, exactly as typed there, after the user
        /// confirms with OK.
        /// </summary>
        private void OnAddExtensionClick(object sender, EventArgs e)
        {
            using (AddEditExcludeExtensionForm form = new AddEditExcludeExtensionForm()) {
                if (form.ShowDialog(this) == DialogResult.OK) {
                    // No duplicate check is made; the same extension can be added twice.
                    solutionIgnoreListBox.ListBox.Items.Add(form.Extension);
                }
            }
        }

        /// <summary>
        /// Replaces a single extension entry in place with the dialog's result, so the item keeps
        /// its position in the list.
        /// </summary>
        private void OnEditExtensionClick(object sender, EventArgs e)
        {
            ListBox listBox = solutionIgnoreListBox.ListBox;
            // In a multi-select list SelectedIndex is the lowest selected index, so only that one
            // entry is edited. Double-click also comes here.
            if (listBox.SelectedIndex < 0) {
                return;
            }
            using (AddEditExcludeExtensionForm form = new AddEditExcludeExtensionForm()) {
                // The dialog is prefilled with the current value so the user edits rather than
                // retypes it.
                form.Extension = listBox.Items[listBox.SelectedIndex] as string;
                if (form.ShowDialog(this) == DialogResult.OK) {
                    // The dialog is modal, so the selection cannot change between opening it and
                    // writing back.
                    listBox.Items[listBox.SelectedIndex] = form.Extension;
                }
            }
        }

        /// <summary>
        /// Works like OnRemoveExcludeFileClick for the extension list. It asks for confirmation,
        /// collects the selected items first and then removes them one by one.
        /// </summary>
        private void OnRemoveExtensionClick(object sender, EventArgs e)
        {
            ListBox listBox = solutionIgnoreListBox.ListBox;
            if (listBox.SelectedIndices != null) {
                if (listBox.SelectedIndices.Count > 0) {
                    string message = "Are you sure want to remove these extensions?";
                    if (listBox.SelectedIndices.Count == 1) {
                        message = "Are you sure want to remove this extension?";
                    }
                    GrowlMessageService messageService = (GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService));
                    if (messageService.AskQuestion(this, message, Text)) {
                        ArrayList selectedItems = new ArrayList();
                        foreach (int index in listBox.SelectedIndices) {
                            selectedItems.Add(listBox.Items[index]);
                        }
                        foreach (object item in selectedItems) {
                            listBox.Items.Remove(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Forwards to the edit handler, which returns early when nothing is selected, so a
        /// double-click on an empty list does nothing.
        /// </summary>
        private void OnExtensionDoubleClick(object sender, EventArgs e)
        {
            OnEditExtensionClick(sender, e);
        }

        /// <summary>
        /// Edit and Remove share one enabled state that follows the selection. The constructor also
        /// calls this once so the buttons match the selection LoadSettings set.
        /// </summary>
        private void OnExtensionSelectedIndexChanged(object sender, EventArgs e)
        {
            ListBox listBox = solutionIgnoreListBox.ListBox;
            bool hasSelection;
            if (listBox.SelectedItems != null) {
                hasSelection = listBox.SelectedItems.Count > 0;
            }
            else {
                hasSelection = false;
            }
            removeSolutionIgnoreListButton.Enabled = hasSelection;
            editExcludeExtensionButton.Enabled = hasSelection;
        }

        private void OnAdjustLayout(object sender, EventArgs e)
        {
            // Each group box stretches to the panel's right edge, and the list leaves room for the
            // button column plus a 12 px gap. With a panel width of 424 and ControlScale.DPI(n)
            // returning n, the group is 406 wide, the list 406 - 8 - 74 - 12 = 312, and the
            // buttons start at 8 + 312 + 5 = 325.
            excludeFileGroupBox.Width = Width - excludeFileGroupBox.Left;
            excludeFileListBox.Width = excludeFileGroupBox.Width - excludeFileListBox.Left - addExcludeFileButton.Width - ControlScale.DPI(12);
            int fileButtonsLeft = excludeFileListBox.Left + excludeFileListBox.Width + ControlScale.DPI(5);
            // Buttons sit 1 px above the list's top and are stacked 5 px apart.
            addExcludeFileButton.Location = new Point(fileButtonsLeft, excludeFileListBox.Location.Y - ControlScale.DPI(1));
            removeExcludeFileButton.Location = new Point(fileButtonsLeft, addExcludeFileButton.Location.Y + addExcludeFileButton.Height + ControlScale.DPI(5));

            // The extension group uses the same formula as the file group. Assuming DPI(n) returns
            // n and buttons are 25 high, Add sits at y 19, Edit at 19 + 25 + 5 = 49 and Remove at
            // 49 + 25 + 5 = 79.
            solutionIgnoreListGroupBox.Width = Width - solutionIgnoreListGroupBox.Left;
            solutionIgnoreListBox.Width = solutionIgnoreListGroupBox.Width - solutionIgnoreListBox.Left - addSolutionIgnoreListButton.Width - ControlScale.DPI(12);
            int extensionButtonsLeft = solutionIgnoreListBox.Left + solutionIgnoreListBox.Width + ControlScale.DPI(5);
            addSolutionIgnoreListButton.Location = new Point(extensionButtonsLeft, solutionIgnoreListBox.Location.Y - ControlScale.DPI(1));
            editExcludeExtensionButton.Location = new Point(extensionButtonsLeft, addSolutionIgnoreListButton.Location.Y + addSolutionIgnoreListButton.Height + ControlScale.DPI(5));
            removeSolutionIgnoreListButton.Location = new Point(extensionButtonsLeft, editExcludeExtensionButton.Location.Y + editExcludeExtensionButton.Height + ControlScale.DPI(5));
        }

        /// <summary>
        /// Hides Control.Refresh rather than overriding it, so only a call through a
        /// SpellingExcludesPanel reference saves the lists; a call through a Control reference runs
        /// the base Refresh.
        /// </summary>
        public new void Refresh()
        {
            // Both services are looked up again on each call instead of being cached in fields.
            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            // With no solution open nothing is written, and the stored settings stay as they were.
            if (projectService.CurrentOpenSolution == null) {
                return;
            }
            // Without a SolutionPropertyService nothing is saved.
            SolutionPropertyService propertyService = (SolutionPropertyService)ServiceManager.Services.GetService(typeof(SolutionPropertyService));
            if (propertyService != null) {
                // Items are copied into string arrays, so every list item must be a string; the
                // add and edit paths only ever add strings.
                string[] files = new string[excludeFileListBox.ListBox.Items.Count];
                excludeFileListBox.ListBox.Items.CopyTo(files, 0);
                // The service receives the full list exactly as it stands, which is an empty array
                // when every entry was removed.
                propertyService.SetIgnoredFiles(files);
                string[] extensions = new string[solutionIgnoreListBox.ListBox.Items.Count];
                solutionIgnoreListBox.ListBox.Items.CopyTo(extensions, 0);
                propertyService.SetIgnoredExtensions(extensions);
            }
        }

        /// <summary>
        /// Fills both lists from the solution's stored settings and sets the initial enabled state
        /// of each control. Only the file list is cleared first; the extension list is empty
        /// anyway, because this runs once from the constructor.
        /// </summary>
        private void LoadSettings()
        {
            // Selection-dependent buttons start disabled until a selection event enables them.
            removeExcludeFileButton.Enabled = removeSolutionIgnoreListButton.Enabled = editExcludeExtensionButton.Enabled = false;
            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            if (projectService.CurrentOpenSolution == null) {
                // With no solution open, every button and both lists are disabled, so the later
                // selection handler call cannot enable anything. The Remove buttons were already
                // turned off on the line above.
                addExcludeFileButton.Enabled = addSolutionIgnoreListButton.Enabled = editExcludeExtensionButton.Enabled = false;
                excludeFileListBox.Enabled = false;
                solutionIgnoreListBox.Enabled = false;
                solutionIgnoreListBox.ListBox.Enabled = false;
                return;
            }
            SolutionPropertyService propertyService = (SolutionPropertyService)ServiceManager.Services.GetService(typeof(SolutionPropertyService));
            if (propertyService != null) {
                excludeFileListBox.ListBox.Items.Clear();
                foreach (IgnoreFile file in propertyService.IgnoredFileItems) {
                    // Entries whose FileInfo is null are not listed, and Refresh saves only what
                    // is listed, so such entries leave the ignored files the next time Refresh
                    // runs.
                    if (file.FileInfo != null) {
                        // The relative path is stored, in the same form OnAddExcludeFileClick adds
                        // and Refresh saves.
                        excludeFileListBox.ListBox.Items.Add(file.RelFilePath);
                    }
                }
                // Selecting the first item raises SelectedIndexChanged, which enables the matching
                // Remove button.
                if (excludeFileListBox.ListBox.Items.Count > 0) {
                    excludeFileListBox.ListBox.SelectedIndex = 0;
                }
                foreach (IgnoreExtension extension in propertyService.IgnoredExtensionItems) {
                    // Every stored extension is listed without filtering, unlike the file entries
                    // above.
                    solutionIgnoreListBox.ListBox.Items.Add(extension.Extension);
                }
                if (solutionIgnoreListBox.ListBox.Items.Count > 0) {
                    // Selects the first extension, so Edit and Remove start enabled whenever the
                    // list has entries.
                    solutionIgnoreListBox.ListBox.SelectedIndex = 0;
                }
            }
        }
    }
}

/*
 * Backs a help-generation configuration form: it fills a checked list with the open solution's
 * projects, tracks which projects are deferred (not yet loaded), and loads deferred checked
 * projects on request. The load button is enabled only when at least one project is checked, a
 * help path is entered and at least one of four format check boxes is set. Format check boxes are
 * validated so that conflicting formats are not combined. Theme names are read from an embedded
 * zip archive into a combo box. The list view's ItemChecked handler is detached while the list is
 * rebuilt so that programmatic checks do not reach it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc.Gui;
using TalreLio.Core.Services;
using Microsoft.Win32;
using System.Collections.Generic;
using System.IO;
using Infragistics.Win.Misc;
using Microsoft.VisualStudio.Shell.Interop;
using ICSharpCode.SharpZipLib.Zip;
using System.Globalization;
using TalreLio.Core.Utils;

namespace DocComments
{
   internal partial class HelpConfigurationForm : Form
   {
      /// <summary>
      /// Collects a hierarchy for each checked project that is still deferred and hands them to the
      /// loader in one call; checked items whose Tag is not an IProject, or whose hierarchy lookup
      /// by unique name returns null, are skipped.
      /// </summary>
      private void LoadDeferredProjects()
      {
         List<IVsHierarchy> projectsWithNotLoadedChildren = new List<IVsHierarchy>();
         // The array is only used to decide whether the checked items are enumerated; its elements
         // are never filled.
         string[] projects = this.projectListView.ListView.CheckedItems != null ? new string[this.projectListView.ListView.CheckedItems.Count] : null;
         if(projects != null)
         {
            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            for (IEnumerator enumerator = this.projectListView.ListView.CheckedItems.GetEnumerator(); enumerator.MoveNext(); )
            {
               ListViewItem item = (ListViewItem)enumerator.Current;
               IProject project = item.Tag as IProject;
               if(project != null)
               {
                  if(project.IsInDeferredState)
                  {
                     IVsHierarchy hierarchy = GetHierarchyForPath(project.UniqueName);
                     if(hierarchy != null)
                     {
                        projectsWithNotLoadedChildren.Add(hierarchy);
                     }
                  }
               }
            }
         }

         if (projectsWithNotLoadedChildren != null)
         {
            // The loader is called only when at least one deferred hierarchy was found, so nothing
            // is loaded if every checked project is already loaded.
            if (projectsWithNotLoadedChildren.Count > 0)
            {
               LSLUtility.EnsureProjectsAreLoadedHelper(projectsWithNotLoadedChildren);
            }
         }
      }

      /// <summary>
      /// All three conditions must hold, e.g. two checked projects and a path but no format box set
      /// leaves the button disabled; an empty path alone also disables it.
      /// </summary>
      private void UpdateButtonState()
      {
         bool isProjectSelected = this.projectListView.ListView.CheckedItems.Count > 0;
         UltraButton button = this.loadButton;
         bool enabled = false;

         if(isProjectSelected)
         {
            if(this.helpPathTextBox.TextBox.Text.Length > 0)
            {
               if(this.chmFormatCheck.Checked ||
                  this.methodScopeCheckBox.Checked ||
                  this.helpViewerCheckBox.Checked ||
                  this.eventScopeCheckBox.Checked)
               {
                  enabled = true;
               }
            }
         }

         button.Enabled = enabled;
      }

      /// <summary>
      /// Rebuilds the list from scratch, so calling it again replaces every item rather than
      /// appending.
      /// </summary>
      private void InitializeProjectList()
      {
         this.SuspendLayout();
         this.projectListView.ListView.Items.Clear();
         // Detached so that adding pre-checked items does not raise OnProjectItemChecked during
         // the rebuild; the finally block reattaches it even if the rebuild throws.
         this.projectListView.ListView.ItemChecked -= new ItemCheckedEventHandler(this.OnProjectItemChecked);
         try
         {
            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            ISolution currentSolution = projectService.CurrentOpenSolution;

            if (currentSolution != null)
            {
               ProjectListDictionary projectList = currentSolution.Projects;
               if (projectList != null)
               {
                  int projectsListCount = projectList.Count;
                  for (int i = 0; i < projectsListCount; i++)
                  {
                     IProject project = projectList[i];

                     string relativePath = project.FileName;

                     // find the project kind
                     string projectKind = String.Empty;
                     // The kind doubles as the image key. Java projects use their own extension
                     // upper-cased, e.g. "App.vjsproj" gives ".VJSPROJ"; any other language leaves
                     // the kind empty, which sends the project down the path for items without an
                     // icon.
                     if (project.Language == ProjectLanguage.CSharp)
                        projectKind = ".CSPROJ";
                     else if (project.Language == ProjectLanguage.VisualBasic)
                        projectKind = ".VBPROJ";
                     else if (project.Language == ProjectLanguage.Java)
                        projectKind = Path.GetExtension(project.FileName).ToUpperInvariant();

                     IHandledExceptionService handledExceptionService;

                     try
                     {
                        // Each kind's icon is fetched from the shell once and cached under its
                        // key, so later projects of the same kind reuse it.
                        if(this.projectListView.ListView.SmallImageList != null)
                        {
                           if (!this.projectListView.ListView.SmallImageList.Images.ContainsKey(projectKind))
                           {
                              this.projectListView.ListView.SmallImageList.Images.Add(projectKind, ShellIconHelper.GetFileIcon(relativePath, ShellIconHelper.IconSize.Small, false, this.projectListView.BackColor));
                           }
                        }
                     }
                     catch(Exception ex)
                     {
                        handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                        handledExceptionService.LogExceptionHandler(ex);
                     }

                     string containerName = project.Name;

                     // When any two projects share a name, every project is shown by its unique
                     // name, not only the duplicates.
                     if(currentSolution.HasProjectNameDuplicates())
                     {
                        containerName = project.UniqueName;
                     }

                     if(project.IsInDeferredState)
                     {
                        containerName = String.Concat(containerName, NotLoadedSuffix);
                     }

                     if (projectKind != null && relativePath != null)
                     {
                        // A project gets an icon and is checked only if its kind is known and its
                        // file exists, or it is deferred and so may have no readable file yet.
                        if(projectKind.Length > 0 &&
                           (File.Exists(relativePath) || project.IsInDeferredState))
                        {
                           ListViewItem item = new ListViewItem(new string[] { containerName }, projectKind);
                           item.UseItemStyleForSubItems = true;
                           item.ForeColor = SystemColors.WindowText;
                           item.Checked = true;
                           item.Tag = project;

                           ListViewItem result = this.projectListView.ListView.Items.Add(item);
                           // Skips the branch below, which handles projects that failed the test
                           // above.
                           continue;
                        }
                     }

                     ListViewItem unsupportedItem = new ListViewItem(containerName);
                     // Fallback item has no image key; it starts checked unless the project is
                     // deferred.
                     unsupportedItem.Checked = !project.IsInDeferredState;
                     unsupportedItem.UseItemStyleForSubItems = true;
                     unsupportedItem.ForeColor = SystemColors.WindowText;
                     unsupportedItem.Tag = project;

                     ListViewItem projectsListViewItem = this.projectListView.ListView.Items.Add(unsupportedItem);
                  }
               }
            }
         }
         finally
         {
            this.projectListView.ListView.ItemChecked += new ItemCheckedEventHandler(this.OnProjectItemChecked);
            this.ResumeLayout(false);
         }
      }

      /// <summary>
      /// Each change of Checked raises ItemChecked, so any handler attached at that moment runs
      /// once per changed item.
      /// </summary>
      private void SetAllChecked(bool checked_state)
      {
         foreach (ListViewItem item in this.projectListView.ListView.Items)
         {
            item.Checked = checked_state;
         }
      }

      /// <summary>
      /// Returns true only when the registry key can be opened, i.e. the key exists and is
      /// readable.
      /// </summary>
      private bool IsNetFramework4Installed()
      {
         RegistryKey net4 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\.NETFramework\Policy\v4.0", false);
         if (net4 != null)
         {
            return true;
         }
         return false;
      }

      /// <summary>
      /// Has no body, so calling it has no effect.
      /// </summary>
      private void ReportStatus(string status)
      {
      }

      private void OnIndexChanged(int index)
      {
      }

      private void OnCountChanged(int count)
      {
      }

      /// <summary>
      /// A null array leaves the current checks untouched; otherwise every item is unchecked first,
      /// so only named projects end up checked.
      /// </summary>
      private void MarkLoadedItems(string[] projectNames)
      {
         if (projectNames != null)
         {
            SetAllChecked(false);
            foreach (string projectName in projectNames)
            {
               foreach (ListViewItem listViewItem in this.projectListView.ListView.Items)
               {
                  string itemText = listViewItem.Text;
                  // The suffix is stripped only when found after the first character; e.g. an item
                  // shown as "Core" plus NotLoadedSuffix compares as "Core".
                  if (itemText.IndexOf(NotLoadedSuffix) > 0)
                  {
                     itemText = itemText.Substring(0, itemText.IndexOf(NotLoadedSuffix));
                  }
                  else if (itemText.IndexOf(ToBeLoadedSuffix) > 0)
                  {
                     itemText = itemText.Substring(0, itemText.IndexOf(ToBeLoadedSuffix));
                  }

                  // Case-sensitive exact match; if several items strip to the same text, all of
                  // them are checked.
                  if (itemText == projectName)
                  {
                     listViewItem.Checked = true;

                     IProject project = listViewItem.Tag as IProject;
                     if (project != null)
                     {
                        if (project.IsInDeferredState)
                        {
                           // A matched deferred project is relabelled, e.g. "Core" plus
                           // ToBeLoadedSuffix, replacing any not-loaded suffix.
                           listViewItem.Text = String.Concat(itemText, ToBeLoadedSuffix);
                        }
                     }
                  }
               }
            }
         }
      }

      private void ResetState()
      {
      }

      /// <summary>
      /// Returns true only when a conflict was reported and the box unchecked; a disabled box
      /// returns false immediately.
      /// </summary>
      private bool ValidateHelpFormat(CheckBox checkBox)
      {
         if (!checkBox.Enabled)
         {
            return false;
         }

         bool isConflict = false;
         string formatName = null;

         // Each rule applies only to a checked box with the given name, e.g. a checked
         // "HelpFileFormatMSHelpViewerCheckBox" while chmFormatCheck is checked reports "MS Help
         // Viewer".
         if (checkBox.Checked &&
            checkBox.Name == "HelpFileFormatMSHelp2CheckBox" &&
            (this.chmFormatCheck.Checked || this.helpViewerCheckBox.Checked || this.eventScopeCheckBox.Checked))
         {
            formatName = "MS Help 2";
            isConflict = true;
         }
         else if (checkBox.Checked &&
            checkBox.Name == "HelpFileFormatMSHelpViewerCheckBox" &&
            (this.chmFormatCheck.Checked || this.methodScopeCheckBox.Checked || this.eventScopeCheckBox.Checked))
         {
            formatName = "MS Help Viewer";
            isConflict = true;
         }
         else if (checkBox.Checked &&
            (checkBox.Name == "HelpFileFormatHtmlHelpCheckBox" || checkBox.Name == "HelpFileFormatWebsiteCheckBox") &&
            (this.helpViewerCheckBox.Checked || this.methodScopeCheckBox.Checked))
         {
            // When both other boxes are checked, "MS Help 2" is reported because its test comes
            // first.
            if (this.methodScopeCheckBox.Checked)
            {
               formatName = "MS Help 2";
            }
            else if (this.helpViewerCheckBox.Checked)
            {
               formatName = "MS Help Viewer";
            }
            isConflict = true;
         }

         if (isConflict && formatName != null)
         {
            IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
            messageService.ShowExclamation(this, String.Format(CultureInfo.CurrentCulture, SeparateGenerationMessage, formatName), TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);

            // The CheckedChanged handler on the field paired with this name is detached around the
            // uncheck and reattached afterwards, so the programmatic uncheck does not re-enter
            // that handler.
            if (checkBox.Name == "HelpFileFormatHtmlHelpCheckBox")
            {
               this.chmFormatCheck.CheckedChanged -= new EventHandler(this.OnFormatCheckedChanged);
               checkBox.Checked = false;
               this.chmFormatCheck.CheckedChanged += new EventHandler(this.OnFormatCheckedChanged);
            }
            else if (checkBox.Name == "HelpFileFormatMSHelp2CheckBox")
            {
               this.methodScopeCheckBox.CheckedChanged -= new EventHandler(this.OnTagsTextChanged);
               checkBox.Checked = false;
               this.methodScopeCheckBox.CheckedChanged += new EventHandler(this.OnTagsTextChanged);
            }
            else if (checkBox.Name == "HelpFileFormatMSHelpViewerCheckBox")
            {
               this.helpViewerCheckBox.CheckedChanged -= new EventHandler(this.OnOutputFolderTextChanged);
               checkBox.Checked = false;
               this.helpViewerCheckBox.CheckedChanged += new EventHandler(this.OnOutputFolderTextChanged);
            }
            else if (checkBox.Name == "HelpFileFormatWebsiteCheckBox")
            {
               this.eventScopeCheckBox.CheckedChanged -= new EventHandler(this.OnImageFolderTextChanged);
               checkBox.Checked = false;
               this.eventScopeCheckBox.CheckedChanged += new EventHandler(this.OnImageFolderTextChanged);
            }
            return true;
         }
         return false;
      }

      /// <summary>
      /// Leaves the combo box disabled; nothing here enables it again.
      /// </summary>
      private void LoadThemes()
      {
         this.patternComboBox.Enabled = false;
         Stream stream = null;
         // The archive is read from embedded resource bytes.
         stream = new MemoryStream(Resources2.HtmlHelp);
         if (stream != null)
         {
            using (ZipInputStream zipStream = new ZipInputStream(stream))
            {
               ZipEntry entry;
               while ((entry = zipStream.GetNextEntry()) != null)
               {
                  string directoryName = Path.GetDirectoryName(entry.Name);
                  string fileName = Path.GetFileName(entry.Name);
                  // Only entries directly inside "Theme" count; "Theme/x.theme" is added as "x",
                  // while "Theme/sub/x.theme" or an upper-case ".THEME" extension is ignored.
                  if (directoryName == "Theme")
                  {
                     if (Path.GetExtension(fileName) == ".theme")
                     {
                        int index = this.patternComboBox.Items.Add(Path.GetFileNameWithoutExtension(fileName));
                     }
                  }
               }
            }
         }

         if (this.patternComboBox.Items.Count > 0)
         {
            // Prefers an exact "FlatGray" entry and falls back to the first theme; with no themes
            // nothing is selected.
            int selectedIndex = this.patternComboBox.FindStringExact("FlatGray");
            if (selectedIndex < 0)
            {
               selectedIndex = 0;
            }
            this.patternComboBox.SelectedIndex = selectedIndex;
         }
      }

      /// <summary>
      /// The list view must already have a SmallImageList, as it is dereferenced without a null
      /// check.
      /// </summary>
      private void ResizeListView(ListView listView, int width, int height)
      {
         listView.SmallImageList.ImageSize = new Size(width, height);
      }
   }
}

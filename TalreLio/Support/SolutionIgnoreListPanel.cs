/*
 * A settings panel for viewing and editing the file patterns that the open solution ignores. When
 * it is built, it reads the "ExcludeFilePatterns" solution property, splits it on '|' and fills a
 * sorted list box. The Add, Edit and Remove handlers change only the list box and set a dirty
 * flag. Nothing is written back until Refresh is called. Then, if the flag is set and a solution
 * is open, the items are joined with '|', stored in the same property, and the solution refilters
 * its project files.
 */
#region Using Directives

using System;
using System.Collections;

using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Infragistics.Win.Misc;

using TalreLio.CodeItRight.Gui;
using TalreLio.CodeItRight.Gui.Dialogs;


using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
#endregion

namespace Support
{
  internal sealed class SolutionIgnoreListPanel :
    System.Windows.Forms.UserControl, ITitled
  {
    private const string OptionPanelTitle = "Solution Ignore List";
    private const string EmptyItem = "<empty>";

    private System.Windows.Forms.GroupBox groupBoxIgnoreListFilePatterns;
    private FlatListBox listBoxIgnorePatterns;
    private UltraButton buttonAddPattern;
    private UltraButton buttonEditPattern;
    private UltraButton buttonRemovePattern;
    private UltraButton buttonTestFilePatterns;
    private System.Windows.Forms.Label labelWarning;

    /// <summary>
    /// Set by every confirmed add, edit or remove; Refresh saves the patterns only while this is
    /// true.
    /// </summary>
    private bool isDirty = false;

    private System.ComponentModel.Container components = null;

    public SolutionIgnoreListPanel()
    {
      InitializeComponent();

      CreateOptions();
      // Selection events fire only on change, so this call brings Edit and Remove in line with the
      // empty starting selection; CreateOptions by itself disables only Remove.
      OnSelectionChanged(listBoxIgnorePatterns, EventArgs.Empty);
    }

    public string Title
    {
      get { return OptionPanelTitle; }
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

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();

      groupBoxIgnoreListFilePatterns = new GroupBox();
      listBoxIgnorePatterns = new FlatListBox();
      buttonAddPattern = new UltraButton();
      buttonEditPattern = new UltraButton();
      buttonRemovePattern = new UltraButton();
      buttonTestFilePatterns = new UltraButton();
      labelWarning = new Label();

      groupBoxIgnoreListFilePatterns.SuspendLayout();
      SuspendLayout();

      groupBoxIgnoreListFilePatterns.Location = new Point(18, 12);
      groupBoxIgnoreListFilePatterns.Name = "SolutionIgnoreListGroupBox";
      groupBoxIgnoreListFilePatterns.Size = new Size(252, 272);
      groupBoxIgnoreListFilePatterns.TabIndex = 5;
      groupBoxIgnoreListFilePatterns.TabStop = false;
      groupBoxIgnoreListFilePatterns.Text = "Ignore Files by Pattern:";
      groupBoxIgnoreListFilePatterns.Controls.Add(listBoxIgnorePatterns);
      groupBoxIgnoreListFilePatterns.Controls.Add(buttonAddPattern);
      groupBoxIgnoreListFilePatterns.Controls.Add(buttonEditPattern);
      groupBoxIgnoreListFilePatterns.Controls.Add(buttonRemovePattern);
      groupBoxIgnoreListFilePatterns.Controls.Add(buttonTestFilePatterns);
      groupBoxIgnoreListFilePatterns.Controls.Add(labelWarning);

      listBoxIgnorePatterns.Anchor =
        AnchorStyles.Top | AnchorStyles.Bottom |
        AnchorStyles.Left | AnchorStyles.Right;
      listBoxIgnorePatterns.Location = new Point(8, 20);
      listBoxIgnorePatterns.Font = System.Drawing.SystemFonts.DefaultFont;
      listBoxIgnorePatterns.Name = "SolutionIgnoreListBox";
      listBoxIgnorePatterns.Size = new Size(242, 220);
      listBoxIgnorePatterns.TabIndex = 6;
      listBoxIgnorePatterns.ListBox.Sorted = true;
      listBoxIgnorePatterns.ListBox.DoubleClick +=
        new EventHandler(OnDoubleClick);
      listBoxIgnorePatterns.ListBox.SelectionMode =
        SelectionMode.MultiExtended;
      listBoxIgnorePatterns.ListBox.SelectedIndexChanged +=
        new EventHandler(OnSelectionChanged);

      buttonAddPattern.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      buttonAddPattern.Location = new Point(257, 35);
      buttonAddPattern.Name = "AddSolutionIgnoreListButton";
      buttonAddPattern.Size = new Size(74, 25);
      buttonAddPattern.TabIndex = 7;
      buttonAddPattern.Text = "Add...";
      buttonAddPattern.Click +=
        new EventHandler(OnAddPattern);

      buttonEditPattern.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      buttonEditPattern.Location = new Point(257, 93);
      buttonEditPattern.Name = "EditSolutionIgnoreListButton";
      buttonEditPattern.Size = new Size(74, 25);
      buttonEditPattern.TabIndex = 8;
      buttonEditPattern.Text = "Edit...";
      buttonEditPattern.Click +=
        new EventHandler(OnEditPattern);

      buttonRemovePattern.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      buttonRemovePattern.Location = new Point(257, 93);
      buttonRemovePattern.Name = "RemoveSolutionIgnoreListButton";
      buttonRemovePattern.Size = new Size(74, 25);
      buttonRemovePattern.TabIndex = 9;
      buttonRemovePattern.Text = "Remove...";
      buttonRemovePattern.Click +=
        new EventHandler(OnRemovePattern);

      buttonTestFilePatterns.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      buttonTestFilePatterns.Location = new Point(257, 93);
      buttonTestFilePatterns.Name = "TestFilePatternButton";
      buttonTestFilePatterns.Size = new Size(74, 25);
      buttonTestFilePatterns.TabIndex = 6;
      buttonTestFilePatterns.Text = "&Test...";
      buttonTestFilePatterns.Click +=
        new EventHandler(OnTestPatterns);

      labelWarning.Location = new Point(8, 254);
      labelWarning.Name = "IgnoreListWarningLabel";
      labelWarning.Size = new Size(390, 25);
      labelWarning.TabIndex = 9;
      labelWarning.Text =
        "File patterns to be ignored by any CodeIt.Right action.";

      Controls.Add(groupBoxIgnoreListFilePatterns);

      Dock = DockStyle.Fill;
      Font = new Font("Tahoma", 8.25f);
      Name = "SolutionIgnoreListPanel";
      Size = new Size(424, 280);
      Resize += new EventHandler(OnResize);
      AutoScaleMode = AutoScaleMode.Font;
      AutoScaleDimensions = new SizeF(6f, 13f);

      ResumeLayout(false);
      PerformLayout();
    }
    #endregion

    private void OnAddPattern(object sender, EventArgs e)
    {
      using (AddFilePatternForm form = new AddFilePatternForm("Add Pattern"))
      {
        if (form.ShowDialog(this) == DialogResult.OK)
        {
          // The list box is sorted, so the new pattern lands in order rather than at the end; a
          // pattern already in the list is added again.
          int index = listBoxIgnorePatterns.ListBox.Items.Add(form.Pattern);
          isDirty = true;
        }
      } // using
    }

    private void OnEditPattern(object sender, EventArgs e)
    {
      // With multi-extended selection SelectedIndex is the first selected item, so only that one
      // is edited; -1 means nothing is selected.
      if (listBoxIgnorePatterns.ListBox.SelectedIndex < 0)
      {
        return;
      }

      using (AddFilePatternForm form = new AddFilePatternForm("Edit Pattern"))
      {
        form.Pattern = listBoxIgnorePatterns.ListBox.Items[
          listBoxIgnorePatterns.ListBox.SelectedIndex] as string;
        if (form.ShowDialog(this) == DialogResult.OK)
        {
          listBoxIgnorePatterns.ListBox.Items[
            listBoxIgnorePatterns.ListBox.SelectedIndex] = form.Pattern;
          isDirty = true;
        }
      } // using
    }

    private void OnRemovePattern(object sender, EventArgs e)
    {
      // Remove Selected Patterns
      if (listBoxIgnorePatterns.ListBox.SelectedItems != null)
      {
        if (listBoxIgnorePatterns.ListBox.SelectedItems.Count > 0)
        {
          string message =
            "Are you sure want to remove these file patterns?";
          // The wording switches to the singular only when exactly one pattern is selected.
          if (listBoxIgnorePatterns.ListBox.SelectedItems.Count == 1)
          {
            message = "Are you sure want to remove this file pattern?";
          }

          IMessageService messageService =
            (IMessageService) ServiceManager.Services.GetService(
            typeof(IMessageService));

          if (messageService.AskQuestion(this,
            message, ProductName))
          {
            // making a copy of the Selected Items List.
            ArrayList tmpList = new ArrayList();
            // The selected items are gathered first, because removing items while walking
            // SelectedIndices would change that collection mid-loop.
            foreach (int itemIndex in
                listBoxIgnorePatterns.ListBox.SelectedIndices)
            {
              tmpList.Add(
                listBoxIgnorePatterns.ListBox.Items[itemIndex]);
            }

            foreach (object item in tmpList)
            {
              listBoxIgnorePatterns.ListBox.Items.Remove(item);
            } // end foreach

            isDirty = true;
          }
        } // end if
      } // end if
    }

    private void OnTestPatterns(object sender, EventArgs e)
    {
      string[] patterns =
        new string[listBoxIgnorePatterns.ListBox.Items.Count];
      listBoxIgnorePatterns.ListBox.Items.CopyTo(patterns, 0);

      // The dialog receives a separate list built from the current items, so it works on the
      // unsaved edits without touching the list box.
      List<string> fp = new List<string>(patterns);

      using (TestFilePatterns test = new TestFilePatterns(fp))
      {
        test.ShowDialog(this);
      } // using
    }

    private void OnDoubleClick(object sender, EventArgs e)
    {
      OnEditPattern(sender, e);
    }

    private void OnSelectionChanged(object sender, EventArgs e)
    {
      UltraButton buttonEdit = buttonEditPattern;
      UltraButton buttonRemove = buttonRemovePattern;

      // Edit is enabled for any non-empty selection, even several items, though OnEditPattern acts
      // only on the first.
      bool enableRemove = (listBoxIgnorePatterns.ListBox.SelectedItems != null) ?
        (listBoxIgnorePatterns.ListBox.SelectedItems.Count > 0) : false;
      bool enableEdit = enableRemove;

      buttonRemove.Enabled = enableRemove;
      buttonEdit.Enabled = enableEdit;
    }

    private void OnResize(object sender, EventArgs e)
    {
      // The group box fills the panel from its left offset, and the list leaves room for the
      // button column (button width plus 12) and 52 pixels for the label. For example, a 424x280
      // panel with the group at left 18 gives a 406x260 group. The list is then 406-8-74-12=312
      // wide and 208 high. Buttons go at x=325, y=19, 49, 79 and 109, and the label top is 232.
      groupBoxIgnoreListFilePatterns.Size = new System.Drawing.Size(
          this.Width - groupBoxIgnoreListFilePatterns.Left, this.Height - 20);
      listBoxIgnorePatterns.Size = new System.Drawing.Size(
          groupBoxIgnoreListFilePatterns.Width - listBoxIgnorePatterns.Left -
          buttonAddPattern.Width - 12,
          groupBoxIgnoreListFilePatterns.Height - 20 - 32);
      buttonAddPattern.Location = new Point(
          listBoxIgnorePatterns.Width + listBoxIgnorePatterns.Left + 5,
          listBoxIgnorePatterns.Location.Y - 1);
      buttonEditPattern.Location = new Point(
          listBoxIgnorePatterns.Width + listBoxIgnorePatterns.Left + 5,
          buttonAddPattern.Location.Y + buttonAddPattern.Height + 5);
      buttonRemovePattern.Location = new Point(
          listBoxIgnorePatterns.Width + listBoxIgnorePatterns.Left + 5,
          buttonEditPattern.Location.Y + buttonEditPattern.Height + 5);
      buttonTestFilePatterns.Location = new Point(
          listBoxIgnorePatterns.Width + listBoxIgnorePatterns.Left + 5,
          buttonRemovePattern.Location.Y + buttonRemovePattern.Height + 5);
      labelWarning.Top = groupBoxIgnoreListFilePatterns.Height - 28;
    }

    /// <summary>
    /// Hides Control.Refresh with new, so this save runs only when called through this type; it
    /// returns without saving when no solution is open.
    /// </summary>
    public new void Refresh()
    {
      if (isDirty)
      {
        IProjectService projectService =
          (IProjectService) ServiceManager.Services.GetService(
          typeof(IProjectService));

        if (projectService.CurrentOpenSolution == null)
        {
          return;
        }

        ISolutionPropertyService solutionPropertyService =
          (ISolutionPropertyService) ServiceManager.Services.GetService(
          typeof(ISolutionPropertyService));

        if (solutionPropertyService != null)
        {
          string[] patterns =
            new string[listBoxIgnorePatterns.ListBox.Items.Count];
          listBoxIgnorePatterns.ListBox.Items.CopyTo(patterns, 0);

          // For example, items "*.designer.cs" and "bin\*" become "*.designer.cs|bin\*"; an empty
          // list stores an empty string, which CreateOptions reads back as no patterns.
          string patternString = String.Join("|", patterns);

          solutionPropertyService.SetProperty("ExcludeFilePatterns", patternString);

          // Applies the stored patterns to the open solution straight away.
          projectService.CurrentOpenSolution.FilterProjectFilesByPatterns();
        }
      }
    }

    private void CreateOptions()
    {
      // disable REMOVE button on creation
      buttonRemovePattern.Enabled = false;

      IProjectService projectService =
          (IProjectService) ServiceManager.Services.GetService(
          typeof(IProjectService));

      // With no open solution, every editing control is disabled and nothing is loaded; Edit is
      // turned off by the constructor's OnSelectionChanged call.
      if (projectService.CurrentOpenSolution == null)
      {
        listBoxIgnorePatterns.Enabled = false;
        buttonAddPattern.Enabled = false;
        buttonRemovePattern.Enabled = false;
        listBoxIgnorePatterns.ListBox.Enabled = false;
        buttonTestFilePatterns.Enabled = false;

        return;
      }

      ISolutionPropertyService solutionPropertyService =
        (ISolutionPropertyService) ServiceManager.Services.GetService(
        typeof(ISolutionPropertyService));

      if (solutionPropertyService != null)
      {
        // Cleared first so loading never adds to items already in the list.
        listBoxIgnorePatterns.ListBox.Items.Clear();

        string patternString =
          solutionPropertyService.GetProperty("ExcludeFilePatterns", string.Empty);

        if (!string.IsNullOrEmpty(patternString))
        {
          // RemoveEmptyEntries drops the empty pieces of "a||b", and each piece is trimmed, so "
          // *.cs |x" gives "*.cs" and "x"; a piece of only spaces still becomes an empty item.
          string[] patterns = patternString.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
          if (patterns != null && patterns.Length > 0)
          {
            foreach (string pattern in patterns)
            {
              listBoxIgnorePatterns.ListBox.Items.Add(pattern.Trim());
            } // foreach
          } // if
        } // if
      } // if
    }
  }
}

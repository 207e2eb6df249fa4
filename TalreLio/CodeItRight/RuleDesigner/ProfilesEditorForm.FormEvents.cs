/*
 * Event handlers for the profile editor form. They copy the targets check tree's value into the
 * description box and lay out panels and fields when their containers resize. The embedded help
 * browser handles errors in a loop: a failed navigation is cancelled and starts refreshTimer,
 * ResetBrowser stops that timer and loads about:blank, and when the blank page completes,
 * OnDocumentCompleted writes a resource HTML pattern into it. When the form closes, OnFormClosing
 * can cancel the close over unsaved rule or profile changes; OnFormClosed then detaches from the
 * profile service and saves the rule filter.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinDataSource;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinToolbars;
using mshtml;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeItRight.RulesEngine;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using AxSHDocVw;

namespace TalreLio.CodeItRight.RuleDesigner
{
  #region ProfilesEditorForm

  /// <summary>
  /// The form that displays and allows the editing of the rules profiles.
  /// </summary>
  public sealed partial class ProfilesEditorForm : Form
  {
    #region Event-Handler

    #region ValidateSelection

    private void ValidateSelection(object sender, EventArgs e)
    {
      // CanFocus is false while the tree is hidden, disabled or has no window handle, and then the
      // focus call is skipped.
      if (targetsCheckTree.CanFocus)
      {
        targetsCheckTree.Focus();
      }
    }

    #endregion

    #region OnValueChanged

    private void OnValueChanged(object sender, EventArgs e)
    {
      // Value is read only after UpdateValue has run, and the formatted text replaces whatever the
      // description box held.
      targetsCheckTree.UpdateValue();
      descriptionTextBox.TextBox.Text = FormatTargets(targetsCheckTree.Value);
    }

    #endregion

    #region OnNavigateComplete

    private void OnNavigateComplete(object sender, DWebBrowserEvents2_NavigateComplete2Event e)
    {
    }

    #endregion

    #region OnNavigateError

    private void OnNavigateError(object sender, DWebBrowserEvents2_NavigateErrorEvent e)
    {
      // Cancelling keeps the browser from showing its own error page; the timer started here is
      // stopped again in ResetBrowser before it navigates to the blank page.
      e.cancel = true;
      refreshTimer.Start();
    }

    #endregion

    #region ResetBrowser

    private void ResetBrowser(object sender, EventArgs e)
    {
      try
      {
        // Stopping the timer before navigating keeps it from firing again while the blank page
        // loads; any exception from the navigation is swallowed, leaving the browser as it is.
        refreshTimer.Stop();
        NavigateHelp("about:blank");
      }
      #pragma warning disable 168
      catch (Exception ex)
      #pragma warning restore 168
      {
      }
    }

    #endregion

    #region OnDocumentCompleted

    private void OnDocumentCompleted(object sender, DWebBrowserEvents2_DocumentCompleteEvent e)
    {
      try
      {
        // fill the blank page with the help content of the current rule.
        IHTMLDocument2 doc = helpBrowser.Document as IHTMLDocument2;
        // The as cast yields null when the browser holds no HTML document, and then nothing is
        // written.
        if (doc != null)
        {
          if (e.uRL != null)
          {
            // Only the blank page is filled: the HTMLContentPattern resource is a format string
            // whose {0} receives the current rule's type name, or an empty string when
            // currentRule2 is null.
            if (e.uRL.ToString() == "about:blank")
            {
              ResourceManager resManager = new ResourceManager(typeof(ProfilesEditorForm));
              string newBGColor = resManager.GetString("HTMLContentPattern");
              doc.write(string.Format(newBGColor, currentRule2 != null ? currentRule2.GetType().Name : string.Empty));
            }
          }
        }
      }
      #pragma warning disable 168
      catch (Exception ex)
      #pragma warning restore 168
      {
      }
    }

    #endregion

    #region OnHelpLinkClicked

    private void OnHelpLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      try
      {
        ProcessStartInfo psiBrowser = new ProcessStartInfo();
        psiBrowser.UseShellExecute = true;
        // The link target comes from the clicked control's Tag, and UseShellExecute lets the shell
        // open it with its associated program; a null Tag throws and ends in the logging catch
        // below.
        psiBrowser.FileName = ((Control)sender).Tag.ToString();
        psiBrowser.WindowStyle = ProcessWindowStyle.Normal;
        // Failures are logged through the handled-exception service instead of reaching the user.
        Process.Start(psiBrowser);
      }
      catch (Exception ex)
      {
        // bestimmt den Servicetyp
        IHandledExceptionService handledException =
          (IHandledExceptionService)(ServiceManager.Services.GetService(typeof(IHandledExceptionService)));

        // protokolliert die aufgetretene Ausnahme
        handledException.LogExceptionHandler(ex);
      }
    }

    #endregion

    #region ShowTreeContextMenu

    private void ShowTreeContextMenu(object sender, EventArgs e)
    {
      // The context menu tool is attached by its key to the tree view inside profileTree.
      toolbarsManager.SetContextMenuUltra(profileTree.TreeView, "mi_TreeContextMenu");
    }

    #endregion

    #region SaveWindowBounds

    private void SaveWindowBounds(object sender, EventArgs e)
    {
      Rectangle screen = Screen.PrimaryScreen.WorkingArea;

      Size max = screen.Size;

      if (WindowState != FormWindowState.Maximized)
      {
        int tmpWidth = Width;
        int tmpHeight = Height;

        // Only the width is clamped. For example, a window 2000 pixels wide on a 1920-pixel
        // working area becomes 1920 wide and keeps its height, and Size is assigned only when a
        // dimension actually changed.
        if (screen.Width < Width) tmpWidth = max.Width;

        if ((tmpWidth != Width) || (tmpHeight != Height)) Size = new Size(tmpWidth, tmpHeight);
      }
    }

    #endregion

    #region OnFormClosing

    private void OnFormClosing(object sender, CancelEventArgs e)
    {
      // Pending rule edits are resolved first, and a false result cancels closing without asking
      // about the profile.
      if (ConfirmPendingRuleChanges() == false)
      {
        e.Cancel = true;
        return;
      }
      var profile = profileService.CurrentProfile;
      if (Modified && profile != null)
      {
        // Yes saves and keeps the form open if the save fails, Cancel keeps it open, and No
        // discards; Modified is cleared only after Yes or No, so a later close does not ask again.
        switch (MessageBox.Show(this, string.Format(CultureInfo.InvariantCulture, ProfileChangedPrompt, profile.DisplayName), Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
        {
          case DialogResult.Yes:
            var flag = ConfirmProfileSave();
            if (!flag)
            {
              e.Cancel = true;
              return;
            }
            break;
          case DialogResult.Cancel:
            e.Cancel = true;
            return;
          case DialogResult.No:
            break;
        }

        Modified = false;
      }
    }

    #endregion

    #region OnFormClosed

    private void OnFormClosed(object sender, EventArgs e)
    {
      // Unsubscribing keeps the profile service from calling ReloadProfileRules on the closed
      // form.
      profileService.ProfileIndexChanged -= ReloadProfileRules;

      if (ruleFilter != null)
      {
        ruleFilter.Save();
      }
    }
          
    #endregion

    #region LayoutTreeView

    private void LayoutTreeView(object sender, EventArgs e)
    {
      profileDetailsPanel.Location = new Point(5, 0);
      // The details panel sits at the top with a 5-pixel left margin, and the tree fills the rest.
      // For example, with a 300x500 parent and a panel 120 high, the tree lands at (5,120) with
      // size 295x380.
      profileDetailsPanel.Size = new Size(profileTree.Parent.Width - 5, profileDetailsPanel.Height);

      profileTree.Location = new Point(5, profileDetailsPanel.Top + profileDetailsPanel.Height);
      profileTree.Size = new Size(profileTree.Parent.Width - 5, profileTree.Parent.Height - profileDetailsPanel.Height);
    }

    #endregion

    #region LayoutEditorControls

    private void LayoutEditorControls(object sender, EventArgs e)
    {
      ruleDetailsPanel.Location = new Point(0, 0);
      ruleDetailsPanel.Size = new Size(editorTabs.Parent.Width - 5, ruleDetailsPanel.Height);

      editorTabs.Location = new Point(0, ruleDetailsPanel.Top + ruleDetailsPanel.Height);
      editorTabs.Size = new Size(editorTabs.Parent.Width - 5, editorTabs.Parent.Height - ruleDetailsPanel.Height);

      // Widths follow whichever tab page is selected, index 1 meaning rulesTabPage, and right lies
      // 10 pixels inside that page.
      int pageWidth = editorTabs.SelectedIndex == 1 ? rulesTabPage.Width : generalTabPage.Width;
      int right = pageWidth - 10;

      filterTextBox.Size = new Size(right - filterTextBox.Left, filterTextBox.Height);
      // The inner TextBox is set back to (3,3) inside its wrapper after each resize.
      filterTextBox.TextBox.Location = new Point(3, 3);

      profileDescriptionTextBox.Size = new Size(right - profileDescriptionTextBox.Left, profileDescriptionTextBox.Height);
      profileDescriptionTextBox.TextBox.Location = new Point(3, 3);

      // The name and description boxes share fieldWidth, leaving room for the drop-down plus a
      // 5-pixel gap. For example, page width 600 gives right 590; with a 120-wide drop-down and
      // Left 80, fieldWidth is 385 and the drop-down sits at x 470, ending at 590.
      int fieldWidth = right - scopesDropDown.Width - 5 - nameTextBox.Left;

      scopesDropDown.Location = new Point(nameTextBox.Left + fieldWidth + 5, scopesDropDown.Top);
      nameTextBox.Size = new Size(fieldWidth, nameTextBox.Height);
      nameTextBox.TextBox.Location = new Point(3, 3);

      targetsDropDown.Location = new Point(descriptionTextBox.Left + fieldWidth + 5, targetsDropDown.Top);
      descriptionTextBox.Size = new Size(fieldWidth, descriptionTextBox.Height);
      descriptionTextBox.TextBox.Location = new Point(3, 3);

      Control[] fullWidthControls =
      {
        propertyGrid, idBox, captionBox, ruleCategoryTextBox, categoryBox, languagesBox,
        helpLink, authorBox, emailBox, modifiedDateBox, assemblyBox
      };

      foreach (Control control in fullWidthControls)
      {
        // Each control keeps its own Left and stretches to the common right edge.
        control.Size = new Size(right - control.Left, control.Height);
      }
    }

    #endregion

    #region OnIdleScrollToTop

    private void OnIdleScrollToTop(object sender, EventArgs e)
    {
      // isInitialized acts as a one-shot flag: the first idle pass after it is set scrolls the
      // tree to the top and clears it, so later idle events do nothing.
      if (isInitialized)
      {
        profileTree.ScrollToTop();
        isInitialized = false;
      }
    }

    #endregion

    #endregion
  }

  #endregion
}

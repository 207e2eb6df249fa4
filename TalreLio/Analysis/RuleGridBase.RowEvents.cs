using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Analysis
{
  /// <summary>
  /// Base grid with the common logic of the grids that show rule results.
  /// </summary>
  internal abstract partial class RuleGridBase : UltraGrid
  {
    /// <summary>
    /// Fills column with an value list with the defined <see cref="SeverityLevel"/>s.
    /// </summary>
    /// <param name="layout">The layout to use.</param>
    /// <param name="column">The column that should be associated with the
    /// <see cref="SeverityLevel"/> value list.</param>
    protected internal void PopulateSeverityValueList(UltraGridLayout layout,
      UltraGridColumn column)
    {
      // A null column leaves the layout untouched. An existing value list on the column is reused
      // and cleared first, so calling this again does not duplicate items.
      if (column != null)
      {
        ValueList list = column.ValueList as ValueList;
        if (list != null)
        {
          list.ValueListItems.Clear();
        }
        else if (layout.ValueLists.Exists("SeverityImage"))
        {
          list = layout.ValueLists["SeverityImage"];
          list.ValueListItems.Clear();
        }
        else
        {
          list = layout.ValueLists.Add("SeverityImage");
          list.DisplayStyle = ValueListDisplayStyle.Picture;
        }

        Array levels = Enum.GetValues(typeof(SeverityLevel));
        for (int i = 0; i < levels.Length; i++)
        {
          SeverityLevel level = (SeverityLevel)levels.GetValue(i);
          ElementAttribute attribute =
            ElementAttribute.GetElementAttributeByName(typeof(SeverityLevel), level.ToString());

          // Levels without an ElementAttribute get no item, so their cells show no picture.
          if (attribute != null)
          {
            string readableLevel = attribute.Text;

            ValueListItem item = list.ValueListItems.Add((int)level, readableLevel);
            item.Appearance.ImageHAlign = HAlign.Center;
            item.Appearance.ImageVAlign = VAlign.Middle;
            // The image list is indexed by the enum's integer value, so severityImages must hold
            // an image at every index a decorated SeverityLevel maps to.
            item.Appearance.Image = severityImages.Images[(int)level];
          }
        }

        // Items are ordered by their integer value, highest first.
        list.SortStyle = ValueListSortStyle.DescendingByValue;
        column.ValueList = list;
      }
    }

    /// <summary>
    /// Sets the severity value when initializing the row.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event data.</param>
    protected virtual void OnInitializeRow(object sender, InitializeRowEventArgs e)
    {
      try
      {
        UltraGridRow row = e.Row;
        IRule rule = row.ListObject as IRule;

        if (rule != null)
        {
          UpdateSeverityIcon(rule, row);
          if (row.Cells.Exists("SeverityImage"))
          {
            // IsRefreshing stays set only while the cell is written, and the finally clears it
            // even when the assignment throws, so the flag never sticks on.
            this.IsRefreshing = true;
            try
            {
              row.Cells["SeverityImage"].Value = (int)rule.Severity;
            }
            finally
            {
              this.IsRefreshing = false;
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Failures while a row initializes are logged through the handled-exception service
        // instead of escaping the grid event.
        IHandledExceptionService service = (IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(
          typeof(IHandledExceptionService));

        service.LogExceptionHandler(ex);
      }
    }

    /// <summary>
    /// Initializes the grid for the grouped by rows.
    /// </summary>
    /// <param name="sender">Not used.</param>
    /// <param name="e">The event args.</param>
    private void OnInitializeGroupByRow(object sender, InitializeGroupByRowEventArgs e)
    {
      if (e.Row.Column.Key == "Project")
      {
        if (e.Row.Value != null)
        {
          string val = e.Row.Value.ToString();

          // The compared values start with a space, so only those two exact values are shown
          // without the "Project:" prefix.
          if (val != " Visual Studio" && val != " Solution")
          {
            e.Row.Description = "Project:  " + val;
          }
          else
          {
            e.Row.Description = val;
          }
        }
      }
      else if (e.Row.Value != null)
      {
        UltraGridGroupByRow group = e.Row;
        string val = e.Row.Value.ToString();
        const string format = "  [";

        int end = group.Rows.Count;
        e.Row.Description = string.Concat(val, format, end.ToString(), "]");
      }

      // Expanded is written back only when it is already true, so collapsed groups stay collapsed.
      if (e.Row.Expanded)
      {
        e.Row.Expanded = true;
      }
    }

    /// <summary>
    /// Handles the <see cref="BeforeColumnChooserDisplayedEventArgs"/> event
    /// of the grid.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event data.</param>
    private void OnBeforeColumnChooserDisplayed(object sender,
      BeforeColumnChooserDisplayedEventArgs e)
    {
      // The built-in column chooser is always suppressed; AttachHandleWindow runs in its place.
      e.Cancel = true;
      AttachHandleWindow();
    }

    /// <summary>
    /// Shows the wait cursor while the row filter changes.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event data.</param>
    private void OnBeforeRowFilterChanged(object sender, BeforeRowFilterChangedEventArgs e)
    {
      // The filter change is processed lazily; the wait cursor set here is reset in
      // OnAfterRowFilterChanged.
      e.ProcessMode = ProcessMode.Lazy;
      this.Cursor = Cursors.WaitCursor;
    }

    /// <summary>
    /// Refreshes the grid and the violations after the row filter changed.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event data.</param>
    protected virtual void OnAfterRowFilterChanged(
      object sender, AfterRowFilterChangedEventArgs e)
    {
      try
      {
        // Reading Rows.Count makes the grid build its row collection before the refresh; any
        // exception from that read is swallowed so the refresh below still runs.
        int dummy = this.Rows.Count;
      }
      catch (Exception)
      {
      }
      RefreshGrid();
      RefreshOnUiThread();
      // The cursor goes back to default only after both refreshes, so the wait cursor covers the
      // whole refilter.
      this.Cursor = Cursors.Default;
      ViolationViewGridService svc = (ViolationViewGridService)ServiceManager.Services.GetService(
        typeof(ViolationViewGridService));
      svc.RefreshViolations();
    }

    /// <summary>
    /// Keeps the drop down open for all columns but the correction columns.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event data.</param>
    private void OnDropDownClosing(object sender,
      System.ComponentModel.CancelEventArgs e)
    {
      // Only the CanCorrect and SelectedCorrectionIndex columns may close their drop down; every
      // other column cancels the close and reselects the active row. ActiveCell must not be null
      // when this event fires.
      if (this.ActiveCell.Column.Key != "CanCorrect")
      {
        if (this.ActiveCell.Column.Key != "SelectedCorrectionIndex")
        {
          e.Cancel = true;

          if (this.ActiveRow != null)
          {
            this.ActiveRow.Selected = true;
          }
        }
      }
    }

    /// <summary>
    /// Handles the activation of a cell.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event data.</param>
    protected virtual void OnCellActivate(object sender, CellEventArgs e)
    {
      SubscribeToAnalysisCompleted();
    }

    /// <summary>
    /// Handles the change of a cell value.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event data.</param>
    protected virtual void OnCellValueChanged(object sender, CellEventArgs e)
    {
      SubscribeToAnalysisCompleted();
    }

    /// <summary>
    /// Handles the hovering over a rule row to run the help command.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event data.</param>
    protected virtual void OnHoverRuleRow(object sender, EventArgs e)
    {
      Point point = Control.MousePosition;
      point = this.PointToClient(point);

      UIElement uiElement =
        this.DisplayLayout.UIElement.ElementFromPoint(point);

      // The search state is reset whenever the pointer is over any grid element, even when no rule
      // row is under it.
      if (uiElement != null)
      {
        ResetSearchState();
        UltraGridRow row = uiElement.GetContext(typeof(UltraGridRow))
          as UltraGridRow;

        if (row != null)
        {
          IRule rule = row.ListObject as IRule;
          if (rule != null)
          {
            CommandRegistryService service = (CommandRegistryService)ServiceManager.Services
              .GetService(typeof(CommandRegistryService));
            if (service.HasCommand(8720u))
            {
              GridRuleHandlerBase handler = service.FindCommand(8720u);

              try
              {
                // The command runs only when bit 2 of its status is set. The handler is disposed
                // in every case, including when the status check or the command throws.
                if (((int)handler.CommandStatus() & 2) == 2)
                {
                  handler.ProcessMessage(IntPtr.Zero, IntPtr.Zero);
                }
              }
              finally
              {
                if (handler != null)
                {
                  handler.Dispose();
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Handles the selection of a new row.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event data.</param>
    protected internal void OnAfterSelectChange(object sender, AfterSelectChangeEventArgs e)
    {
      // Only these two grid types track the selected rule and toggle the description panel.
      if ((this is AnalysisGridPanel) || (this is ExcludedViolationsLayout))
      {
        UltraGridRow row = this.ActiveRow;
        if (row != null)
        {
          IRule rule = row.ListObject as IRule;

          if (rule != null)
          {
            TrackRule(rule);
          }
        }

        AnalyzeFilesPanel resultsPanel = null;

        // The results panel is three levels up for AnalysisGridPanel (tab page, tabs, panel) and
        // four levels up otherwise; each level is checked for null, but the cast throws if that
        // ancestor is not an AnalyzeFilesPanel.
        if (this is AnalysisGridPanel)
        {
          if (this.Parent != null)
          {
            if (this.Parent.Parent != null)
            {
              resultsPanel = (AnalyzeFilesPanel)this.Parent.Parent.Parent;
            }
          }
        }
        else if (this.Parent != null)
        {
          if (this.Parent.Parent != null)
          {
            if (this.Parent.Parent.Parent != null)
            {
              if (this.Parent.Parent.Parent.Parent != null)
              {
                resultsPanel = (AnalyzeFilesPanel)this.Parent.Parent.Parent.Parent;
              }
            }
          }
        }

        if (resultsPanel != null)
        {
          IPropertyService propertyService = (IPropertyService)ServiceManager.Services
            .GetService(typeof(IPropertyService));

          // The description panel is shown unless the "ShowDescriptionLayout" property says
          // otherwise; it defaults to true.
          resultsPanel.SetPanelVisible(propertyService
            .GetProperty("ShowDescriptionLayout", true));
        }
      }

      // Focus errors are ignored so a selection change never fails on them.
      try
      {
        this.Focus();
      }
      catch (Exception)
      {
      }
    }

    private void OnDescriptionLayoutRequested(object sender, EventArgs e)
    {
      OnAnalysisStateChanged(true);
    }
  }
}

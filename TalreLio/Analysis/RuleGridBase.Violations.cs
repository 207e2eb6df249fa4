/*
 * Keeps an abstract grid of rule violations (projects, files, rules) in step with analysis results
 * and with the cell the user activates. Activating a cell maps its column to a help file name and
 * a topic, stored in HelpFile and HelpTopic. It then opens a search popup, but only for
 * non-correctable cells whose text looks cut off. SetViolations rebinds the data source on the UI
 * thread, sending calls from other threads through InvokeMethod, and detaches the AfterCellUpdate
 * handler while it rebinds. SelectFirstRow records activeColumn, which ApplySortIndicator later
 * uses.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
  /// <summary>
  /// Grid  violation
  /// </summary>
  abstract partial class RuleGridBase : UltraGrid
  {
    #region  

    /// <summary>
    /// Rows with NoEdit activation are skipped entirely, so HelpFile and HelpTopic keep whatever
    /// the previous activation set.
    /// </summary>
    void HandleCellActivation(UltraGridCell cell)
    {
      if (cell.Row.Activation != Activation.NoEdit)
      {
        switch (cell.Column.Key)
        {
          // For Project and File the topic is the rule's full file name when the row is a rule,
          // otherwise the project or file item's value; if it is neither, HelpTopic keeps its old
          // value while HelpFile changes.
          case "Project":
            HelpFile = "Project";
            {
              IRule rule = (cell.Row.ListObject as IRule);
              if (rule != null)
              {
                HelpTopic = rule.GetFullFileName();
              }
              else
              {
                ProjectCollection.ProjectItem projectItem = cell.Row.ListObject as ProjectCollection.ProjectItem;
                if (projectItem != null)
                {
                  HelpTopic = projectItem.Project;
                }
              }

            }
            break;
          case "File":
            HelpFile = "File";
            {
              IRule rule = (cell.Row.ListObject as IRule);
              if (rule != null)
              {
                HelpTopic = rule.GetFullFileName();
              }
              else
              {
                FileCollection.FileItem fileItem = cell.Row.ListObject as FileCollection.FileItem;
                if (fileItem != null)
                {
                  HelpTopic = fileItem.FileName;
                }
              }
            }
            break;
          case "ID":
            HelpFile = "ID";
            {
              // These cases read the text of a named column in the same row: ItemName reads
              // ItemFullyQualifiedName, and SeverityImage reads Severity because the image column
              // carries no text.
              UltraGridColumn column = cell.Row.Band.Columns["ID"];
              HelpTopic = cell.Row.GetCellText(column);
            }
            break;
          case "ItemName":
            HelpFile = "Item";
            {
              UltraGridColumn column = cell.Row.Band.Columns["ItemFullyQualifiedName"];
              HelpTopic = cell.Row.GetCellText(column);
            }
            break;
          case "Title":
            HelpFile = "Violation";
            {
              UltraGridColumn column = cell.Row.Band.Columns["Title"];
              HelpTopic = cell.Row.GetCellText(column);
            }
            break;
          case "SeverityImage":
            HelpFile = "Severity";
            {
              UltraGridColumn column = cell.Row.Band.Columns["Severity"];
              HelpTopic = cell.Row.GetCellText(column);
            }
            break;
          case "ClassName":
            HelpFile = "Rule";
            {
              UltraGridColumn column = cell.Row.Band.Columns["ClassName"];
              HelpTopic = cell.Row.GetCellText(column);
            }
            break;
          // Clearing the topic makes the Length check below skip the popup; HelpFile is left as it
          // was.
          default:
            HelpTopic = string.Empty;
            break;
        }

        // The popup opens only when all of these hold: the cell is not correctable, the topic is
        // non-null and non-empty, and the text is reported as truncated.
        if (!IsCellCorrectable(cell))
        {
          if (HelpTopic != null)
          {
            if (HelpTopic.Length > 0)
            {
              if (IsTextTruncated(cell))
              {
                SearchState.Show(HelpFile, this, cell, HelpTopic);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns false while the correct-all command is running and for rows that are not an IRule.
    /// The three spelling rules named below always count as truncated. Otherwise the cell text is
    /// measured with the grid's Font against the column width less a 10-pixel margin; for example,
    /// a width of 110 and text measuring 101.4 gives 101 &gt; 100, so true.
    /// </summary>
    protected internal virtual bool IsTextTruncated(UltraGridCell cell)
    {
      // The command is looked up by this fixed id; if none is found or it is not a
      // CorrectAllCommand, the running check is skipped.
      uint flags = 8738;
      CommandRegistryService commandRegistry = (CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService));
      CorrectAllCommand correctAll = commandRegistry.FindCommand(flags) as CorrectAllCommand;
      if (correctAll != null)
      {
        if (correctAll.IsCorrecting())
          return false;
      }

      IRule rule = cell.Row.ListObject as IRule;
      if (rule != null)
      {
        Type type = rule.GetType();
        if (type != null)
        {
          if (
              (type.Name == "CommentsShouldBeSpelledCorrectly")
              ||
              (type.Name == "XmlCommentsShouldBeSpelledCorrectly")
              ||
              (type.Name == "IdentifiersShouldBeSpelledCorrectly")
            )
          {
            return true;
          }
        }

        SizeF size = SizeF.Empty;
        // A Graphics is created and disposed on every call, so measuring has a per-call cost.
        using (Graphics graph = CreateGraphics())
        {
          size = graph.MeasureString(cell.Text, Font);
        }
        // The cast drops the fractional part of the measured width before comparing.
        return (int)size.Width > (cell.Column.Width - 10);
      }
      return false;
    }


    protected internal void InvokeMethod(Delegate meth)
    {
      // Shorthand for invoking a delegate that takes no arguments.
      InvokeMethod(meth, new object[0]);
    }

    protected internal void InvokeMethod(Delegate meth, object[] par)
    {
      try
      {
        // Runs the delegate through the control three Parent levels up, discarding the result; a
        // null link in that chain throws and lands in the catch like any Invoke failure.
        object result = Parent.Parent.Parent.Invoke(meth, par);
      }
      catch (Exception ex)
      {
        // After logging, the delegate is retried on the grid itself.
        IHandledExceptionService excSvc = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
        excSvc.LogExceptionHandler(ex);

        #region Sprawdzenie czy nie jest błąd związany z disposowaniem kontrolki
        try
        {
          object result = Invoke(meth, par);
          return;
        }
        catch (Exception onDispose)
        {
          // Visible and Handle are read in their own try blocks so the diagnostic message can
          // still be built when reading them throws; they default to false and IntPtr.Zero.
          bool visible = false;
          try
          {
            visible = Visible;
          }
          catch
          { }

          string onDisposeEx = onDispose.ToString();
          IntPtr windowHandle = IntPtr.Zero;
          try
          {
            windowHandle = Handle;
          }
          catch
          { }

          excSvc.LogExceptionHandler("Error in ViolationViewGrid->InvokeMethod->Invoke, " + ", this.Handle != IntPtr.Zero:" + (windowHandle != IntPtr.Zero).ToString() + ", visible:" + visible.ToString() + ",ex:" + onDisposeEx);

          // Pending window messages are pumped before one last retry, whose failure is swallowed,
          // so callers never receive an exception from this method.
          Application.DoEvents();

          try
          {
            object result = Invoke(meth, par);
            return;
          }
          catch
          {
            return;
          }
        }
        #endregion
      }
    }
    

    /// <summary>
    /// Hands the rule to the current session, or does nothing when there is no session.
    /// </summary>
    void TrackRule(IRule rule)
    {
      SessionService sessionService = (SessionService)ServiceManager.Services.GetService(typeof(SessionService));
      if (sessionService.GetSession() != null)
      {
        sessionService.GetSession().SetRule(rule);
      }
    }


    /// <summary>
    /// Empty hook for subclasses to react to analysis state changes.
    /// </summary>
    protected virtual void OnAnalysisStateChanged(bool sort)
    {

    }



    /// <summary>
    /// shows the severity image of the rule in the "SeverityImage" cell of the row
    /// </summary>
    /// <param name="rule">rule whose severity image is shown</param>
    /// <param name="row">row in grid</param>
    void SetSeverityImage(IRule rule, UltraGridRow row)
    {
      row.Cells["SeverityImage"].Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
      row.Cells["SeverityImage"].Appearance.TextVAlign = Infragistics.Win.VAlign.Middle;
      // The severity's numeric value indexes severityImages, so every Severity value must be a
      // valid index into that image list.
      row.Cells["SeverityImage"].Value = severityImages.Images[(int)rule.Severity];
    }

    /// <summary>
    /// Asks the host application to run a command with the argument "AnalysisCompleted"; any
    /// failure, including a missing service, is silently ignored.
    /// </summary>
    void SubscribeToAnalysisCompleted()
    {
      try
      {
        IAmbienceAddInService addIn = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
        addIn.ApplicationObject.ExecuteCommand("CodeIt.Right.AboutCodeIt.Right", "AnalysisCompleted");
      }
      catch (Exception)
      {

      }
    }

    protected virtual void ClearViolations()
    {
      // Goes through SetViolations, so clearing gets the same thread marshalling and
      // empty-to-empty shortcut.
      SetViolations(new RulesCollection());
    }
    /// <summary>
    /// Returns a cell only when the point lies on a check box element inside a cell; any other
    /// point gives null.
    /// </summary>
    UltraGridCell GetCellAtPoint(Point p)
    {
      UIElement el = DisplayLayout.UIElement.ElementFromPoint(p);
      if (el != null)
      {
        CheckBoxUIElement cbox = el.GetAncestor(typeof(CheckBoxUIElement)) as CheckBoxUIElement;
        if (cbox != null)
        {
          UltraGridCell cell = cbox.GetContext(typeof(UltraGridCell), true) as UltraGridCell;
          if (cell != null) { return cell; }
        }
      }
      return null;
    }

    /// <summary>
    /// Each selection clear sits in its own try so one failure does not stop the others. The row
    /// from GetFirstRow is activated, expanded and recorded as contextRow, and its first cell's
    /// column becomes activeColumn.
    /// </summary>
    void SelectFirstRow()
    {
      if (Rows != null)
      {
        if (Rows.Count > 0)
        {
          UltraGridRow parent = Rows[0];

          try
          {
            Selected.Rows.Clear();
          }
          catch (Exception)
          { }
          try
          {
            Selected.Cells.Clear();
          }
          catch (Exception)
          { }
          try
          {
            Selected.Columns.Clear();
          }
          catch (Exception)
          { }

          // The first row is collapsed before GetFirstRow is queried again.
          parent.Expanded = false;

          UltraGridRow rowAfterUpdate = GetFirstRow();
          if (rowAfterUpdate != null)
          {
            if (ActiveRow != rowAfterUpdate)
            {
              ActiveRow = rowAfterUpdate;
              ActiveRow.Expanded = true;
            }
            else
            {
              ActiveRow.Expanded = true;
            }
            contextRow = rowAfterUpdate;
            activeColumn = contextRow.Cells[0].Column;
          }
        }
      }
    }

    void ApplySortIndicator(SortIndicator sortIndicator)
    {
      // Does nothing until SelectFirstRow has set activeColumn.
      if (activeColumn != null)
      {
        activeColumn.SortIndicator = sortIndicator;
      }
    }

    #endregion
    public void SetViolations(System.Collections.ICollection collection)
    {
      // Calls from other threads re-enter this method on the UI thread through InvokeMethod and
      // return at once.
      if (InvokeRequired)
      {
        SetViolationsDelegate handler = new SetViolationsDelegate(SetViolations);
        InvokeMethod(handler, new object[] { collection });
        return;
      }
      // A disposed grid, or one without a window handle, silently drops the collection.
      if (IsDisposed)
      {
        return;
      }

      try
      {
        if (Handle == IntPtr.Zero)
        {
          return;
        }
      }
      catch (Exception)
      {
        return;
      }

      // OnCellActivate is detached so rebinding cannot fire it, and the finally block reattaches
      // it even if binding throws.
      AfterCellUpdate -= new CellEventHandler(OnCellActivate);
      SuspendLayout();
      BeginUpdate();
      bool renewCurr = false;
      try
      {
        // Rebinding is skipped only when an empty new collection would replace an existing empty
        // DataSource over an empty, non-null Rows. For example, empty to empty is skipped, but
        // empty to three items rebinds.
        if (collection == null || collection.Count != 0 || DataSource == null || ((ICollection)DataSource).Count != 0 || Rows == null || Rows.Count != 0)
        {
          DataSource = collection;
          renewCurr = true;
        }
        if (BindingContext != null)
        {
          // The currency manager is refreshed even when rebinding was skipped.
          currencyManager = (CurrencyManager)BindingContext[DataSource];
        }
      }
      finally
      {
        EndUpdate();
        ResumeLayout();

        AfterCellUpdate += new CellEventHandler(OnCellActivate);

        // Once layout has resumed, rows are refreshed with InitializeRow fired; OnLoadCompleted
        // runs only for grids that are not read-only.
        if (renewCurr)
        {
          Rows.Refresh(RefreshRow.FireInitializeRow, false);
          if (!isReadOnly)
          {
            OnLoadCompleted();
          }
        }
      }
    }
  }
}

/*
 * Toggles a correction grid row between enabled and struck-through disabled each time Do runs,
 * then delays a refresh of the review results until the toggling stops. All instances share one
 * static timer: the first Do starts it, later Do calls push its first tick back, and the tick
 * completes the panel update, disposes the timer and refreshes the code review service. The panel
 * is found through the grid's Tag on each call.
 */
using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using System.Threading;
namespace Singletons
{
  using TimerCallback = System.Threading.TimerCallback;
  using Guid = System.Guid;
  using IOleUndoManager = Microsoft.VisualStudio.OLE.Interop.IOleUndoManager;
  using IOleUndoUnit = Microsoft.VisualStudio.OLE.Interop.IOleUndoUnit;
  sealed class CorrectionRowUndoUnit : IOleUndoUnit
  {
    /// <summary>
    /// The row must be non-null here because both cells are looked up by column key during
    /// construction.
    /// </summary>
    public CorrectionRowUndoUnit(UltraGridRow row)
    {
      _row = row;
      _canCorrectCell = _row.Cells["CanCorrect"];
      _correctButtonCell = _row.Cells[
      "CorrectButton"];
    }

    public void Do(IOleUndoManager undoManager)
    {
      AnalysisRequiredPanel panel = null;
      if (_row != null)
      {
        if (!_row.IsGroupByRow)
        {
          panel = _row.Band.Layout.Grid.Tag as AnalysisRequiredPanel;
          if (panel != null)
          {
            panel.DeserializeRule();
            // SetUpdating(true) and SetUpdating(false) surround the cell and row edits, and
            // RefreshState redraws the panel state afterwards.
            panel.SetUpdating(true);
            // An enabled row is disabled and struck through with its check cell cleared, while a
            // disabled row is re-enabled, un-struck and rechecked, so repeated Do calls alternate
            // between the two states.
            if (_row.Activation != Activation.Disabled)
            {
              if (_canCorrectCell != null)
              {
                _canCorrectCell.Activation = Activation.Disabled;
                _canCorrectCell.Value = false;
              }

              if (_correctButtonCell != null)
              {
                _correctButtonCell.Appearance.FontData.Strikeout = DefaultableBoolean.False;
                _correctButtonCell.Activation = Activation.Disabled;
              }

              _row.Activation = Activation.Disabled;
              _row.Appearance.FontData.Strikeout = DefaultableBoolean.True;
            }
            else
            {
              if (_canCorrectCell != null)
              {
                _canCorrectCell.Activation = Activation.AllowEdit;
                _canCorrectCell.Value = true;
              }

              if (_correctButtonCell != null)
              {
                _correctButtonCell.Appearance.FontData.Strikeout = DefaultableBoolean.False;
                _correctButtonCell.Activation = Activation.NoEdit;
              }

              _row.Activation = Activation.AllowEdit;
              _row.Appearance.FontData.Strikeout = DefaultableBoolean.False;
            }

            panel.SetUpdating(false);
            panel.RefreshState(false);
          }
        }
      }

      undoManager.Add(this);
      if (_timer == null)
      {
        if (panel != null)
        {
          panel.Cursor = System.Windows.Forms.Cursors.WaitCursor;
        }

        TimerCallback callback = new TimerCallback(OnTimer);
        // OnTimer disposes the timer on its first tick, so the timer acts as a 2000 ms one-shot.
        _timer = new System.Threading.Timer(callback, null, 2000, 500);
      }
      else if (Monitor.TryEnter(_timer))
      {
        try
        {
          // Restarting the delay groups bursts of calls: three Do calls one second apart give a
          // single tick, 2000 ms after the third.
          _timer.Change(2000, 500);
        }
        finally
        {
          Monitor.Exit(_timer);
        }
      }
      else
      {
        UnhandledExceptionManager.LogHandler("EditorUndoUnit->Do-> _timer lock failed.");
      }
    }

    public void GetDescription(out System.String pBstr)
    {
      pBstr = String.Empty;
    }

    public void GetUnitType(out Guid pClsid, out System.Int32 plID)
    {
      pClsid = Guid.Empty;
      plID = 0;
    }

    public void OnNextAdd()
    {
    }

    /// <summary>
    /// Runs on a timer thread. A failure in CompleteUpdate is logged, and the timer is still
    /// disposed and cleared so the next Do creates a new one. The review service refresh runs even
    /// when the timer was already cleared.
    /// </summary>
    void OnTimer(object state)
    {
      if (_timer != null)
      {
        try
        {
          AnalysisRequiredPanel panel = _row.Band.Layout.Grid.Tag as AnalysisRequiredPanel;
          if (panel != null)
          {
            panel.CompleteUpdate();
          }
        }
        catch (Exception ex)
        {
          UnhandledExceptionManager.LogExceptionHandler(ex);
        }

        if (_timer != null)
        {
          _timer.Dispose();
          _timer = null;
        }
      }

      CodeReviewService reviewService = (CodeReviewService)
      ServiceManager.Services.GetService(typeof(CodeReviewService));
      try
      {
        reviewService.SetNeedsRefresh(true);
        reviewService.RefreshResults();
        reviewService.UpdateStatus();
      }
      catch (Exception ex)
      {
        UnhandledExceptionManager.LogExceptionHandler(ex);
      }
    }

    UltraGridRow _row;
    UltraGridCell _canCorrectCell;
    UltraGridCell _correctButtonCell;
    static System.Threading.Timer _timer;
  }
}

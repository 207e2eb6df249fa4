using Infragistics.Win.UltraWinGrid;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using System;
using System.Windows.Forms;

namespace Analysis
{
  /// <summary>
  /// Offered only while some selected project is not yet marked for parsing.
  /// </summary>
  internal sealed class EnableParseOnSelectedCommand : GridRuleHandlerBase
  {
    public EnableParseOnSelectedCommand()
    {
      this.windowHandleValue = 8790U;
    }

    public override OLECMDF CommandStatus()
    {
      ViolationViewGridService gridService = (ViolationViewGridService) ServiceManager.Services.GetService(typeof (ViolationViewGridService));
      if (gridService != null)
      {
        // Whole-solution scope has no per-project selection, so the command returns no flags.
        if (gridService.IsSolutionScope())
          return default (OLECMDF);
        ProjectCollection projects = gridService.SelectedProjects();
        if (projects != null)
        {
          int count = projects.Count;
          for (int index = 0; index < count; ++index)
          {
            ProjectCollection.ProjectItem project = projects[index];
            // Any value other than the exact string "Yes" counts as not parsed, including null.
            if (project.Parse != "Yes")
              return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
          }
        }
        return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE;
      }
      return default (OLECMDF);
    }

    public override void ProcessMessage(IntPtr pvaIn, IntPtr pvaOut)
    {
      // Pending messages are handled before anything touches the grid.
      Application.DoEvents();
      try
      {
        ViolationViewGridService gridService = (ViolationViewGridService) ServiceManager.Services.GetService(typeof (ViolationViewGridService));
        if (gridService == null || gridService.CurrentView() == null || gridService.CurrentView().DisplayLayout == null)
          return;
        Selected selected = gridService.CurrentView().Selected;
        if (selected == null)
          return;
        SelectedRowsCollection selectedRows = selected.Rows;
        if (selectedRows == null)
          return;
        int count = selectedRows.Count;
        if (count <= 0)
          return;
        // The bound list objects of the selected rows are collected, not the rows themselves, and
        // all are marked for parsing in one call.
        object[] rows = new object[count];
        for (int index = 0; index < count; ++index)
          rows[index] = selectedRows[index].ListObject;
        gridService.SetItemsParse(rows, true);
      }
      catch (InsufficientMemoryException)
      {
        throw;
      }
      catch (OutOfMemoryException)
      {
        throw;
      }
      catch (Exception ex)
      {
        ((IHandledExceptionService) ServiceManager.Services.GetService(typeof (IHandledExceptionService))).HandledExceptionHandler(ex);
      }
    }
  }
}

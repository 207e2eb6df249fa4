/*
 * Queues a new review of the source region behind a rule's type element, then records itself with
 * the undo manager so the region is re-examined when this unit runs. The rule is captured at
 * construction and read only in Do, while GetDescription, GetUnitType and OnNextAdd return empty
 * values or do nothing.
 */
using System;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
namespace Singletons
{
  using IOleUndoManager = Microsoft.VisualStudio.OLE.Interop.IOleUndoManager;
  using IOleUndoUnit = Microsoft.VisualStudio.OLE.Interop.IOleUndoUnit;
  using Guid = System.Guid;
  using RegionCollection = TalreLio.CodeObjectModel.Reflection.RegionCollection;
  using IParserService = TalreLio.CodeObjectModel.Reflection.IParserService;
  sealed class CommandFilter : IOleUndoUnit
  {
    public CommandFilter(IRule rule)
    {
      _rule = rule;
    }

    public void Do(IOleUndoManager undoManager)
    {
      // Any exception from locating the region, queueing it or adding to the undo manager is
      // logged and swallowed, so Do never throws to its caller.
      try
      {
        if (_rule != null)
        {
          if (_rule.Element != null)
          {
            if (_rule.Element is ITypeInfo)
            {
              IProjectFileInfo projectFile = null;
              IRegionInfo regionInfo = null;
              // Both locals start as null, and when no location resolves regionInfo stays null,
              // which skips the queueing.
              _rule.ResolveElementLocation(ref projectFile, ref regionInfo, false, true);
              if (regionInfo != null)
              {
                // The collection holds this one region, built from the resolved start and end
                // line, column and offset.
                var regions = new RegionCollection(1);
                var parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                regions.Add(parserService.CreateRegion(regionInfo.StartLine, regionInfo.StartColumn, regionInfo.StartOffset, regionInfo.EndLine, regionInfo.EndColumn, regionInfo.EndOffset));
                InstantReviewWorkersPool.GetInstance().QueueRegion(projectFile.FullName, regions);
              }
            }
          }
        }

        undoManager.Add(this);
      }
      catch (Exception ex)
      {
        UnhandledExceptionManager.LogExceptionHandler("FileUndoUnit->Do: ", ex);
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

    IRule _rule;
  }
}

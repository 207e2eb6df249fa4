/*
 * Puts Visual Studio text line markers on spelling errors and documentation-maintenance items, and
 * later removes them again. Markers are created on the UI thread through
 * UserInterfaceInvokerService. Each view that gets a marker is recorded in a dictionary, together
 * with a TextLinesWatcher whose lines-changed event is wired to OnUnsubscribed. Markers are
 * removed by enumerating one registered marker type over a buffer range, then invalidating each
 * marker and unadvising its client. Every access to the dictionary goes through Monitor.TryEnter,
 * so a call that finds the lock busy skips its work instead of waiting.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.VisualStudio.TextManager.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.GhostDoc.DocumentationMaintenance;
using TalreLio.Spelling;

namespace DocumentationMaintenance
{
  internal class SpellingMarkerService : AbstractService
  {
    /// <summary>
    /// Maps each tracked view to its watcher, with at most one entry per view. Entries are added by
    /// AddMarkerForView and removed by OnUnsubscribed or ReleaseTrackedViews.
    /// </summary>
    private IDictionary<IVsTextView, TextLinesWatcher> _processedDocuments
      = new Dictionary<IVsTextView, TextLinesWatcher>();

    /// <summary>
    /// Returns the live dictionary, not a snapshot, so a caller that enumerates or changes it does
    /// so outside the Monitor lock used everywhere else.
    /// </summary>
    public IDictionary<IVsTextView, TextLinesWatcher> GetMarkersByView()
    {
      return _processedDocuments;
    }

    /// <summary>
    /// Starts tracking a view once it carries a marker. If another caller holds the lock, the view
    /// is silently not registered.
    /// </summary>
    public void AddMarkerForView(string filePath, IVsTextView textView)
    {
      if (_processedDocuments != null)
      {
        if (Monitor.TryEnter(_processedDocuments))
        {
          try
          {
            if (_processedDocuments != null)
            {
              // A view that is already tracked keeps its existing watcher, so repeated marker
              // creation in the same view does not stack subscriptions.
              if (!_processedDocuments.ContainsKey(textView))
              {
                TextLinesWatcher tracker1 = new TextLinesWatcher(filePath);
                // The event is subscribed before the entry is stored, so a raised event can find
                // and remove the view through OnUnsubscribed.
                tracker1.AddLinesChanged(new TextViewEventHandler(OnUnsubscribed));
                _processedDocuments.Add(textView, tracker1);
                // The watcher is attached only after it is in the dictionary.
                tracker1.AttachToTextView(textView);
              }
            }
          }
          finally
          {
            Monitor.Exit(_processedDocuments);
          }
        }
      }
    }

    /// <summary>
    /// Detaches the view's watcher from the view's current buffer. The dictionary entry is kept,
    /// and an untracked view or a missing buffer does nothing.
    /// </summary>
    public void SetTextLinesForView(IVsTextView textView)
    {
      if (_processedDocuments != null)
      {
        if (Monitor.TryEnter(_processedDocuments))
        {
          try
          {
            if (_processedDocuments != null)
            {
              if (_processedDocuments.ContainsKey(textView))
              {
                TextLinesWatcher tracker1 = _processedDocuments[textView];
                IVsTextLines vsTextLines = null;
                if ((object)textView != null)
                {
                  int result = textView.GetBuffer(out vsTextLines);
                  if ((object)vsTextLines != null)
                  {
                    tracker1.DetachFromTextLines(vsTextLines);
                  }
                }
              }
            }
          }
          finally
          {
            Monitor.Exit(_processedDocuments);
          }
        }
      }
    }

    /// <summary>
    /// Creates a spelling marker over the error's span in the open view for filePath. Returns null
    /// when no view is open for that path or the view has no buffer.
    /// </summary>
    public IVsTextLineMarker CreateWordMarker(string filePath,
                                              Word word,
                                              WordElement spellingError)
    {
      IVsTextView vsTextView = null;
      UserInterfaceInvokerService userInterfaceInvokerService =
        (UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService));
      // vsTextView is read right after this call, so the null check below sees whatever the
      // delegate assigned.
      userInterfaceInvokerService.InvokeOnUserInterface(new UserInvocationHandler(delegate
                                                          {
                                                            vsTextView = DocumentLocator.FindTextViewByPath(filePath);
                                                          }));
      if ((object)vsTextView == null)
      {
        return null;
      }

      IVsTextLineMarker marker = null;
      IVsTextLines vsTextLines = null;
      if ((object)vsTextView != null)
      {
        int result = vsTextView.GetBuffer(out vsTextLines);
        if ((object)vsTextLines != null)
        {
          IPackageService packageService =
            (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
          // The marker type id is looked up from its registered GUID on every call rather than
          // cached.
          int markerType = GetSpellingMarkerTypeId();
          // CreateLineMarker writes the created marker into the first slot of this one-element
          // array, which is read back after the UI call.
          IVsTextLineMarker[] markers = new IVsTextLineMarker[1];
          WordMarkerClient client = new WordMarkerClient(word, spellingError);
          userInterfaceInvokerService.InvokeOnUserInterface(new UserInvocationHandler(delegate
                                                              {
                                                                // The span coordinates are passed to the editor
                                                                // unchanged, so OnSpan must already be in the
                                                                // buffer's 0-based line and column form;
                                                                // documentation markers, by contrast, subtract 1.
                                                                TalreLio.Spelling.TextSpan text_span = spellingError.OnSpan;
                                                                uint start_line = text_span.Start.Line;
                                                                text_span = spellingError.OnSpan;
                                                                uint start_column = text_span.Start.Column;
                                                                text_span = spellingError.OnSpan;
                                                                uint end_line = text_span.End.Line;
                                                                text_span = spellingError.OnSpan;
                                                                int returnValue = vsTextLines.CreateLineMarker(markerType, (int)start_line,
                                                                  (int)start_column, (int)end_line, (int)text_span.End.Column, client, markers);
                                                              }));
          // The view is registered after the marker exists, so its watcher is tracked from then
          // on.
          AddMarkerForView(filePath, vsTextView);
          marker = markers[0];
          // The client only learns its view and marker after creation, because the marker does not
          // exist until CreateLineMarker returns.
          client.TextView = vsTextView;
          client.LineMarker = marker;
        }
      }

      return marker;
    }

    /// <summary>
    /// Creates a documentation marker for an item in the given view and returns null when the view
    /// or its buffer is null.
    /// </summary>
    public IVsTextLineMarker CreateDocumentationMarker(string filePath,
                                                       IVsTextView textView,
                                                       DocumentationMaintenanceItem item)
    {
      UserInterfaceInvokerService userInterfaceInvokerService =
        (UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService));
      if ((object)textView == null)
      {
        return null;
      }

      IVsTextLineMarker marker = null;
      IVsTextLines vsTextLines = null;
      if ((object)textView != null)
      {
        int num = textView.GetBuffer(out vsTextLines);
        if ((object)vsTextLines != null)
        {
          IPackageService packageService =
            (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
          int markerType = GetDocumentationMarkerTypeId();
          IVsTextLineMarker[] markers = new IVsTextLineMarker[1];
          DocumentationMarkerClient client = new DocumentationMarkerClient(item);
          userInterfaceInvokerService.InvokeOnUserInterface(new UserInvocationHandler(delegate
                                                              {
                                                                int startLine = item.Line - 1;
                                                                int startColumn = item.Column - 1;
                                                                int endLine = item.Line - 1;
                                                                int endColumn = item.Column - 1;
                                                                int length;
                                                                // With no name, the marker still covers one
                                                                // character, so it is never zero-width.
                                                                if (item.Name == null)
                                                                {
                                                                  length = 1;
                                                                }
                                                                else
                                                                {
                                                                  length = item.Name.Length;
                                                                }
                                                                int returnValue = vsTextLines.CreateLineMarker(markerType, startLine,
                                                                  startColumn, endLine, endColumn + length, client, markers);
                                                              }));
          AddMarkerForView(filePath, textView);
          marker = markers[0];
          client.TextView = textView;
          client.Marker = marker;
        }
      }

      return marker;
    }

    /// <summary>
    /// Stops the tracking of the view.
    /// </summary>
    public void ReleaseTrackedViews()
    {
      // Any exception while releasing is swallowed, so unloading the service never fails here.
      try
      {
        if (_processedDocuments != null)
        {
          if (Monitor.TryEnter(_processedDocuments))
          {
            try
            {
              if (_processedDocuments != null)
              {
                // The entries are copied first because OnUnsubscribed removes from
                // _processedDocuments, and removing while enumerating the same dictionary would
                // throw. Monitor is reentrant, so OnUnsubscribed's TryEnter succeeds on this
                // thread.
                IDictionary<IVsTextView, TextLinesWatcher> spellTrackers =
                  new Dictionary<IVsTextView, TextLinesWatcher>();
                foreach (KeyValuePair<IVsTextView, TextLinesWatcher> item0 in _processedDocuments)
                {
                  spellTrackers.Add(item0.Key, item0.Value);
                }
                foreach (KeyValuePair<IVsTextView, TextLinesWatcher> item1 in spellTrackers)
                {
                  OnUnsubscribed(item1.Value, item1.Key);
                }
                // Clearing afterwards also drops any entry that OnUnsubscribed did not remove.
                _processedDocuments.Clear();
                spellTrackers.Clear();
              }
            }
            finally
            {
              Monitor.Exit(_processedDocuments);
            }
          }
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Removes every documentation marker in the view by enumerating from (0,0) to the end of the
    /// last line.
    /// </summary>
    private void ClearDocumentationMarkers(IVsTextView vsTextView)
    {
      if ((object)vsTextView == null)
      {
        return;
      }

      IVsTextLines vsTextLines = null;
      int result = vsTextView.GetBuffer(out vsTextLines);
      int lineCount;
      vsTextLines.GetLineCount(out lineCount);
      int lastLineLength;
      vsTextLines.GetLengthOfLine(lineCount - 1, out lastLineLength);
      IVsEnumLineMarkers ppEnum;
      vsTextLines.EnumMarkers(0, 0, lineCount - 1, lastLineLength,
                              GetDocumentationMarkerTypeId(), 0U, out ppEnum);
      if ((object)ppEnum != null)
      {
        int uasCount = 0;
        ppEnum.GetCount(out uasCount);
        if (uasCount > 0)
        {
          IVsTextLineMarker highlightedArea;
          ppEnum.Next(out highlightedArea);
          // Next yields null once the enumeration is exhausted. Invalidate removes the marker from
          // the buffer and UnadviseClient detaches its client.
          while ((object)highlightedArea != null)
          {
            highlightedArea.Invalidate();
            highlightedArea.UnadviseClient();
            ppEnum.Next(out highlightedArea);
          }
        }
      }
    }

    /// <summary>
    /// The view is looked up on the UI thread. When it is null, only the adornments are cleared,
    /// because ClearDocumentationMarkers returns early.
    /// </summary>
    public void ClearFileMarkers(string filePath)
    {
      IVsTextView vsTextView = null;
      ((UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService)))
        .InvokeOnUserInterface(new UserInvocationHandler(delegate
                                 {
                                   vsTextView = DocumentLocator.FindTextViewByPath(filePath);
                                 }));
      ClearMarkersInView(filePath, vsTextView);
    }

    /// <summary>
    /// Clears documentation markers and the file's adornment items but leaves spelling markers in
    /// place.
    /// </summary>
    public void ClearMarkersInView(string filePath, IVsTextView textView)
    {
      ClearDocumentationMarkers(textView);
      AdornmentManager.Instance().ClearItemsInFile(filePath);
    }

    /// <summary>
    /// The region's coordinates are passed on as 1-based values, which ClearSpanMarkers converts.
    /// </summary>
    public void ClearRegionMarkers(string filePath,
                                   IProjectFile projectFile,
                                   IRegion region)
    {
      IVsTextView vsTextView = null;
      ((UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService)))
        .InvokeOnUserInterface(new UserInvocationHandler(delegate
                                 {
                                   vsTextView = DocumentLocator.FindTextViewByPath(filePath);
                                 }));
      if ((object)vsTextView == null)
      {
        return;
      }

      ClearSpanMarkers(filePath, vsTextView,
        region.StartLine, region.StartColumn, region.EndLine, region.EndColumn);
    }

    /// <summary>
    /// Takes 1-based coordinates. The enumerated range always starts at column 0 of the start line,
    /// so startLine 5, endLine 7 and endColumn 10 scan from (4,0) to (6,9).
    /// </summary>
    public void ClearSpanMarkers(string filePath,
                                 IVsTextView textView,
                                 int startLine,
                                 int startColumn,
                                 int endLine,
                                 int endColumn)
    {
      if ((object)textView == null)
      {
        return;
      }

      IVsTextLines vsTextLines = null;
      int version0 = textView.GetBuffer(out vsTextLines);
      if ((object)vsTextLines != null)
      {
        IVsEnumLineMarkers ppEnum;
        vsTextLines.EnumMarkers(startLine - 1, 0, endLine - 1, endColumn - 1,
                                GetDocumentationMarkerTypeId(), 0U, out ppEnum);
        if ((object)ppEnum != null)
        {
          int uasCount = 0;
          ppEnum.GetCount(out uasCount);
          if (uasCount > 0)
          {
            IVsTextLineMarker highlightedArea;
            ppEnum.Next(out highlightedArea);
            while ((object)highlightedArea != null)
            {
              // The adornment tied to the marker is removed before the marker is invalidated,
              // while the marker can still identify it.
              AdornmentManager.Instance().RemoveItemByMarker(filePath, highlightedArea);
              int markerType;
              highlightedArea.GetType(out markerType);
              highlightedArea.Invalidate();
              highlightedArea.UnadviseClient();
              ppEnum.Next(out highlightedArea);
            }
          }
        }
      }
    }

    /// <summary>
    /// Same view lookup as ClearFileMarkers, but only spelling markers are removed and adornments
    /// are untouched.
    /// </summary>
    public void ClearFileSpellingMarkers(string filePath)
    {
      IVsTextView vsTextView = null;
      ((UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService)))
        .InvokeOnUserInterface(new UserInvocationHandler(delegate
                                 {
                                   vsTextView = DocumentLocator.FindTextViewByPath(filePath);
                                 }));
      ClearSpellingMarkers(vsTextView);
    }

    /// <summary>
    /// Mirrors ClearDocumentationMarkers over the whole buffer, using the spelling marker type.
    /// </summary>
    private void ClearSpellingMarkers(IVsTextView vsTextView)
    {
      if ((object)vsTextView == null)
      {
        return;
      }

      IVsTextLines vsTextLines = null;
      int result = vsTextView.GetBuffer(out vsTextLines);
      int lineCount;
      vsTextLines.GetLineCount(out lineCount);
      int lastLineLength;
      vsTextLines.GetLengthOfLine(lineCount - 1, out lastLineLength);
      IVsEnumLineMarkers ppEnum;
      vsTextLines.EnumMarkers(0, 0, lineCount - 1, lastLineLength,
                              GetSpellingMarkerTypeId(), 0U, out ppEnum);
      if ((object)ppEnum != null)
      {
        int uasCount = 0;
        ppEnum.GetCount(out uasCount);
        if (uasCount > 0)
        {
          IVsTextLineMarker highlightedArea;
          ppEnum.Next(out highlightedArea);
          while ((object)highlightedArea != null)
          {
            highlightedArea.Invalidate();
            highlightedArea.UnadviseClient();
            ppEnum.Next(out highlightedArea);
          }
        }
      }
    }

    /// <summary>
    /// Removes spelling markers whose current start line is one of the given 0-based buffer lines.
    /// A null or empty list does nothing.
    /// </summary>
    public void ClearLineMarkers(string filePath, List<uint> lines)
    {
      IHandledExceptionService excep =
        (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
      IVsTextView vsTextView = null;
      ((UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService)))
        .InvokeOnUserInterface(new UserInvocationHandler(delegate
                                 {
                                   vsTextView = DocumentLocator.FindTextViewByPath(filePath);
                                 }));
      if ((object)vsTextView == null)
      {
        return;
      }

      if (lines != null)
      {
        if (lines.Count > 0)
        {
          // Sorting changes the caller's list in place and makes the first and last entries its
          // minimum and maximum.
          lines.Sort();
          string checkLines = string.Empty;
          foreach (uint current in lines)
          {
            // Builds a log string such as "3;7;12;" from the sorted lines.
            checkLines = string.Concat(checkLines, current.ToString(), ";");
          }

          excep.LogHandler(string.Format("ClearSpellingTextMarker for file \"{0}\" with checkLines: {1}",
                                         filePath, checkLines));
          IVsTextLines vsTextLines = null;
          int num4 = vsTextView.GetBuffer(out vsTextLines);
          int lineCount;
          vsTextLines.GetLineCount(out lineCount);
          IVsEnumLineMarkers ppEnum;
          // The scan runs from (min,1) to (max+1,1); lines {7,3,12} give the range (3,1) to
          // (13,1).
          vsTextLines.EnumMarkers(
            (int)lines[0], 1, (int)(lines[lines.Count - 1] + 1U), 1,
            GetSpellingMarkerTypeId(), 0U, out ppEnum);
          if ((object)ppEnum != null)
          {
            int uasCount = 0;
            ppEnum.GetCount(out uasCount);
            if (uasCount > 0)
            {
              IVsTextLineMarker marker_input;
              ppEnum.Next(out marker_input);
              while ((object)marker_input != null)
              {
                Microsoft.VisualStudio.TextManager.Interop.TextSpan[] array =
                  new Microsoft.VisualStudio.TextManager.Interop.TextSpan[1];
                int result = marker_input.GetCurrentSpan(array);
                Microsoft.VisualStudio.TextManager.Interop.TextSpan span = array[0];
                // The range can include markers on lines that are not in the list, so only markers
                // whose current start line is listed are removed.
                if (lines.Contains((uint)array[0].iStartLine))
                {
                  marker_input.Invalidate();
                  marker_input.UnadviseClient();
                }

                ppEnum.Next(out marker_input);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Removes every spelling marker in the range, whose coordinates go to the editor unchanged
    /// (0-based), unlike the 1-based ClearSpanMarkers.
    /// </summary>
    public void ClearSpanSpellingMarkers(string filePath,
                                         int startLine,
                                         int startColumn,
                                         int endLine,
                                         int endColumn)
    {
      IHandledExceptionService excep =
        (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
      // Logging happens only when the exception service resolves; clearing goes ahead either way.
      if ((object)excep != null)
      {
        excep.LogHandler(string.Format("ClearSpellingTextMarker for file \"{0}\", ({1},{2},{3},{4})",
                                       new object[] { filePath, startLine, startColumn, endLine, endColumn }));
      }

      // The view is looked up directly on the calling thread, not through the UI invoker as in the
      // other clear methods.
      IVsTextView vsTextView = DocumentLocator.FindTextViewByPath(filePath);
      if ((object)vsTextView == null)
      {
        return;
      }

      IVsTextLines vsTextLines = null;
      int version0 = vsTextView.GetBuffer(out vsTextLines);
      if ((object)vsTextLines == null)
      {
        return;
      }

      int lineCount;
      vsTextLines.GetLineCount(out lineCount);
      int lastLineLength;
      vsTextLines.GetLengthOfLine(lineCount - 1, out lastLineLength);
      IVsEnumLineMarkers ppEnum;
      vsTextLines.EnumMarkers(startLine, startColumn, endLine, endColumn,
                              GetSpellingMarkerTypeId(), 0U, out ppEnum);
      if ((object)ppEnum != null)
      {
        int uasCount = 0;
        ppEnum.GetCount(out uasCount);
        if (uasCount > 0)
        {
          IVsTextLineMarker highlightedArea;
          ppEnum.Next(out highlightedArea);
          while ((object)highlightedArea != null)
          {
            highlightedArea.Invalidate();
            highlightedArea.UnadviseClient();
            ppEnum.Next(out highlightedArea);
          }
        }
      }
    }

    /// <summary>
    /// Removes all squiggly markers from the editors.
    /// </summary>
    public void ClearAllMarkers()
    {
      ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService)))
        .LogHandler("ClearSpellingTextMarkers started...");
      // Only spelling markers in tracked views are cleared; documentation markers and the
      // dictionary stay as they are.
      if (_processedDocuments != null)
      {
        if (Monitor.TryEnter(_processedDocuments))
        {
          try
          {
            if (_processedDocuments != null)
            {
              if (_processedDocuments.Count > 0)
              {
                foreach (IVsTextView entryId in _processedDocuments.Keys)
                {
                  ClearSpellingMarkers(entryId);
                }

                // Returning inside the try still runs the finally block, so the lock is released.
                return;
              }
            }
          }
          finally
          {
            Monitor.Exit(_processedDocuments);
          }
        }
      }
    }

    /// <summary>
    /// Handles the watcher's event: unsubscribes this handler and stops tracking the view. If the
    /// lock is busy, the failure is logged and the entry remains.
    /// </summary>
    private void OnUnsubscribed(TextLinesWatcher tracker, IVsTextView textView)
    {
      if (_processedDocuments != null)
      {
        if (Monitor.TryEnter(_processedDocuments))
        {
          try
          {
            // A fresh delegate for the same target and method compares equal to the one subscribed
            // in AddMarkerForView, so removal matches it.
            tracker.RemoveLinesChanged(new TextViewEventHandler(OnUnsubscribed));
            bool unused_bool = _processedDocuments.Remove(textView);
          }
          finally
          {
            Monitor.Exit(_processedDocuments);
          }
        }
        else
        {
          UnhandledExceptionManager.LogHandler("OnUnsubscribed->_processedDocuments lock failed.");
        }
      }
    }

    public override void InitializeService()
    {
    }

    /// <summary>
    /// Unloading releases all tracked views; InitializeService needs no setup.
    /// </summary>
    public override void UnloadService()
    {
      ReleaseTrackedViews();
    }

    /// <summary>
    /// Resolves the editor's runtime id for the spelling marker type from its registered GUID
    /// through the text manager.
    /// </summary>
    private int GetSpellingMarkerTypeId()
    {
      int markerType = 0;
      Guid markerGuid = ComponentIdentifiers.GuidValue4;
      IVsTextManager textManager =
        ((IPackageService)ServiceManager.Services.GetService(typeof(IPackageService)))
          .GetService(typeof(SVsTextManager)) as IVsTextManager;
      int result = textManager.GetRegisteredMarkerTypeID(ref markerGuid, out markerType);
      return markerType;
    }

    /// <summary>
    /// Same lookup as GetSpellingMarkerTypeId, but for the documentation marker GUID.
    /// </summary>
    private int GetDocumentationMarkerTypeId()
    {
      int markerType = 0;
      Guid markerGuid = ComponentIdentifiers.GuidValue5;
      IVsTextManager textManager =
        ((IPackageService)ServiceManager.Services.GetService(typeof(IPackageService)))
          .GetService(typeof(SVsTextManager)) as IVsTextManager;
      int result = textManager.GetRegisteredMarkerTypeID(ref markerGuid, out markerType);
      return markerType;
    }
  }
}

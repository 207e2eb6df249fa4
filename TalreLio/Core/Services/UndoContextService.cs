#region Using Directives

using System;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Wrappers;

#endregion

namespace TalreLio.Core.Services
{
  /// <summary>
  /// Service to open, abort and close undo context.
  /// </summary>
  public sealed class UndoContextService : AbstractService, IUndoContextService
  {
    #region fields

    /// <summary>
    /// Collection of files that has been reparsed since the last undo was aborted.
    /// </summary>
    private ProjectFileCollection filesToReparse 
      = new ProjectFileCollection();

    #endregion fields

    #region UndoContextService()

    /// <summary>
    /// Create a new instance of UndoContextService
    /// </summary>
    public UndoContextService()
    {
    }
    #endregion

    #region IsAborted
    #region IsAborted

    /// <summary>
    /// Gets whether the undo context was aborted or not.
    /// </summary>
    public bool IsAborted
    {
      // Without an application object there is no editor undo context, so this reports false.
      get
      {
        IAmbienceAddInService service = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
        if(service.ApplicationObject != null)
        {
          return DTEWrapper.GetUndoContext(service.ApplicationObject).IsAborted;
        }
        return false;
      }
    }

    #endregion
    #endregion

    #region IsOpen
    #region IsOpen

    /// <summary>
    /// Gets whether the undo context is open or not.
    /// </summary>
    public bool IsOpen
    {
      // Without an application object there is no editor undo context, so this reports false.
      get
      {
        IAmbienceAddInService service = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
        if(service.ApplicationObject != null)
        {
          return DTEWrapper.GetUndoContext(service.ApplicationObject).IsOpen;
        }
        return false;
      }
    }

    #endregion
    #endregion

    #region OpenUndoContext(string)
    #region OpenUndoContext(String, Boolean)

    /// <summary>
    /// Opens the undo context.
    /// </summary>
    /// <param name="contextName">Name of the ctonext.</param>
    /// <param name="isStrict">If set to true, the context is strict.</param>
    public void OpenUndoContext(string contextName, bool isStrict)
    {
      IAmbienceAddInService service = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
      bool nested = false;
      if(service.ApplicationObject != null)
      {
        // An already open context is left as it is; only one can be open at a time.
        if (!DTEWrapper.GetUndoContext(service.ApplicationObject).IsOpen)
        {
          // A failure to open is swallowed, so callers cannot tell whether a context was opened.
          try
          {
            DTEWrapper.GetUndoContext(service.ApplicationObject).Open(
              contextName, isStrict);
          }
          catch (Exception)
          {
          }            
        }
        else
        {
          nested = true;
        }
      }
      // Opening a context starts a new list of files to reparse, even when no context was opened;
      // a nested call keeps the outer context's files.
      if (filesToReparse != null && !nested)
      {
        filesToReparse.Clear();
      }
    }

    #endregion
    #endregion

    #region AbortUndoContext()

    /// <summary>
    /// Aborts the opened undo context.
    /// </summary>
    public void AbortUndoContext()
    {
      try
      {
        IAmbienceAddInService service = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
        if(service.ApplicationObject != null)
        {
          // Marking the context aborted undoes the edits, so the parse data of the touched files
          // is outdated and must be rebuilt below.
          DTEWrapper.GetUndoContext(service.ApplicationObject).SetAborted();
        }
      }
      catch (Exception)
      {
      }
      
      if (filesToReparse != null)
      {
        IParserService parserService = (IParserService) ServiceManager.Services.GetService(typeof(IParserService));
        int m = filesToReparse.Count;
        for (int i = 0;i < m; ++i)
        {
          // Each file is reparsed on its own; one failure is logged and does not stop the rest.
          try
          {
            IParseInformation parseInfo = parserService.ParseFile(filesToReparse[i]);
          }
          catch (Exception e)
          {
            (
              (IHandledExceptionService)
              ServiceManager.Services.GetService(typeof(IHandledExceptionService))
              ).LogExceptionHandler(e);
          }
        }
        // The list is emptied after reparsing so the same files are not reparsed on a later abort.
        filesToReparse.Clear();
      }
    }
    #endregion

    #region CloseUndoContext()

    /// <summary>
    /// Closes the undo context.
    /// If opened.
    /// </summary>
    public void CloseUndoContext()
    {
      IAmbienceAddInService service = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
      if (service.ApplicationObject != null)
      {
        if (DTEWrapper.GetUndoContext(service.ApplicationObject).IsOpen)
        {
          // An aborted context is not closed here; closing is attempted only for an open context
          // that was not aborted.
          if (!DTEWrapper.GetUndoContext(service.ApplicationObject).IsAborted)
          {
            try
            {
              DTEWrapper.GetUndoContext(service.ApplicationObject).Close();
            }
            catch (Exception)
            {
            }            
          }
        }
      }
      // Closing commits the edits, so the pending reparse list is discarded.
      if (filesToReparse != null)
      {
        filesToReparse.Clear();
      }
    }
    #endregion

    #region AddFile
    #region AddFile(IProjectFile)

    /// <summary>
    /// Adds a file to the file list that will be reparsed
    /// if an abort happened. ( to cancel parsed information )
    /// </summary>
    /// <param name="projectFile">The file to add</param>
    public void AddFile(IProjectFile projectFile)
    {
      // Duplicates are not checked here; whether the same file can appear twice is up to the
      // collection.
      int index = filesToReparse.Add(projectFile);
    }

    #endregion
    #endregion

    public override void UnloadService()
    {
      if (filesToReparse != null)
      {
        filesToReparse.Clear();
      }            
    }

  }
}

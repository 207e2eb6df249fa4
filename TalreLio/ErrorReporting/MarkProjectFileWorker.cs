/*
 * Background worker that takes a window and, for the project file backing the window's document,
 * calls the parser service's MarkProjectFileAsNew. Services are looked up in the constructor on
 * the creating thread. Run reports Executing, resolves the document, skips read-only documents and
 * files the project service returns null for, and releases the document's COM reference. Errors
 * while resolving or marking are swallowed, and Finished is reported both on normal completion and
 * on a stop request, which lets the thread service remove the controller.
 */
using EnvDTE;
using TalreLio.Core.Services;
using TalreLio.Core.Threading;
using TalreLio.CodeObjectModel.Reflection;
using System.ComponentModel.Design;
using Microsoft.VisualStudio;
using TalreLio.Core.Win32;

namespace ErrorReporting
{
  internal sealed class MarkProjectFileWorker : ThreadBase
  {
    #region Private Fields
    private Window window;
    private IParserService parserService;
    private IProjectService projectService;
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="MarkProjectFileWorker"/> class.
    /// </summary>
    public MarkProjectFileWorker(Window window)
    {
      // window is null when the caller passed something other than a Window; Run then fails inside
      // its inner try and still reports Finished.
      this.window = window;

      parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
      projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
    }
    #endregion

    #region Public Methods
    public override void Run()
    {
      try
      {
        // first thread state
        FireStatusTick(StatusTickEventArgs.ThreadState.Executing);

        Document document = null;
        try
        {
          // active document
          document = window.Document;

          if (document != null)
          {
            if (!document.ReadOnly)
            {
              // get the backing project file
              IProjectFile projectFile = projectService.GetProjectFileByFileName(null, document.FullName);

              if (projectFile != null)
              {
                // when text changed, mark this file as new
                parserService.MarkProjectFileAsNew(projectFile);
              }
            }
          }
        }
        catch
        { }
        finally
        {
          // Runs whether or not marking succeeded, so the COM reference taken from window.Document
          // is released on every path.
          if (document != null)
            MemoryUtil.ReleaseComObject<Document>(ref document);
        }

        // after the thread ended without exceptions, fire terminated
        FireStatusTick(StatusTickEventArgs.ThreadState.Finished);
      }
      catch (StopRequestException)
      { FireStatusTick(StatusTickEventArgs.ThreadState.Finished); }
    }
    #endregion
  }
}

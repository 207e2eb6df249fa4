/*
 * Parses one project in the background: Run parses the project's source files through the parser
 * service, then loads its referenced assemblies through the reference service. It reports thread
 * state through FireStatusTick and progress through the double progress monitor. The finally block
 * runs after success, a stop request or any other exception, so the monitor is always completed
 * and the reference service cleared.
 */
#region Using Directives

using System;
using System.Threading;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Threading;

#endregion

namespace ErrorReporting
{
  #region ParseProjectThread

  /// <summary>
  /// Parses the specified Project.
  /// </summary>
  internal sealed class ParseProjectThread : ThreadBase
  {
    #region Fields

    /// <summary>
    /// Project to parse.
    /// </summary>
    private readonly IProject project;
    /// <summary>
    /// Programming language of source files.
    /// </summary>
    private readonly Languages fallbackLanguage;
    /// <summary>
    /// Monitor to update progress.
    /// </summary>
    private readonly IDoubleProgressMonitor progressMonitor;
    /// <summary>
    /// ParserService security wrapper.
    /// </summary>
    private readonly IParserService parserService 
      = (IParserService) ServiceManager.Services.GetService(typeof(IParserService));
    /// <summary>
    /// ReferenceService security wrapper.
    /// </summary>
    private readonly IReferenceService referenceService
      = (IReferenceService) ServiceManager.Services.GetService(typeof(IReferenceService));

    #endregion

    #region ParseProjectThread(IProject, Languages, IDoubleProgressMonitor)

    /// <summary>
    /// Constructs and initializes a new instance of ParseProjectThread class.
    /// </summary>
    /// <param name="parseThis">Project to parse.</param>
    /// <param name="fallbackLanguage">Programming language of source files.</param>
    /// <param name="progressMonitor">Monitor to update progress.</param>
    public ParseProjectThread(IProject parseThis, Languages fallbackLanguage, IDoubleProgressMonitor progressMonitor)
    {
      this.project = parseThis;
      this.fallbackLanguage = fallbackLanguage;
      this.progressMonitor = progressMonitor;
    }

    #endregion

    #region Functions/Methods

    #region Run()

    /// <summary>
    /// Performs the parsing.
    /// </summary>
    public override void Run()
    {
      IStatusBarService statusBarService = (IStatusBarService) ServiceManager.Services.GetService(typeof(IStatusBarService));
      OutputViewService outputService = (OutputViewService) ServiceManager.Services.GetService(typeof(OutputViewService));
      IPropertyService propertyService = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
      // Read once per run with a default of false; it is passed to ParseProject and also decides
      // whether the reference stage writes its own output row.
      bool showMessage = propertyService.GetProperty("PlaceMessagesToOutputWindow", false);
      try
      {
        // A null project skips both stages but still fires Stopped, so listeners still see the
        // thread end.
        if (this.project != null)
        {
          this.FireStatusTick(StatusTickEventArgs.ThreadState.Started);
          this.parserService.ParseProject(this.project, this.fallbackLanguage, progressMonitor, showMessage);
          // Stopping marks that source parsing is finished and only the reference stage remains.
          this.FireStatusTick(StatusTickEventArgs.ThreadState.Stopping);
          if (showMessage)
          {
            outputService.AddRow("\n  Parsing references...");
          }
          // Must run before LoadProjectReferences so the outer total matches the reference count,
          // e.g. five referenced assemblies give a total of five.
          this.SetProgressMonitorTotalWork();
          this.referenceService.LoadProjectReferences(
            this.project, this.progressMonitor, this.LastStatus);         
        }
        this.FireStatusTick(StatusTickEventArgs.ThreadState.Stopped);
      }
      catch (StopRequestException)
      {
        // A stop request ends the run early but still reports Stopped; any other exception passes
        // on after the finally block and skips the "Ready" message.
        this.FireStatusTick(StatusTickEventArgs.ThreadState.Stopped);
      }
      finally
      {
        TalreLio.Core.Win32.MemoryUtil.CollectAll();
        if (this.progressMonitor != null)
        {
          // Both the overall and the current progress are closed, whichever stage was interrupted.
          this.progressMonitor.TotalDone();
          this.progressMonitor.Done();
        }
        this.referenceService.Clear();
      }
      statusBarService.Message = "Ready";
    }

    #endregion

    #region SetProgressMonitorTotalWork()

    private void SetProgressMonitorTotalWork()
    {
      // The total counts referenced assemblies only, not source files.
      this.progressMonitor.TotalBeginProgress(project.ReferencedAssemblies.Count);
    }

    #endregion

    #endregion
  }

  #endregion
}

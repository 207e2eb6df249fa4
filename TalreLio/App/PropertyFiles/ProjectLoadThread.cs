using System;

using TalreLio.Core.Services;
using TalreLio.Core.Threading;
using TalreLio.CodeObjectModel.Reflection;

namespace App.PropertyFiles
{
    #region ProjectLoadThread class
    /// <summary>
    /// Represents a thread that is loading and caching a project
    /// </summary>
    internal sealed class ProjectLoadThread : ThreadBase
    {
        // Member variables
        #region Variables
        // Member variables
        private IProject _project;
        /// <summary>
        /// Languages and the progress monitor are used only in Run.
        /// </summary>
        private Languages _languages;
        private IDoubleProgressMonitor _progressMonitor;

        // Services
        private IParserService _parserService;
        private IReferenceService _referenceService;
        #endregion Variables

        // Public constructors
        #region ProjectLoadThread(IProject project, Languages languages, IDoubleProgressMonitor progressMonitor)
        /// <summary>
        /// Initializes a new instance of the ProjectLoadThread class
        /// </summary>
        /// <param name="project">The IProject to load</param>
        /// <param name="languages">The languages to use</param>
        /// <param name="progressMonitor">The progress monitor to use</param>
        public ProjectLoadThread(IProject project, Languages languages, IDoubleProgressMonitor progressMonitor) : base()
        {
            _project = project;
            _languages = languages;
            _progressMonitor = progressMonitor;

            // Services are looked up when the job is created, not when Run starts.
            _parserService = ServiceManager.Services.GetService(typeof(IParserService)) as IParserService;
            _referenceService = ServiceManager.Services.GetService(typeof(IReferenceService)) as IReferenceService;
        }
        #endregion // ProjectLoadThread(IProject project, Languages languages, IDoubleProgressMonitor progressMonitor)

        // Public overridden methods
        #region Run()
        /// <summary>
        /// The entry point of the thread, violates the thread entry signature.
        /// </summary>
        public override void Run()
        {
            // Looked up on the worker thread when Run starts; each result may be null if the
            // service is not registered.
            IStatusBarService statusService = ServiceManager.Services.GetService(typeof(IStatusBarService)) as IStatusBarService;
            OutputViewService output = ServiceManager.Services.GetService(typeof(OutputViewService)) as OutputViewService;
            IPropertyService propertyService = ServiceManager.Services.GetService(typeof(IPropertyService)) as IPropertyService;
            // The option defaults to false, so output messages are written only when the property
            // is set.
            bool outputMessages = propertyService.GetProperty("PlaceMessagesToOutputWindow", false);

            try
            {
                // A null project skips both parsing and reference loading, but still sends the
                // final tick and runs the finally block.
                if (_project != null)
                {
                    // tick parsing state
                    this.FireStatusTick(StatusTickEventArgs.ThreadState.Parsing);
                    // Firing Parsing first means ThreadService.Parsing reports true for the whole
                    // parse.
                    _parserService.ParseProject(_project, _languages, _progressMonitor, outputMessages);

                    // update status
                    this.FireStatusTick(StatusTickEventArgs.ThreadState.Executing);

                    // parse all project references
                    if (outputMessages == true)
                    {
                        // Runs only when outputMessages is true, so a missing output service
                        // matters only in that case.
                        output.AddRow("\n  Parsing references...");
                    }
                    // The total range has to be set before references load so their progress has a
                    // scale.
                    this.InitializeTotalProgressMonitor();
                    // The current status object is passed along, so the reference service gets the
                    // Running status fired just before.
                    _referenceService.LoadProjectReferences(_project, _progressMonitor, this.LastStatus);
                }
                // Reached also when the project is null.
                this.FireStatusTick(StatusTickEventArgs.ThreadState.JoiningWithMainThread);
            }
            catch (TalreLio.Core.Threading.StopRequestException)
            {
                // A stop during parsing or reference loading still ends in the final tick.
                this.FireStatusTick(StatusTickEventArgs.ThreadState.JoiningWithMainThread);
            }
            finally
            {
                // The cleanup runs on every exit, including an exception that is not caught here.
                TalreLio.Core.Win32.MemoryUtil.CollectAll();

                // Both the total and the current progress are closed, whether or not the work
                // completed.
                if (_progressMonitor != null)
                {
                    // TotalDone closes the range set in InitializeTotalProgressMonitor.
                    _progressMonitor.TotalDone();
                    _progressMonitor.Done();
                }

                // clear cache
                _referenceService.Clear();
            }
            // Skipped if an exception other than StopRequestException escapes the try block.
            statusService.Message = "Ready";
        }
        #endregion // Run()

        #region InitializeTotalProgressMonitor()
        /// <summary>
        /// Initialize the total progress monitor progress range
        /// </summary>
        private void InitializeTotalProgressMonitor()
        {
            // One step per referenced assembly; for example, 12 referenced assemblies give a total
            // range of 12.
            _progressMonitor.TotalBeginProgress(_project.ReferencedAssemblies.Count);
        }
        #endregion // InitializeTotalProgressMonitor()
    }
    #endregion // ProjectLoadThread class
}

using System;
using System.Timers;
using EnvDTE;

using TalreLio.Core.Services;
using TalreLio.Core.Threading;
using TalreLio.CodeObjectModel.Reflection;

namespace App.PropertyFiles
{
    #region MarkProjectFileThread class
    /// <summary>
    /// Represents a thread that is marking a project file as changed asynchron
    /// </summary>
    internal sealed class MarkProjectFileThread : ThreadBase
    {
        // Member variables
        #region Variables
        private Window _window;

        // Services
        private IParserService _parserService;
        /// <summary>
        /// Services are looked up in the constructor, on the thread that creates the job.
        /// </summary>
        private IProjectService _projectService;
        #endregion Variables

        // Public constructors
        #region MarkProjectFileThread(Window window)
        /// <summary>
        /// Initializes a new instance of the MarkProjectFileThread class
        /// </summary>
        /// <param name="window">The current window</param>
        public MarkProjectFileThread(Window window) : base()
        {
            _window = window;

            _parserService = ServiceManager.Services.GetService(typeof(IParserService)) as IParserService;
            _projectService = ServiceManager.Services.GetService(typeof(IProjectService)) as IProjectService;
        }
        #endregion // MarkProjectFileThread(Window window)

        // Public overridden methods
        #region Run()
        /// <summary>
        /// The entry point of the thread, violates the thread entry signature.
        /// </summary>
        public override void Run()
        {
            try
            {
                // Reporting Parsing makes WaitForThreadsFinished wait for this job too.
                this.FireStatusTick(StatusTickEventArgs.ThreadState.Parsing);

                // Declared outside the inner try so the finally block can release it.
                Document doc = null;
                try
                {
                    // Reading Document from the window is the only place where a null window
                    // fails, and the empty catch absorbs that.
                    doc = _window.Document;
                    // Only unsaved documents are marked; saved or missing documents are left
                    // unchanged.
                    if ((doc != null) && (!doc.Saved))
                    {
                        // A null project file means the document does not belong to a known
                        // project, so nothing is marked.
                        IProjectFile pfile = _projectService.GetProjectFileByFileName(null, doc.FullName);
                        // mark original file so that all open element views will ask for the new version
                        if (pfile != null)
                        {
                            _parserService.MarkProjectFileAsNew(pfile);
                        }
                    }
                }
                catch 
                {
                }
                finally
                {
                    // release the COM Object
                    if (doc != null)
                    {
                        // The COM reference is released on every path once the document was
                        // obtained.
                        TalreLio.Core.Win32.MemoryUtil.ReleaseComObject(ref doc);
                    }
                }
                // The final tick removes the controller from ThreadService's list.
                this.FireStatusTick(StatusTickEventArgs.ThreadState.JoiningWithMainThread);
            }
            catch (TalreLio.Core.Threading.StopRequestException)
            {
                // A stop also ends in the tick that removes the controller.
                this.FireStatusTick(StatusTickEventArgs.ThreadState.JoiningWithMainThread);
            }
        }
        #endregion // Run()
    }
    #endregion // MarkProjectFileThread class
}

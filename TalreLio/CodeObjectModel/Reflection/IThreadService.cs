using System.Collections.ObjectModel;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Runs the long loading and parsing jobs on worker threads.
    /// </summary>
    public interface IThreadService
    {
        /// <summary>
        /// True while a thread is still caching data.
        /// </summary>
        bool Caching { get; }

        /// <summary>
        /// Stops all earlier work, then loads the solution for the given languages.
        /// </summary>
        void RunSolutionLoadThread(ISolution solution, Languages languages);

        void RunProjectsLoadThread(Collection<IProject> projects, Languages languages);

        void RunReferenceLoadThread(IProjectReference reference);

        void RunProjectFileParseThread(string fileName);

        void RunRemoveProjectFileParseInformationThread(IProjectFile projectFile);

        void TerminateAllThreads();

        /// <summary>
        /// Blocks until every running thread has finished.
        /// </summary>
        void WaitForThreadsFinished();
    }
}

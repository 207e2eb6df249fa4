namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Progress monitor with an outer total across steps.
    /// </summary>
    public interface IDoubleProgressMonitor : IProgressMonitor
    {
        /// <summary>
        /// Sets the number of outer steps.
        /// </summary>
        void TotalBeginProgress(int totalProgress);
        void TotalWorked();
        void TotalDone();

        /// <summary>
        /// Starts progress over totalProgress steps and returns the id that Worked(int, int) and
        /// Done(int) must pass.
        /// </summary>
        int BeginProgress(int totalProgress);
        void Worked(int callerId, int progress);
        void Done(int callerId);
    }
}

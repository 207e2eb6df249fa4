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
    }
}

using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// The status bar of the host: message, animation and the progress of long jobs.
    /// </summary>
    public interface IStatusBarService
    {
        event EventHandler StartProgress;

        event EventHandler Progress;

        event EventHandler FinishProgress;

        event EventHandler TotalStartProgress;

        event EventHandler TotalProgress;

        event EventHandler TotalFinishProgress;

        IDoubleProgressMonitor ProgressMonitor { get; }

        string Message { get; set; }

        /// <summary>
        /// Progress of the current step.
        /// </summary>
        int Value { get; }

        int Total { get; }

        /// <summary>
        /// Progress over all steps.
        /// </summary>
        int TotalValue { get; }

        int TotalTotal { get; }

        void Animate(bool on, object status);
    }
}

using System;
using System.Threading;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.Core.Threading
{ 
    #region ThreadBase class
    /// <summary>
    /// Represents a thread
    /// </summary>
    public abstract class ThreadBase : IDisposable
    {
        #region Variables
        // status ticks
        private volatile StatusTickEventArgs _tickStatus = new StatusTickEventArgs(StatusTickEventArgs.ThreadState.Started);
        #endregion Variables

        // Protected constructors
        #region ThreadBase()
        /// <summary>
        /// Initializes a new instance of the ThreadBase class
        /// </summary>
        protected ThreadBase()
        {
        }
        #endregion // ThreadBase()

        // Public events
        #region EventStatusTick
        /// <summary>
        /// Fires additional update status informations
        /// </summary>
        public event StatusTickEventHandler EventStatusTick;
        #endregion EventStatusTick

        // Public properties
        #region LastStatus
        /// <summary>
        /// Gets and sets the last (= current) status of the thread
        /// </summary>
        public StatusTickEventArgs LastStatus
        {
            // Reads the volatile field, so other threads see the latest status that was written.
            get { return _tickStatus; }
            // A setter here bypasses FireStatusTick, so subscribers are not notified of the
            // change.
            set { _tickStatus = value; }
        }
        #endregion LastStatus

        // Public running intrerface
        #region Run()
        /// <summary>
        /// Entry point of the thread, voilates the thread entry signature
        /// </summary>
        public abstract void Run();
        #endregion // Run()

        #region RunOuter()
        /// <summary>
        /// Entry point of the thread, voilates the thread entry signature
        /// </summary>
        public virtual void RunOuter()
        {
            // RunOuter owns the status lifecycle: Running before Run, and JoiningWithMainThread
            // afterwards, whether Run ends normally or by stop.
            try
            {
                // This overwrites any status set before start, so Running is always the first
                // state observed once the thread begins.
                _tickStatus = new StatusTickEventArgs(StatusTickEventArgs.ThreadState.Executing);
                Run();
                // Set directly rather than fired, so subscribers get only the tick that Run itself
                // fires.
                _tickStatus = new StatusTickEventArgs(StatusTickEventArgs.ThreadState.JoiningWithMainThread);
            }
            catch (StopRequestException) // earlier termination event, allow it
            {
                // StopRequestException counts as a normal early end and also ends in
                // JoiningWithMainThread.
                _tickStatus = new StatusTickEventArgs(StatusTickEventArgs.ThreadState.JoiningWithMainThread);
            }
            catch (System.Threading.ThreadAbortException)
            {
                // ResetAbort cancels the abort, so the thread exits RunOuter normally instead of
                // rethrowing at the end of the catch.
                Thread.ResetAbort();
                // Other exceptions are not caught, so they leave the status unchanged and escape
                // RunOuter.
                _tickStatus = new StatusTickEventArgs(StatusTickEventArgs.ThreadState.JoiningWithMainThread);
            }
        }
        #endregion // RunOuter()

        // Protected running interface
        #region FireStatusTick(StatusTickEventArgs.ThreadState threadState)
        /// <summary>
        /// Fire the status tick with the thread state
        /// </summary>
        /// <param name="state">The current thread state</param>
        protected void FireStatusTick(StatusTickEventArgs.ThreadState state)
        {
            // prepare state informations 
            StatusTickEventArgs threadStateInfo = new StatusTickEventArgs(state);

            // fire tick
            this.FireStatusTick(threadStateInfo);
        }
        #endregion // FireStatusTick(StatusTickEventArgs.ThreadState threadState)

        #region FireStatusTick(ThreadStateInfo state)
        /// <summary>
        /// Fire the status tick with the tick parameter
        /// </summary>
        /// <param name="tick">The eventargs parameter which should send with the event</param>
        protected void FireStatusTick(StatusTickEventArgs tick)
        {
            // The status is stored before the event is raised, so handlers that read LastStatus
            // see the same state they are told about.
            _tickStatus = tick;
            // The event is read twice, so a handler removed on another thread between the check
            // and the call can make this throw.
            if (EventStatusTick != null)
            {
                // Handlers run on the worker thread that raised the tick, not on the caller's
                // thread.
                EventStatusTick(this, tick);
            }
        }
        #endregion // FireStatusTick(ThreadStateInfo state)

        // Dispose methods
        #region Dispose()
        /// <summary>
        /// Releases all resources used by this thread
        /// </summary>
        public void Dispose()
        {
            // No finalizer is shown, so only this explicit path releases the events.
            Dispose(true);
        }
        #endregion // Dispose()

        #region Dispose(bool disposing)
        /// <summary>
        /// Releases all resources used by this thread
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A second Dispose call would throw here, because the fields are already null.
                SignalStopRequest.Close();
                SignalStopRequest = null;
                SignalStopAcknowledge.Close();
                SignalStopAcknowledge = null;

                // After disposal LastStatus is null, and code that reads LastStatus.State will
                // throw.
                _tickStatus = null;
                EventStatusTick = null;
                GC.SuppressFinalize(this);
            }
        }
        #endregion // Dispose(bool disposing)

        // Public variables
        #region SignalStopRequest
        /// <summary>
        /// Gets the ManualResetEvent which is used to SignalStop the thread
        /// </summary>
        public volatile ManualResetEvent SignalStopRequest = new ManualResetEvent(false);
        #endregion // SignalStopRequest

        #region SignalStopAcknowledge
        /// <summary>
        /// Gets the ManualResetEvent which is the acknowledge event for the SignalStop event
        /// </summary>
        public volatile ManualResetEvent SignalStopAcknowledge = new ManualResetEvent(false);
        #endregion // SignalStopAcknowledge

        #region RequestStop
        /// <summary>
        /// Gets a value indicating whether RequestStop is in progress
        /// </summary>
        public volatile bool RequestStop = false;
        #endregion // RequestStop
    }
    #endregion // ThreadBase class
}

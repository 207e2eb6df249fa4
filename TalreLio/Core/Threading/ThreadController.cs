using System;
using System.Threading;
using System.Runtime.ExceptionServices;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.Core.Threading
{
    /// <summary>
    /// Owns one ThreadBase and the background thread running it, forwarding its status ticks.
    /// </summary>
    public sealed class ThreadController : IDisposable
    {
        protected ThreadBase _baseThread;
        protected ThreadStart _delegateRun;
        protected Thread _currentThread;

        public ThreadController(ThreadBase baseThread)
        {
            if (baseThread != null)
            {
                _baseThread = baseThread;
                _baseThread.EventStatusTick += FireStatusTick;
            }
        }

        /// <summary>Occurs when thread signals new status (for progress bar).</summary>
        public event StatusTickEventHandler EventStatusTick;

        /// <summary>Gets the encapsulated <see cref="ThreadBase"/>.</summary>
        public ThreadBase BaseThread { get { return _baseThread; } }
		
		public StatusTickEventArgs LastStatus
		{
			get { return _baseThread.LastStatus; }
		}
		
        /// <summary>
        /// Starts this thread.
        /// </summary>
        public void Start()
        {
            // Lowest priority and a background thread, so the work never blocks the IDE or keeps
            // the process alive on exit.
            _delegateRun = _baseThread.RunOuter;
            if (_delegateRun != null)
            {
                _currentThread = new Thread(_delegateRun);
                _currentThread.Priority = ThreadPriority.Lowest;
                _currentThread.IsBackground = true;
                _currentThread.Start();
            }
        }

        /// <summary>
        /// Stops this thread (gracefully).
        /// </summary>
        /// <param name="timeoutMs">Timeout to wait for the thread to stop, in milliseconds.</param>
        /// <returns>True if thread stopped within the increment [0, timeoutMs], false otherwise.</returns>
        public bool Stop(int timeoutMs)
        {
            bool isStopAcknowleged = false;
            if (_baseThread != null)
            {
                bool isStopSignalSucceeded = _baseThread.SignalStopRequest.Set();
                if (isStopSignalSucceeded)
                {
                    // wait until thread acknowleges shutdown
                    if (_baseThread.SignalStopAcknowledge.WaitOne(timeoutMs, false) == true)
                    {
                        isStopAcknowleged = true;
                    }
                }
            }
            return isStopAcknowleged;
        }

        /// <summary>
        /// Aborts this thread (hack a stuck thread).
        /// </summary>
        /// <param name="timeoutMs">Timeout to wait for the thread to stop, in milliseconds.</param>
        /// <returns>True if thread stopped within the increment [0, timeoutMs], false otherwise.</returns>
        public bool Abort(long timeoutMs)
        {
            bool isStopAcknowleged = false;
            if (_currentThread != null)
            {
                // Join waits at most 5 seconds, then the state is polled every 100 ms until Closed
                // or the timeout passes, so the full wait can reach 5 s plus timeoutMs.
                _currentThread.Abort();
                _currentThread.Join(5000);
                // Wall clock in milliseconds, 10,000 ticks per ms; a system clock change can
                // shorten or lengthen the wait.
                long stopStartMs = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                long elapsedMs;
                do
                {
                    Thread.Sleep(100);
                    isStopAcknowleged = _baseThread.LastStatus.State == StatusTickEventArgs.ThreadState.Finished;
                    elapsedMs = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                } while (!isStopAcknowleged && elapsedMs - stopStartMs < timeoutMs);
            }
            return isStopAcknowleged;
        }

        /// <summary>
        /// Terminates the thread (request, stop, abort sequentially, until success).
        /// </summary>
        /// <param name="timeoutMs">Timeout to wait for the thread to stop acknowlege, in milliseconds.</param>
        /// <returns>True if thread terminated within the increment [0, timeoutMs], false otherwise.</returns>
        public bool Terminate(int timeoutMs)
        {
            bool isTerminated = false;
            ThreadBase thread = this.BaseThread;
            if (thread.RequestStop == true)
            {
                isTerminated = thread.SignalStopAcknowledge.WaitOne(timeoutMs, false) || Abort(timeoutMs);
            }
            else
            {
                if (Stop(timeoutMs) == true)
                {
                    isTerminated = true;
                }
                else
                {
                    if (Abort(timeoutMs) == true)
                    {
                        isTerminated = true;
                    }
                }
            }
            return isTerminated;
        }

        public void FireStatusTick(object sender, StatusTickEventArgs args)
        {
            if (EventStatusTick != null)
            {
                EventStatusTick(this, args);
            }
        }
		
        public void Dispose()
        {
            Dispose(true);
        }

        protected void Dispose(bool disposing)
        {
            if (disposing == true)
            {
                if (_baseThread != null)
                {
                    _baseThread.EventStatusTick -= FireStatusTick;
                    _baseThread.Dispose();
                    _baseThread = null;
                }

                _delegateRun = null;
                _currentThread = null;
                EventStatusTick = null;
                // No finalizer is shown; the call only skips finalization should one exist.
                GC.SuppressFinalize(this);
            }
        }
    }
}

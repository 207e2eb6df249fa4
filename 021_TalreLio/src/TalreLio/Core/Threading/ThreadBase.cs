/*
 * Base class for a piece of work that a subclass puts in Run and a thread starts through RunOuter.
 * RunOuter sets LastStatus to Executing, then to Finished when Run returns, throws
 * StopRequestException or is aborted. FireStatusTick records a status and raises EventStatusTick
 * on the calling thread. The public RequestStop flag and the two events are shared state for
 * stopping, and Dispose closes and clears them.
 */
using System;
using System.Threading;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.Core.Threading
{
  public abstract class ThreadBase : IDisposable
  {
    /// <summary>
    /// Volatile, so a write on one thread is not cached away from a read on another.
    /// </summary>
    public volatile bool RequestStop;
    /// <summary>
    /// Both events start unsignaled. Dispose closes them and sets them to null, so they must not be
    /// used after Dispose.
    /// </summary>
    public volatile ManualResetEvent SignalStopRequest = new ManualResetEvent(false);
    public volatile ManualResetEvent SignalStopAcknowledge = new ManualResetEvent(false);
    /// <summary>
    /// Holds Unknown until RunOuter or FireStatusTick replaces it. Dispose sets it to null.
    /// </summary>
    private volatile StatusTickEventArgs _LastStatus = new StatusTickEventArgs(StatusTickEventArgs.ThreadState.Unknown);
    private StatusTickEventHandler EventStatusTick_;

    protected ThreadBase()
    {
    }

    public event StatusTickEventHandler EventStatusTick
    {
      add
      {
        // Lock-free subscribe: it combines the handler with a snapshot of the list and swaps the
        // result in only if the field still equals that snapshot. If another thread changed the
        // field first, CompareExchange returns the newer list and the loop retries with it.
        StatusTickEventHandler handler = this.EventStatusTick_;
        StatusTickEventHandler comparand;
        do
        {
          comparand = handler;
          StatusTickEventHandler handler2 = (StatusTickEventHandler)Delegate.Combine(comparand, value);
          handler = Interlocked.CompareExchange<StatusTickEventHandler>(ref this.EventStatusTick_, handler2, comparand);
        }
        while (handler != comparand);
      }
      remove
      {
        // Same compare-and-swap retry as add. Removing a handler that is not in the list leaves
        // the list unchanged.
        StatusTickEventHandler handler = this.EventStatusTick_;
        StatusTickEventHandler comparand;
        do
        {
          comparand = handler;
          StatusTickEventHandler handler2 = (StatusTickEventHandler)Delegate.Remove(comparand, value);
          handler = Interlocked.CompareExchange<StatusTickEventHandler>(ref this.EventStatusTick_, handler2, comparand);
        }
        while (handler != comparand);
      }
    }

    public StatusTickEventArgs LastStatus
    {
      get { return _LastStatus; }
      set { _LastStatus = value; }
    }

    public abstract void Run();

    public virtual void RunOuter()
    {
      try
      {
        // Any other exception passes out of RunOuter and leaves the status at Executing.
        _LastStatus = new StatusTickEventArgs(StatusTickEventArgs.ThreadState.Executing);
        this.Run();
        _LastStatus = new StatusTickEventArgs(StatusTickEventArgs.ThreadState.Finished);
      }
      catch (StopRequestException)
      {
        _LastStatus = new StatusTickEventArgs(StatusTickEventArgs.ThreadState.Finished);
      }
      catch (ThreadAbortException)
      {
        // Without ResetAbort the abort would be raised again at the end of this catch. With it,
        // the thread goes on and the status is recorded as Finished.
        Thread.ResetAbort();

        _LastStatus = new StatusTickEventArgs(StatusTickEventArgs.ThreadState.Finished);
      }
    }

    protected void FireStatusTick(StatusTickEventArgs.ThreadState state)
    {
      StatusTickEventArgs stateArgs = new StatusTickEventArgs(state);
      this.FireStatusTick(stateArgs);
    }

    protected void FireStatusTick(StatusTickEventArgs tick)
    {
      // The status is stored before the handlers run, so a handler that reads LastStatus sees this
      // tick.
      _LastStatus = tick;

      // With no subscribers the field is null: the status is still recorded, but no call is made.
      if (EventStatusTick_ != null)
      {
        EventStatusTick_(this, tick);
      }
    }

    public void Dispose()
    {
      this.Dispose(true);
    }

    /// <summary>
    /// Only the disposing path does any work. A second call finds the fields null and skips Close.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (SignalStopRequest != null)
        {
          this.SignalStopRequest.Close();
          this.SignalStopRequest = null;
        }

        if (SignalStopAcknowledge != null)
        {
          this.SignalStopAcknowledge.Close();
          this.SignalStopAcknowledge = null;
        }

        this._LastStatus = null;

        this.EventStatusTick_ = null;

        GC.SuppressFinalize(this);
      }
    }
  }
}

/*
 * Subscribes managed handlers to a COM font object's change notification through its connection
 * point. The first add finds the connection point by interface ID, registers one shared sink
 * helper, then attaches the handler to it and raises referenceCount. A remove that really takes a
 * handler off lowers the count, and Detach unregisters the sink once the count drops to zero.
 * Dispose detaches whatever the count is. State changes happen under the monitor on this instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace stdole
{
    public class FontEvents_EventProvider : IDisposable, FontEvents_Event
    {
        private UCOMIConnectionPointContainer connectionPointContainer;
        private UCOMIConnectionPoint connectionPoint;
        private FontEvents_SinkHelper sinkHelper;
        private int referenceCount;

        /// <summary>
        /// The argument must implement the connection point container interface, or the cast throws
        /// InvalidCastException.
        /// </summary>
        private FontEvents_EventProvider(object pUnknown)
        {
            this.connectionPointContainer = (UCOMIConnectionPointContainer)pUnknown;
        }

        void IDisposable.Dispose()
        {
            this.Detach();
            this.connectionPointContainer = null;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Connects only when no connection point exists, so repeated adds share one sink. The
        /// count resets to zero for a fresh connection.
        /// </summary>
        private void Advise()
        {
            if (this.connectionPoint == null)
            {
                this.referenceCount = 0;
                Guid riid = new Guid("4EF6100A-AF88-11D0-9846-00C04FC29993");
                this.connectionPointContainer.FindConnectionPoint(ref riid, out this.connectionPoint);
                this.sinkHelper = new FontEvents_SinkHelper();
                // The token goes straight into the sink's Cookie for the later Unadvise call.
                this.connectionPoint.Advise(this.sinkHelper, out this.sinkHelper.Cookie);
            }
        }

        /// <summary>
        /// Takes the monitor itself; reentrancy lets it run inside a remove accessor that already
        /// holds it.
        /// </summary>
        private void Detach()
        {
            Monitor.Enter(this);
            try
            {
                if (this.sinkHelper != null)
                {
                    this.connectionPoint.Unadvise(this.sinkHelper.Cookie);
                }
                this.connectionPoint = null;
                this.sinkHelper = null;
            }
            catch
            {
            }
            Monitor.Exit(this);
        }

        private void Unadvise()
        {
            // Every remove of a subscribed handler lowers the count; reaching zero or below disconnects.
            this.referenceCount--;
            if (this.referenceCount <= 0)
            {
                this.Detach();
            }
        }

        event FontEvents_FontChangedEventHandler FontEvents_Event.FontChanged
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    // Connect, attach, then count. If an exception is swallowed before the
                    // increment, the count is unchanged.
                    this.Advise();
                    this.sinkHelper.FontChangedDelegate += value;
                    this.referenceCount++;
                }
                catch
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                // No sink means nothing was ever subscribed, so the accessor returns without
                // locking.
                if (this.sinkHelper == null)
                {
                    return;
                }
                Monitor.Enter(this);
                try
                {
                    FontEvents_FontChangedEventHandler previous = this.sinkHelper.Get_FontChangedDelegate();
                    this.sinkHelper.FontChangedDelegate -= value;
                    // Delegate.Remove returns the same instance when value was not subscribed, so
                    // the count drops only on a real removal.
                    if (!object.ReferenceEquals(previous, this.sinkHelper.Get_FontChangedDelegate()))
                    {
                        this.Unadvise();
                    }
                }
                catch
                {
                }
                Monitor.Exit(this);
            }
        }
    }
}

/*
 * Subscribes managed handlers to a COM object's search assistant events through its connection
 * point, sharing one sink object among all subscribers. The first add finds the connection point
 * by interface ID, registers a new sink helper, then attaches the handler to that sink. Each
 * successful add raises referenceCount, and each remove that really takes a handler off the sink
 * lowers it. At zero, Detach unregisters the sink and drops both references. Dispose detaches
 * whatever the count is.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace SHDocVw
{
    public class _SearchAssistantEvents_EventProvider : IDisposable, _SearchAssistantEvents_Event
    {
        private UCOMIConnectionPointContainer connectionPointContainer;
        private UCOMIConnectionPoint connectionPoint;
        private _SearchAssistantEvents_SinkHelper sinkHelper;
        private int referenceCount;

        /// <summary>
        /// The COM object passed in must implement the connection point container interface, or the
        /// cast throws InvalidCastException.
        /// </summary>
        private _SearchAssistantEvents_EventProvider(object pUnknown)
        {
            this.connectionPointContainer = (UCOMIConnectionPointContainer)pUnknown;
        }

        /// <summary>
        /// Detach runs while the connection point is still known, so the sink is unregistered
        /// before the container reference is dropped.
        /// </summary>
        void IDisposable.Dispose()
        {
            this.Detach();
            this.connectionPointContainer = null;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called under the monitor from each add. It connects only when no connection point
        /// exists, so later adds reuse the same sink. The count restarts at zero because a new
        /// connection has no subscribers yet.
        /// </summary>
        private void Advise()
        {
            if (this.connectionPoint == null)
            {
                this.referenceCount = 0;
                Guid riid = new Guid("1611FDDA-445B-11D2-85DE-00C04FA35C89");
                this.connectionPointContainer.FindConnectionPoint(ref riid, out this.connectionPoint);
                this.sinkHelper = new _SearchAssistantEvents_SinkHelper();
                // Advise writes the connection token straight into the sink's Cookie, which Detach
                // later hands back to Unadvise.
                this.connectionPoint.Advise(this.sinkHelper, out this.sinkHelper.Cookie);
            }
        }

        /// <summary>
        /// Takes the monitor itself. Monitor is reentrant, so calls from a remove accessor that
        /// already holds it do not block.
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
            this.referenceCount--;
            if (this.referenceCount <= 0)
            {
                this.Detach();
            }
        }

        event _SearchAssistantEvents_OnNextMenuSelectEventHandler _SearchAssistantEvents_Event.OnNextMenuSelect
        {
            // Order matters: connect, attach, then count. An exception in Advise or in attaching
            // is swallowed before the increment, so the count stays unchanged.
            add
            {
                Monitor.Enter(this);
                try
                {
                    this.Advise();
                    this.sinkHelper.OnNextMenuSelectDelegate += value;
                    this.referenceCount++;
                }
                catch
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                // With no sink there is nothing to remove, so the accessor returns without taking
                // the monitor.
                if (this.sinkHelper == null)
                {
                    return;
                }
                Monitor.Enter(this);
                try
                {
                    _SearchAssistantEvents_OnNextMenuSelectEventHandler before = this.sinkHelper.Get_OnNextMenuSelectDelegate();
                    this.sinkHelper.OnNextMenuSelectDelegate -= value;
                    // Delegate.Remove returns the same instance when value was not subscribed, so
                    // a reference comparison shows whether a handler was really removed, and only
                    // then is the count lowered. Example: two adds give a count of 2. Removing one
                    // handler leaves 1, and removing an unknown handler still leaves 1.
                    if (!object.ReferenceEquals(before, this.sinkHelper.Get_OnNextMenuSelectDelegate()))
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

        /// <summary>
        /// Same connect, attach and count scheme as OnNextMenuSelect, sharing the one sink and the
        /// one count.
        /// </summary>
        event _SearchAssistantEvents_OnNewSearchEventHandler _SearchAssistantEvents_Event.OnNewSearch
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    this.Advise();
                    this.sinkHelper.OnNewSearchDelegate += value;
                    this.referenceCount++;
                }
                catch
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (this.sinkHelper == null)
                {
                    return;
                }
                Monitor.Enter(this);
                try
                {
                    _SearchAssistantEvents_OnNewSearchEventHandler before = this.sinkHelper.Get_OnNewSearchDelegate();
                    this.sinkHelper.OnNewSearchDelegate -= value;
                    if (!object.ReferenceEquals(before, this.sinkHelper.Get_OnNewSearchDelegate()))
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

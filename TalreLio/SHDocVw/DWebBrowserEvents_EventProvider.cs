/*
 * Exposes the events of a COM object's DWebBrowserEvents connection point as ordinary .NET events.
 * The object passed in is treated as a connection point container. The first handler added to any
 * event finds the connection point for the interface with the fixed GUID, creates one sink helper
 * and advises it; every handler, first or later, is stored in a delegate field on that same sink
 * helper. A single counter, shared by all seventeen events, is raised by each add and lowered by
 * each removal, and when it reaches zero the sink is unadvised so the next add connects again.
 * Changes to this state are made while holding the monitor on the provider instance, and Dispose
 * releases the connection regardless of the count.
 */
namespace SHDocVw
{
    #region Using Directives

    using System;
    using System.Runtime.InteropServices.ComTypes;
    using System.Threading;

    #endregion

    /// <summary>
    /// This class implements an event provider for DWebBrowserEvents events. It exposes an 
    /// event interface using public .NET events.
    /// </summary>
    public sealed class DWebBrowserEvents_EventProvider : IDisposable, DWebBrowserEvents_Event
    {
        #region Fields.

        /// <summary>
        /// Connection point container.
        /// </summary>
        private IConnectionPointContainer connectionPointContainer;

        /// <summary>
        /// Connection point object for the interface.
        /// </summary>
        private IConnectionPoint connectionPoint;

        /// <summary>
        /// The sink helper object for the interface.
        /// </summary>
        private DWebBrowserEvents_SinkHelper sinkHelper;

        /// <summary>
        /// The outstanding advise connection count.
        /// </summary>
        private int connectionCount;

        #endregion

        #region Constructor.

        /// <summary>
        /// Constructor for event provider object.
        /// </summary>
        /// <param name="source">the object to be hooked</param>
        private DWebBrowserEvents_EventProvider(object source)
        {
            // The cast throws InvalidCastException for a source that does not implement
            // IConnectionPointContainer, so an unsuitable source fails here rather than at the
            // first add; no connection is made until a handler is added.
            connectionPointContainer = (IConnectionPointContainer)source;
        }

        #endregion

        #region IDisposable Members.
        
        /// <summary>
        /// Implements IDisposable.
        /// </summary>
        void IDisposable.Dispose()
        {
            // Unhooks even while handlers are still attached, ignoring connectionCount; the sink
            // helper and every delegate stored on it are dropped with it.
            this.unHookConnectionPoint();
            // With the container gone, a later add reaches ticket with a null container; the
            // resulting exception is caught by the add accessor, so handlers added after Dispose
            // are never attached or counted.
            connectionPointContainer = null;
            System.GC.SuppressFinalize(this);
        }
        
        #endregion

        #region DWebBrowserEvents_Event Members.
  
        /// <summary>
        /// Advise for event.
        /// </summary>
        event DWebBrowserEvents_BeforeNavigateEventHandler DWebBrowserEvents_Event.BeforeNavigate
        {
            // Every add follows the same order: take the lock, connect through ticket if needed,
            // append the handler to the sink helper's delegate, then count it. Trace on a fresh
            // provider: ticket advises and resets the count to 0, the handler is added, and the
            // count becomes 1. If ticket or the delegate update throws, the empty catch discards
            // the exception and the increment is skipped.
            add
            {
                Monitor.Enter(this);
                try
                {
                    ticket();
                    this.sinkHelper.BeforeNavigateDelegate += value;
                    this.connectionCount++;
                }
                catch
                {
                }
                // Because the empty catch absorbs any exception from the try block, this Exit is
                // reached after both success and failure of the add.
                Monitor.Exit(this);
            }

            // Removal does nothing while no sink helper exists, that is before the first add or
            // after the connection has been dropped, so removes made after the last handler is
            // gone leave the count untouched.
            remove
            {
                if( this.sinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        // The shared count is lowered on every removal call that gets this far,
                        // whether or not value was attached to this event.
                        this.sinkHelper.BeforeNavigateDelegate -= value;
                        // Trace: with one handler on BeforeNavigate and one on TitleChange the
                        // count is 2; removing this one makes it 1 and the connection stays;
                        // removing the TitleChange one makes it 0 and the sink is unadvised.
                        this.unadvisePossible();
                    }
                    catch
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }
  
        /// <summary>
        /// Advise for event.
        /// </summary>
        event DWebBrowserEvents_NavigateCompleteEventHandler DWebBrowserEvents_Event.NavigateComplete
        {
            // NavigateComplete handlers share the connection opened by any earlier add; after one
            // BeforeNavigate add, adding here skips the connect inside ticket and only raises the
            // count from 1 to 2.
            add
            {
                Monitor.Enter(this);
                try
                {
                    ticket();
                    this.sinkHelper.NavigateCompleteDelegate += value;
                    this.connectionCount++;
                }
                catch
                {
                }
                Monitor.Exit(this);
            }

            // Removing here can end delivery for every event, because a count of 0 discards the
            // whole sink helper, not just this event's delegate.
            remove
            {
                if( this.sinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        this.sinkHelper.NavigateCompleteDelegate -= value;
                        this.unadvisePossible();
                    }
                    catch
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }
 
        /// <summary>
        /// Advise for event.
        /// </summary>
        event DWebBrowserEvents_StatusTextChangeEventHandler DWebBrowserEvents_Event.StatusTextChange
        {
            // Adding the same handler twice stores it twice in the delegate and raises the count
            // by 2, so two removals are needed before the count can reach 0.
            add
            {
                Monitor.Enter(this);
                try
                {
                    ticket();
                    this.sinkHelper.StatusTextChangeDelegate += value;
                    this.connectionCount++;
                }
                catch
                {
                }
                Monitor.Exit(this);
            }

            remove
            {
                if( this.sinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        this.sinkHelper.StatusTextChangeDelegate -= value;
                        this.unadvisePossible();
                    }
                    catch
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }
 
        /// <summary>
        /// Advise for event.
        /// </summary>
        event DWebBrowserEvents_ProgressChangeEventHandler DWebBrowserEvents_Event.ProgressChange
        {
            // A null value leaves the delegate unchanged when combined, yet the count is still
            // incremented.
            add
            {
                Monitor.Enter(this);
                try
                {
                    ticket();
                    this.sinkHelper.ProgressChangeDelegate += value;
                    this.connectionCount++;
                }
                catch
                {
                }
                Monitor.Exit(this);
            }

            // When the count drops to 0, unHookConnectionPoint enters this same monitor again;
            // Monitor lets the owning thread re-enter, and each Enter is matched by its own Exit.
            remove
            {
                if( this.sinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        this.sinkHelper.ProgressChangeDelegate -= value;
                        this.unadvisePossible();
                    }
                    catch
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }
 
        /// <summary>
        /// Advise for event.
        /// </summary>
        event DWebBrowserEvents_DownloadCompleteEventHandler DWebBrowserEvents_Event.DownloadComplete
        {
            // Handlers live on the sink helper, not on this provider, so any still stored there
            // are lost whenever the helper is discarded and a later add creates a new one.
            add
            {
                Monitor.Enter(this);
                try
                {
                    ticket();
                    this.sinkHelper.DownloadCompleteDelegate += value;
                    this.connectionCount++;
                }
                catch
                {
                }
                Monitor.Exit(this);
            }

            remove
            {
                if( this.sinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        this.sinkHelper.DownloadCompleteDelegate -= value;
                        this.unadvisePossible();
                    }
                    catch
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }
 
        /// <summary>
        /// Advise for event.
        /// </summary>
        event DWebBrowserEvents_CommandStateChangeEventHandler DWebBrowserEvents_Event.CommandStateChange
        {
            // The monitor on this instance also covers the first-time connect in ticket, so two
            // threads adding at once cannot both create and advise a sink helper.
            add
            {
                Monitor.Enter(this);
                try
                {
                    ticket();
                    this.sinkHelper.CommandStateChangeDelegate += value;
                    this.connectionCount++;
                }
                catch
                {
                }
                Monitor.Exit(this);
            }

            remove
            {
                if( this.sinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        this.sinkHelper.CommandStateChangeDelegate -= value;
                        this.unadvisePossible();
                    }
                    catch
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }
 
        /// <summary>
        /// Advise for event.
        /// </summary>
        event DWebBrowserEvents_DownloadBeginEventHandler DWebBrowserEvents_Event.DownloadBegin
        {
            // DownloadBegin handlers, like all others, are counted in the one shared
            // connectionCount; the count says nothing about how many handlers a single event has.
            add
            {
                Monitor.Enter(this);
                try
                {
                    ticket();
                    this.sinkHelper.DownloadBeginDelegate += value;
                    this.connectionCount++;
                }
                catch
                {
                }
                Monitor.Exit(this);
            }

            remove
            {
                if( this.sinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        this.sinkHelper.DownloadBeginDelegate -= value;
                        this.unadvisePossible();
                    }
                    catch
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }
 
        /// <summary>
        /// Advise for event.
        /// </summary>
        event DWebBrowserEvents_NewWindowEventHandler DWebBrowserEvents_Event.NewWindow
        {
            // Between a removal that drops the count to 0 and the next add, connectionPoint is
            // null, so this add goes through the full connect in ticket and a new cookie is
            // obtained.
            add
            {
                Monitor.Enter(this);
                try
                {
                    ticket();
                    this.sinkHelper.NewWindowDelegate += value;
                    this.connectionCount++;
                }
                catch
                {
                }
                Monitor.Exit(this);
            }

            remove
            {
                if( this.sinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        this.sinkHelper.NewWindowDelegate -= value;
                        this.unadvisePossible();
                    }
                    catch
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }
 
        /// <summary>
        /// Advise for event.
        /// </summary>
        event DWebBrowserEvents_TitleChangeEventHandler DWebBrowserEvents_Event.TitleChange
        {
            // Adding a TitleChange handler as the first handler on the provider is what opens the
            // connection for every other event too.
            add
            {
                Monitor.Enter(this);
                try
                {
                    ticket();
                    this.sinkHelper.TitleChangeDelegate += value;
                    this.connectionCount++;
                }
                catch
                {
                }
                Monitor.Exit(this);
            }

            remove
            {
                if( this.sinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        this.sinkHelper.TitleChangeDelegate -= value;
                        this.unadvisePossible();
                    }
                    catch
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }
 
        /// <summary>
        /// Advise for event.
        /// </summary>
        event DWebBrowserEvents_FrameBeforeNavigateEventHandler DWebBrowserEvents_Event.FrameBeforeNavigate
        {
            // The frame events below use the same shared connection, sink helper and count as the
            // top-level navigation events.
            add
            {
                Monitor.Enter(this);
                try
                {
                    ticket();
                    this.sinkHelper.FrameBeforeNavigateDelegate += value;
                    this.connectionCount++;
                }
                catch
                {
                }
                Monitor.Exit(this);
            }

            remove
            {
                if( this.sinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        this.sinkHelper.FrameBeforeNavigateDelegate -= value;
                        this.unadvisePossible();
                    }
                    catch
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }
 
        /// <summary>
        /// Advise for event.
        /// </summary>
        event DWebBrowserEvents_FrameNavigateCompleteEventHandler DWebBrowserEvents_Event.FrameNavigateComplete
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    ticket();
                    this.sinkHelper.FrameNavigateCompleteDelegate += value;
                    this.connectionCount++;
                }
                catch
                {
                }
                Monitor.Exit(this);
            }

            remove
            {
                if( this.sinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        this.sinkHelper.FrameNavigateCompleteDelegate -= value;
                        this.unadvisePossible();
                    }
                    catch
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }
 
        /// <summary>
        /// Advise for event.
        /// </summary>
        event DWebBrowserEvents_FrameNewWindowEventHandler DWebBrowserEvents_Event.FrameNewWindow
        {
            // Trace: adds on FrameNewWindow, Quit and WindowMove give a count of 3; any three
            // removals on any of these events bring it to 0 and drop the connection.
            add
            {
                Monitor.Enter(this);
                try
                {
                    ticket();
                    this.sinkHelper.FrameNewWindowDelegate += value;
                    this.connectionCount++;
                }
                catch
                {
                }
                Monitor.Exit(this);
            }

            remove
            {
                if( this.sinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        this.sinkHelper.FrameNewWindowDelegate -= value;
                        this.unadvisePossible();
                    }
                    catch
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }
 
        /// <summary>
        /// Advise for event.
        /// </summary>
        event DWebBrowserEvents_QuitEventHandler DWebBrowserEvents_Event.Quit
        {
            // Quit handlers are attached exactly like the others; nothing here unhooks the
            // provider when the event itself occurs.
            add
            {
                Monitor.Enter(this);
                try
                {
                    ticket();
                    this.sinkHelper.QuitDelegate += value;
                    this.connectionCount++;
                }
                catch
                {
                }
                Monitor.Exit(this);
            }

            remove
            {
                if( this.sinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        this.sinkHelper.QuitDelegate -= value;
                        this.unadvisePossible();
                    }
                    catch
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }
 
        /// <summary>
        /// Advise for event.
        /// </summary>
        event DWebBrowserEvents_WindowMoveEventHandler DWebBrowserEvents_Event.WindowMove
        {
            // The increment happens only after the delegate update succeeds, so a failed add
            // leaves the count as it was.
            add
            {
                Monitor.Enter(this);
                try
                {
                    ticket();
                    this.sinkHelper.WindowMoveDelegate += value;
                    this.connectionCount++;
                }
                catch
                {
                }
                Monitor.Exit(this);
            }

            remove
            {
                if( this.sinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        this.sinkHelper.WindowMoveDelegate -= value;
                        this.unadvisePossible();
                    }
                    catch
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }
 
        /// <summary>
        /// Advise for event.
        /// </summary>
        event DWebBrowserEvents_WindowResizeEventHandler DWebBrowserEvents_Event.WindowResize
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    ticket();
                    this.sinkHelper.WindowResizeDelegate += value;
                    this.connectionCount++;
                }
                catch
                {
                }
                Monitor.Exit(this);
            }

            remove
            {
                if( this.sinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        this.sinkHelper.WindowResizeDelegate -= value;
                        this.unadvisePossible();
                    }
                    catch
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }
 
        /// <summary>
        /// Advise for event.
        /// </summary>
        event DWebBrowserEvents_WindowActivateEventHandler DWebBrowserEvents_Event.WindowActivate
        {
            // As with every add, the handler is stored even if ticket found the provider already
            // connected; only the first connect creates a sink helper.
            add
            {
                Monitor.Enter(this);
                try
                {
                    ticket();
                    this.sinkHelper.WindowActivateDelegate += value;
                    this.connectionCount++;
                }
                catch
                {
                }
                Monitor.Exit(this);
            }

            remove
            {
                if( this.sinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        this.sinkHelper.WindowActivateDelegate -= value;
                        this.unadvisePossible();
                    }
                    catch
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }
 
        /// <summary>
        /// Advise for event.
        /// </summary>
        event DWebBrowserEvents_PropertyChangeEventHandler DWebBrowserEvents_Event.PropertyChange
        {
            // PropertyChange is the last event of the interface; its accessors follow the same
            // lock, connect, store and count steps as the rest.
            add
            {
                Monitor.Enter(this);
                try
                {
                    ticket();
                    this.sinkHelper.PropertyChangeDelegate += value;
                    this.connectionCount++;
                }
                catch
                {
                }
                Monitor.Exit(this);
            }

            // Removal keeps the null check on sinkHelper before taking the lock, as in every other
            // remove accessor.
            remove
            {
                if( this.sinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        this.sinkHelper.PropertyChangeDelegate -= value;
                        this.unadvisePossible();
                    }
                    catch
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }
        #endregion

        #region Private Methods.

        /// <summary>
        /// Gets a ticket and advises the client if necessary.
        /// </summary>
        private void ticket()
        {
            // A null connectionPoint means not connected: either nothing was added yet or
            // unHookConnectionPoint has run. While connected, ticket returns without doing
            // anything.
            if( this.connectionPoint == null)
            {
                // Restarts the shared count together with the new connection, so the increment in
                // the calling add accessor makes it 1.
                this.connectionCount = 0;
                // Identifier of the event interface whose connection point is requested from the
                // container.
                Guid connectionPointInterfaceGuid = new Guid("EAB22AC2-30C1-11CF-A7EB-0000C05BAE0B");
                // The found connection point is written straight into the field, which also marks
                // the provider as connected for later ticket calls.
                this.connectionPointContainer.FindConnectionPoint(ref connectionPointInterfaceGuid
                                                                  , out this.connectionPoint);

                // One sink helper is created per connection and holds the delegate fields for all
                // seventeen events.
                this.sinkHelper = new DWebBrowserEvents_SinkHelper();
                // Advise writes its cookie into the sink helper's Cookie field;
                // unHookConnectionPoint later passes that same cookie to Unadvise.
                this.connectionPoint.Advise(this.sinkHelper
                                            , out this.sinkHelper.Cookie);
            }
        }

        /// <summary>
        /// Unhook from connection point when all sinks are unadvised.
        /// </summary>
        private void unHookConnectionPoint()
        {
            // Called both from Dispose and from removals; in the removal case the caller already
            // holds this monitor, and this Enter nests inside it.
            Monitor.Enter(this);
            try
            {
                // A null sink helper means no Advise was made on the current connection, so there
                // is no cookie to hand back.
                if( this.sinkHelper != null)
                {
                    this.connectionPoint.Unadvise(this.sinkHelper.Cookie);
                }
                // Clearing both fields makes the next ticket call find the connection point and
                // advise a new sink helper.
                this.connectionPoint = null;
                this.sinkHelper = null;
            }
            catch
            {
            }
            Monitor.Exit(this);
        }

        /// <summary>
        /// Call when unadvise happens to give a chance to unhook from connection point.
        /// </summary>
        private void unadvisePossible()
        {
            // Runs under the monitor already held by the remove accessor that calls it.
            this.connectionCount--;
            // The test is less than or equal to zero, so a count that is already zero or below
            // also releases the connection.
            if( this.connectionCount <= 0)
            {
                this.unHookConnectionPoint();
            }
        }
        #endregion
    }
}

#pragma warning disable 1591, 0067
namespace SHDocVw
{
    using System;
    using System.Runtime.InteropServices.ComTypes;
    using System.Runtime.InteropServices;
    using System.Threading;

    public sealed class DWebBrowserEvents2_EventProvider : IDisposable, DWebBrowserEvents2_Event
    {
        /// <summary>
        /// The object given to the constructor, cast to the COM container interface. Advise asks it
        /// for the connection point, and Dispose sets it to null.
        /// </summary>
        IConnectionPointContainer mConnectionPointContainer;
        /// <summary>
        /// Non-null only while connected. Advise treats null as the signal to connect, and Unadvise
        /// resets it to null so that the next add connects from scratch.
        /// </summary>
        IConnectionPoint mConnectionPoint;
        /// <summary>
        /// Holds one delegate field per event plus the registration cookie. It is created with each
        /// connection and dropped with it, so handlers stored before a disconnect do not carry over
        /// to the next helper.
        /// </summary>
        DWebBrowserEvents2_SinkHelper mSinkHelper;
        /// <summary>
        /// Counts handler adds minus removes across all events; the COM registration cookie itself
        /// is kept in mSinkHelper.Cookie. Example: two adds and then one remove leave 1 and the
        /// sink stays registered; a second remove makes it 0 and Close unregisters.
        /// </summary>
        int mCookie;

        /// <summary>
        /// The cast to IConnectionPointContainer throws InvalidCastException here, at construction,
        /// if the object does not implement that interface, rather than at the first add.
        /// </summary>
        private DWebBrowserEvents2_EventProvider(object container)
        {
            mConnectionPointContainer = (IConnectionPointContainer)container;
        }

        /// <summary>
        /// Explicit implementation, so it is reached only through an IDisposable reference or a
        /// using block. Unadvise runs first, while the connection point is still known, and the
        /// container is cleared after it.
        /// </summary>
        void IDisposable.Dispose()
        {
            Unadvise();
            // Once the container is null, a later add reaches FindConnectionPoint on null. The add
            // catches the resulting exception, so no handler is stored and the count does not
            // change.
            mConnectionPointContainer = null;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Connects only when no connection point is held; otherwise it does nothing, so repeated
        /// adds share one registration. It is called only from the adders, always under the
        /// instance lock, so two threads adding at once cannot both register a sink.
        /// </summary>
        private void Advise()
        {
            if (mConnectionPoint == null)
            {
                // Resets the count on each new connection, so it covers only the handlers added
                // since the sink was last registered.
                mCookie = 0;
                // Interface id used to look up the connection point for the sink's event
                // interface.
                Guid sinkId = new Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D");
                // If the container has no connection point for this id, interop raises the failure
                // as an exception. The calling adder catches it, so no handler is stored and the
                // count is not raised.
                mConnectionPointContainer.FindConnectionPoint(ref sinkId, out mConnectionPoint);
                // The helper is created before the registration so that the connection point
                // receives it as the sink object.
                mSinkHelper = new DWebBrowserEvents2_SinkHelper();
                // The cookie is written straight into the helper's Cookie field, which Unadvise
                // later hands back to end the registration.
                mConnectionPoint.Advise(mSinkHelper, out mSinkHelper.Cookie);
            }
        }

        /// <summary>
        /// Disconnects and clears the state. Monitor is reentrant, so Close can call this while an
        /// event remover already holds the same lock on this instance.
        /// </summary>
        private void Unadvise()
        {
            Monitor.Enter(this);
            try
            {
                // With no helper there is no cookie to return, so only the two fields are cleared.
                if (mSinkHelper != null)
                {
                    // Handing the cookie back ends the sink's registration with the connection
                    // point.
                    mConnectionPoint.Unadvise(mSinkHelper.Cookie);
                }
                // Clearing both fields means the next add runs Advise again, with a new helper and
                // a count of zero.
                mConnectionPoint = null;
                mSinkHelper = null;
            }
            catch (Exception)
            {
            }
            // Reached both after success and after a caught exception. If the connection point's
            // Unadvise throws, the two clears above are skipped and the fields keep their values.
            Monitor.Exit(this);
        }

        /// <summary>
        /// Called by each remover after the handler is detached. It lowers the shared count and
        /// disconnects at zero or below. Example: with a count of 1, one remove gives 0 and
        /// Unadvise runs. The decrement does not depend on which handler was removed or whether it
        /// was ever added.
        /// </summary>
        private void Close()
        {
            mCookie--;
            // Testing for zero or below, rather than exactly zero, means a count that has gone
            // negative still disconnects.
            if (mCookie <= 0)
            {
                Unadvise();
            }
        }

        /// <summary>
        /// Every event below follows this pattern. The adder takes the lock, connects if needed,
        /// appends value to the helper's matching delegate and raises the count. The remover, only
        /// when a helper exists, detaches value and calls Close.
        /// </summary>
        event DWebBrowserEvents2_StatusTextChangeEventHandler DWebBrowserEvents2_Event.StatusTextChange
        {
            add
            {
                // Enter comes before the try, so the Exit below runs only after a successful
                // Enter. Exceptions from Advise or from combining the delegate are absorbed by the
                // empty catch.
                Monitor.Enter(this);
                try
                {
                    // Advise must come first, because it creates mSinkHelper, which is null before
                    // the first add and after each disconnect.
                    Advise();
                    mSinkHelper.StatusTextChangeDelegate += value;
                    // The count rises only if both earlier steps completed; an exception skips it.
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                // The null check comes before the lock is taken. A remove before any add, or after
                // a disconnect, therefore does nothing and leaves the count alone.
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.StatusTextChangeDelegate -= value;
                        // Close runs while this lock is still held and may call Unadvise, which
                        // takes the same lock again.
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Adds here and on every other event share mCookie, so the sink stays registered while the
        /// add and remove calls across all events leave a count above zero.
        /// </summary>
        event DWebBrowserEvents2_ProgressChangeEventHandler DWebBrowserEvents2_Event.ProgressChange
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.ProgressChangeDelegate += value;
                    // Example: one StatusTextChange handler and one ProgressChange handler give a
                    // count of 2.
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        // Removing a delegate that is not in the list leaves the list unchanged,
                        // but Close below still runs and lowers the count.
                        mSinkHelper.ProgressChangeDelegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// These accessors are explicit interface implementations, reachable only through a
        /// DWebBrowserEvents2_Event reference and not through the provider's own type.
        /// </summary>
        event DWebBrowserEvents2_CommandStateChangeEventHandler DWebBrowserEvents2_Event.CommandStateChange
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    // Advise builds a new helper after every disconnect, so a handler stored
                    // before the count reached zero is gone and must be added again.
                    mSinkHelper.CommandStateChangeDelegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.CommandStateChangeDelegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Adding the same handler twice stores it twice in the delegate list and raises the count
        /// by 2. It takes two removes to drop both copies and bring the count back down.
        /// </summary>
        event DWebBrowserEvents2_DownloadBeginEventHandler DWebBrowserEvents2_Event.DownloadBegin
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.DownloadBeginDelegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.DownloadBeginDelegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// A null value leaves the delegate unchanged, yet the adder still raises the count and the
        /// remover still lowers it.
        /// </summary>
        event DWebBrowserEvents2_DownloadCompleteEventHandler DWebBrowserEvents2_Event.DownloadComplete
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.DownloadCompleteDelegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.DownloadCompleteDelegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// The lock object is this instance, so code elsewhere that locks on the provider blocks
        /// these accessors until it releases the lock.
        /// </summary>
        event DWebBrowserEvents2_TitleChangeEventHandler DWebBrowserEvents2_Event.TitleChange
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.TitleChangeDelegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.TitleChangeDelegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Like every adder, this one can fail without notice: if Advise throws, the handler is not
        /// stored, the count is unchanged and the caller sees no exception.
        /// </summary>
        event DWebBrowserEvents2_PropertyChangeEventHandler DWebBrowserEvents2_Event.PropertyChange
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.PropertyChangeDelegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.PropertyChangeDelegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// When this is the first add since construction or since the last disconnect, this adder
        /// is the one that finds the connection point and registers the sink.
        /// </summary>
        event DWebBrowserEvents2_BeforeNavigate2EventHandler DWebBrowserEvents2_Event.BeforeNavigate2
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.BeforeNavigate2Delegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.BeforeNavigate2Delegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// The remove that takes the shared count to zero disconnects every event at once, not just
        /// this one.
        /// </summary>
        event DWebBrowserEvents2_NewWindow2EventHandler DWebBrowserEvents2_Event.NewWindow2
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.NewWindow2Delegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.NewWindow2Delegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// After Dispose the container is null, so an add here fails inside Advise; the exception
        /// is absorbed and no handler is stored.
        /// </summary>
        event DWebBrowserEvents2_NavigateComplete2EventHandler DWebBrowserEvents2_Event.NavigateComplete2
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.NavigateComplete2Delegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.NavigateComplete2Delegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Worked count: add a DocumentComplete handler and a NavigateComplete2 handler (2). Remove
        /// the DocumentComplete one (1, still connected), then remove the other (0, Unadvise runs).
        /// </summary>
        event DWebBrowserEvents2_DocumentCompleteEventHandler DWebBrowserEvents2_Event.DocumentComplete
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.DocumentCompleteDelegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.DocumentCompleteDelegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// The remover's Exit sits inside the same null check as its Enter, so a remove that finds
        /// no helper never touches the lock.
        /// </summary>
        event DWebBrowserEvents2_OnQuitEventHandler DWebBrowserEvents2_Event.OnQuit
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.OnQuitDelegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.OnQuitDelegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// On a successful add, the handler is stored and the count raised under one lock, so
        /// another thread never sees one step without the other.
        /// </summary>
        event DWebBrowserEvents2_OnVisibleEventHandler DWebBrowserEvents2_Event.OnVisible
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.OnVisibleDelegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.OnVisibleDelegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// A remove through this event with a handler that was only added to some other event still
        /// lowers the shared count and can end the registration.
        /// </summary>
        event DWebBrowserEvents2_OnToolBarEventHandler DWebBrowserEvents2_Event.OnToolBar
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.OnToolBarDelegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.OnToolBarDelegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// The value goes only into OnMenuBarDelegate, and the helper's other delegate fields are
        /// left as they were, even though all events share one sink.
        /// </summary>
        event DWebBrowserEvents2_OnMenuBarEventHandler DWebBrowserEvents2_Event.OnMenuBar
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.OnMenuBarDelegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.OnMenuBarDelegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Because Advise runs only inside these locked adders, concurrent adds on different events
        /// still end up sharing a single helper.
        /// </summary>
        event DWebBrowserEvents2_OnStatusBarEventHandler DWebBrowserEvents2_Event.OnStatusBar
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.OnStatusBarDelegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.OnStatusBarDelegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Unlike the adder, the remover never calls Advise, so a remove on an unconnected provider
        /// cannot create a connection.
        /// </summary>
        event DWebBrowserEvents2_OnFullScreenEventHandler DWebBrowserEvents2_Event.OnFullScreen
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.OnFullScreenDelegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.OnFullScreenDelegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// The handler is detached before Close runs, so if Close disconnects, the helper being
        /// dropped no longer holds this handler.
        /// </summary>
        event DWebBrowserEvents2_OnTheaterModeEventHandler DWebBrowserEvents2_Event.OnTheaterMode
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.OnTheaterModeDelegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.OnTheaterModeDelegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// The remover handles exceptions the same way the adder does: if detaching throws, Close
        /// is skipped and the count stays as it was.
        /// </summary>
        event DWebBrowserEvents2_WindowSetResizableEventHandler DWebBrowserEvents2_Event.WindowSetResizable
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.WindowSetResizableDelegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.WindowSetResizableDelegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// The count is a plain int changed only under the lock, so concurrent adds and removes on
        /// different events do not lose an update.
        /// </summary>
        event DWebBrowserEvents2_WindowSetLeftEventHandler DWebBrowserEvents2_Event.WindowSetLeft
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.WindowSetLeftDelegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.WindowSetLeftDelegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// The first handler added after a disconnect starts a fresh count at 1, because Advise
        /// resets mCookie to 0 just before this increment.
        /// </summary>
        event DWebBrowserEvents2_WindowSetTopEventHandler DWebBrowserEvents2_Event.WindowSetTop
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.WindowSetTopDelegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.WindowSetTopDelegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Example: adds on WindowSetLeft, WindowSetTop and WindowSetWidth give 3. Removing the
        /// WindowSetWidth handler gives 2, and the other two stay on the same helper.
        /// </summary>
        event DWebBrowserEvents2_WindowSetWidthEventHandler DWebBrowserEvents2_Event.WindowSetWidth
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.WindowSetWidthDelegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.WindowSetWidthDelegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// If the Unadvise reached through Close throws, its fields stay set. The next add then
        /// sees a connection point, skips Advise and reuses the existing helper.
        /// </summary>
        event DWebBrowserEvents2_WindowSetHeightEventHandler DWebBrowserEvents2_Event.WindowSetHeight
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.WindowSetHeightDelegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.WindowSetHeightDelegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// The remover tests mSinkHelper, not mConnectionPoint. Unadvise clears both together on
        /// success.
        /// </summary>
        event DWebBrowserEvents2_WindowClosingEventHandler DWebBrowserEvents2_Event.WindowClosing
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.WindowClosingDelegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.WindowClosingDelegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        event DWebBrowserEvents2_ClientToHostWindowEventHandler DWebBrowserEvents2_Event.ClientToHostWindow
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    // The combine replaces ClientToHostWindowDelegate with a new delegate that
                    // includes value after the handlers already present, keeping their order.
                    mSinkHelper.ClientToHostWindowDelegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        // If value was added more than once, removal takes out only its last
                        // occurrence.
                        mSinkHelper.ClientToHostWindowDelegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// The provider keeps no copy of value. The helper's field is the only place it is stored,
        /// so dropping the helper drops the handler.
        /// </summary>
        event DWebBrowserEvents2_SetSecureLockIconEventHandler DWebBrowserEvents2_Event.SetSecureLockIcon
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.SetSecureLockIconDelegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.SetSecureLockIconDelegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        event DWebBrowserEvents2_FileDownloadEventHandler DWebBrowserEvents2_Event.FileDownload
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    // mSinkHelper can be used here without a check, because the Advise call just
                    // above has assigned it whenever no exception was thrown.
                    mSinkHelper.FileDownloadDelegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.FileDownloadDelegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Adds to different events, in any order, share one registration, so the connection point
        /// sees a single sink from this provider.
        /// </summary>
        event DWebBrowserEvents2_NavigateErrorEventHandler DWebBrowserEvents2_Event.NavigateError
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.NavigateErrorDelegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.NavigateErrorDelegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// No order is required between this event and the others. Each add or remove touches only
        /// its own delegate field plus the shared count and connection.
        /// </summary>
        event DWebBrowserEvents2_PrintTemplateInstantiationEventHandler DWebBrowserEvents2_Event.PrintTemplateInstantiation
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.PrintTemplateInstantiationDelegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.PrintTemplateInstantiationDelegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// A remove made after Dispose finds mSinkHelper already null and returns without locking.
        /// </summary>
        event DWebBrowserEvents2_PrintTemplateTeardownEventHandler DWebBrowserEvents2_Event.PrintTemplateTeardown
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.PrintTemplateTeardownDelegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.PrintTemplateTeardownDelegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Add and remove calls must balance per handler for the count to reach zero exactly when
        /// the last handler is gone. Extra removes reach zero early, and extra adds keep the sink
        /// registered.
        /// </summary>
        event DWebBrowserEvents2_UpdatePageStatusEventHandler DWebBrowserEvents2_Event.UpdatePageStatus
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.UpdatePageStatusDelegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.UpdatePageStatusDelegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// A remove that empties this event's delegate does not disconnect on its own; only the
        /// shared count decides that.
        /// </summary>
        event DWebBrowserEvents2_PrivacyImpactedStateChangeEventHandler DWebBrowserEvents2_Event.PrivacyImpactedStateChange
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.PrivacyImpactedStateChangeDelegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.PrivacyImpactedStateChangeDelegate -= value;
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// The final event pair follows the same add and remove steps, with its handlers stored in
        /// NewWindow3Delegate.
        /// </summary>
        event DWebBrowserEvents2_NewWindow3EventHandler DWebBrowserEvents2_Event.NewWindow3
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    Advise();
                    mSinkHelper.NewWindow3Delegate += value;
                    mCookie++;
                }
                catch (Exception)
                {
                }
                Monitor.Exit(this);
            }
            remove
            {
                if (mSinkHelper != null)
                {
                    Monitor.Enter(this);
                    try
                    {
                        mSinkHelper.NewWindow3Delegate -= value;
                        // Since the count is shared, this Close call may end the registration for
                        // every event of the provider.
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                    Monitor.Exit(this);
                }
            }
        }
    }
}
#pragma warning restore 1591, 0067

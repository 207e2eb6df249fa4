/*
 * Connects two COM connection-point event interfaces to .NET delegates. For each interface, a sink
 * helper class implements the interface and keeps one delegate field per event. Each incoming COM
 * call is forwarded to that delegate when it is non-null. A matching event provider class wraps
 * the object passed to its constructor as an IConnectionPointContainer. The first handler added
 * through the provider's explicit event implementations makes it look up the connection point by
 * interface ID, create a sink and advise it. The provider counts additions and removals under a
 * lock on itself, unadvises when the count falls to zero, and Dispose unadvises and drops the
 * container.
 */
namespace SHDocVw {

	/// <summary>
	/// The sink helper 
	/// </summary>
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	public sealed class DShellNameSpaceEvents_SinkHelper : DShellNameSpaceEvents {
		
        /// <summary>
        /// Receives the connection cookie through the out argument of IConnectionPoint.Advise in
        /// the provider's Connect. Disconnect reads it back and passes it to Unadvise, so it must
        /// keep that value while the sink is advised.
        /// </summary>
        public int Cookie;


        /// <summary>
        /// Holds the current invocation list for the favorites-selection event; null means no
        /// handler, and the COM callback then does nothing.
        /// </summary>
        private DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler
            DShellNameSpaceEvents_FavoritesSelectionChangeEvent;

		/// <summary>
		/// The explicit null matches the default the other delegate fields already get, so a new
		/// sink forwards nothing until a handler is added.
		/// </summary>
		public DShellNameSpaceEvents_SinkHelper() {
            this.DShellNameSpaceEvents_FavoritesSelectionChangeEvent = null;
		}

		/// <summary>
		/// Adding and removing go through a compare-and-swap loop rather than a lock, so concurrent
		/// add and remove calls on the same event never lose each other's changes.
		/// </summary>
		public event DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler
          FavoritesSelectionChangeDelegate {
			add {
                DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler handler;
                // The field is read once before the loop; each pass builds a new list from that
                // read and publishes it only if the field still holds it.
                DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler handler2 = this.DShellNameSpaceEvents_FavoritesSelectionChangeEvent;
                do {
					handler = handler2;
                    DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler handler3 = (DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler)System.Delegate.Combine(handler, value);
                    // CompareExchange writes handler3 only when the field still equals handler,
                    // and returns what the field held. If another thread changed the field from A
                    // to A+B in between, the returned A+B differs from the read A, so the loop
                    // retries by combining value with A+B.
                    handler2 = System.Threading.Interlocked.CompareExchange(ref this.DShellNameSpaceEvents_FavoritesSelectionChangeEvent, handler3, handler);
				}
                while ((object)handler2 != (object)handler);
			}
            remove {
                DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler handler;
                DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler handler2 = this.DShellNameSpaceEvents_FavoritesSelectionChangeEvent;
                do {
					handler = handler2;
                    // Delegate.Remove drops the last occurrence of value's invocation list and
                    // returns the list unchanged when value is absent. It returns null when the
                    // last handler goes, which puts the field back in the no-handler state.
                    DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler handler3 = (DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler)System.Delegate.Remove(handler, value);
                    handler2 = System.Threading.Interlocked.CompareExchange(ref this.DShellNameSpaceEvents_FavoritesSelectionChangeEvent, handler3, handler);
				}
                while ((object)handler2 != (object)handler);
			}
		}

		/// <summary>
		/// Replaces the whole invocation list by plain assignment, discarding handlers added
		/// through the event and skipping the compare-and-swap; passing null clears it.
		/// </summary>
		public void Set_FavoritesSelectionChangeDelegate(DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler deleg) {
            this.DShellNameSpaceEvents_FavoritesSelectionChangeEvent = deleg;
		}

		/// <summary>
		/// Delegate equality compares invocation lists, so this is true only when the stored list
		/// matches deleg entry for entry in the same order; two nulls also count as equal.
		/// </summary>
		public bool Is_FavoritesSelectionChangeDelegate(DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler deleg) {
            return (this.DShellNameSpaceEvents_FavoritesSelectionChangeEvent == deleg);
		}

		/// <summary>
		/// Drops every handler at once; the COM callback then returns without calling anything
		/// until a new handler is added.
		/// </summary>
		public void Clear_FavoritesSelectionChangeDelegate() {
            this.DShellNameSpaceEvents_FavoritesSelectionChangeEvent = null;
		}

		/// <summary>
		/// Called by the COM source through the event interface; the arguments go unchanged to
		/// every handler in the stored list, in the order they were added.
		/// </summary>
		void DShellNameSpaceEvents.FavoritesSelectionChange(int cItems, int hItem, string strName, string strUrl, int cVisits, string strDate, int fAvailableOffLine) {
            // With no handler stored the call is ignored, and the COM source gets a normal return
            // either way.
            if ((this.DShellNameSpaceEvents_FavoritesSelectionChangeEvent != null)) {
                this.DShellNameSpaceEvents_FavoritesSelectionChangeEvent(cItems, hItem, strName, strUrl, cVisits, strDate, fAvailableOffLine);
			}
		}

        /// <summary>
        /// Same role as the favorites field, for the parameterless selection-change event.
        /// </summary>
        private DShellNameSpaceEvents_SelectionChangeEventHandler DShellNameSpaceEvents_SelectionChangeEvent;

        /// <summary>
        /// Uses the same compare-and-swap loop as FavoritesSelectionChangeDelegate.
        /// </summary>
        public event DShellNameSpaceEvents_SelectionChangeEventHandler SelectionChangeDelegate {
			add {
                DShellNameSpaceEvents_SelectionChangeEventHandler handler;
                DShellNameSpaceEvents_SelectionChangeEventHandler handler2 = this.DShellNameSpaceEvents_SelectionChangeEvent;
                do {
					handler = handler2;
                    DShellNameSpaceEvents_SelectionChangeEventHandler handler3 = (DShellNameSpaceEvents_SelectionChangeEventHandler)System.Delegate.Combine(handler, value);
                    // Retries until no other thread has replaced the field between the read and
                    // the swap.
                    handler2 = System.Threading.Interlocked.CompareExchange(ref this.DShellNameSpaceEvents_SelectionChangeEvent, handler3, handler);
				}
                while ((object)handler2 != (object)handler);
			}
            remove {
                DShellNameSpaceEvents_SelectionChangeEventHandler handler;
                DShellNameSpaceEvents_SelectionChangeEventHandler handler2 = this.DShellNameSpaceEvents_SelectionChangeEvent;
                do {
					handler = handler2;
                    DShellNameSpaceEvents_SelectionChangeEventHandler handler3 = (DShellNameSpaceEvents_SelectionChangeEventHandler)System.Delegate.Remove(handler, value);
                    handler2 = System.Threading.Interlocked.CompareExchange(ref this.DShellNameSpaceEvents_SelectionChangeEvent, handler3, handler);
				}
                while ((object)handler2 != (object)handler);
			}
		}

		/// <summary>
		/// Plain assignment that overwrites any handlers added through SelectionChangeDelegate.
		/// </summary>
		public void Set_SelectionChangeDelegate(DShellNameSpaceEvents_SelectionChangeEventHandler deleg) {
            this.DShellNameSpaceEvents_SelectionChangeEvent = deleg;
		}

		/// <summary>
		/// True only for an equal invocation list, or when both sides are null.
		/// </summary>
		public bool Is_SelectionChangeDelegate(DShellNameSpaceEvents_SelectionChangeEventHandler deleg) {
            return (this.DShellNameSpaceEvents_SelectionChangeEvent == deleg);
		}

		public void Clear_SelectionChangeDelegate() {
            this.DShellNameSpaceEvents_SelectionChangeEvent = null;
		}

		/// <summary>
		/// Forwards the parameterless COM callback; nothing happens when no handler is stored.
		/// </summary>
		void DShellNameSpaceEvents.SelectionChange() {
            if ((this.DShellNameSpaceEvents_SelectionChangeEvent != null)) {
                this.DShellNameSpaceEvents_SelectionChangeEvent();
			}
		}

        /// <summary>
        /// Invocation list for the double-click callback; null means the callback is ignored.
        /// </summary>
        private DShellNameSpaceEvents_DoubleClickEventHandler DShellNameSpaceEvents_DoubleClickEvent;

        /// <summary>
        /// Same compare-and-swap add and remove as the other events of this sink.
        /// </summary>
        public event DShellNameSpaceEvents_DoubleClickEventHandler DoubleClickDelegate {
			add {
                DShellNameSpaceEvents_DoubleClickEventHandler handler;
                DShellNameSpaceEvents_DoubleClickEventHandler handler2 = this.DShellNameSpaceEvents_DoubleClickEvent;
                do {
					handler = handler2;
                    DShellNameSpaceEvents_DoubleClickEventHandler handler3 = (DShellNameSpaceEvents_DoubleClickEventHandler)System.Delegate.Combine(handler, value);
                    handler2 = System.Threading.Interlocked.CompareExchange(ref this.DShellNameSpaceEvents_DoubleClickEvent, handler3, handler);
				}
                while ((object)handler2 != (object)handler);
			}
            remove {
                DShellNameSpaceEvents_DoubleClickEventHandler handler;
                DShellNameSpaceEvents_DoubleClickEventHandler handler2 = this.DShellNameSpaceEvents_DoubleClickEvent;
                do {
					handler = handler2;
                    DShellNameSpaceEvents_DoubleClickEventHandler handler3 = (DShellNameSpaceEvents_DoubleClickEventHandler)System.Delegate.Remove(handler, value);
                    handler2 = System.Threading.Interlocked.CompareExchange(ref this.DShellNameSpaceEvents_DoubleClickEvent, handler3, handler);
				}
                while ((object)handler2 != (object)handler);
			}
		}

		/// <summary>
		/// Overwrites the list built through DoubleClickDelegate.
		/// </summary>
		public void Set_DoubleClickDelegate(DShellNameSpaceEvents_DoubleClickEventHandler deleg) {
            this.DShellNameSpaceEvents_DoubleClickEvent = deleg;
		}

		public bool Is_DoubleClickDelegate(DShellNameSpaceEvents_DoubleClickEventHandler deleg) {
            return (this.DShellNameSpaceEvents_DoubleClickEvent == deleg);
		}

		public void Clear_DoubleClickDelegate() {
            this.DShellNameSpaceEvents_DoubleClickEvent = null;
		}

		/// <summary>
		/// Calls the stored list only when it is non-null.
		/// </summary>
		void DShellNameSpaceEvents.DoubleClick() {
            if ((this.DShellNameSpaceEvents_DoubleClickEvent != null)) {
                this.DShellNameSpaceEvents_DoubleClickEvent();
			}
		}

        /// <summary>
        /// Invocation list for the initialized callback; null means the callback is ignored.
        /// </summary>
        private DShellNameSpaceEvents_InitializedEventHandler DShellNameSpaceEvents_InitializedEvent;

        /// <summary>
        /// Same compare-and-swap add and remove as the other events of this sink.
        /// </summary>
        public event DShellNameSpaceEvents_InitializedEventHandler InitializedDelegate {
			add {
                DShellNameSpaceEvents_InitializedEventHandler handler;
                DShellNameSpaceEvents_InitializedEventHandler handler2 = this.DShellNameSpaceEvents_InitializedEvent;
                do {
					handler = handler2;
                    DShellNameSpaceEvents_InitializedEventHandler handler3 = (DShellNameSpaceEvents_InitializedEventHandler)System.Delegate.Combine(handler, value);
                    handler2 = System.Threading.Interlocked.CompareExchange(ref this.DShellNameSpaceEvents_InitializedEvent, handler3, handler);
				}
                while ((object)handler2 != (object)handler);
			}
            remove {
                DShellNameSpaceEvents_InitializedEventHandler handler;
                DShellNameSpaceEvents_InitializedEventHandler handler2 = this.DShellNameSpaceEvents_InitializedEvent;
                do {
					handler = handler2;
                    DShellNameSpaceEvents_InitializedEventHandler handler3 = (DShellNameSpaceEvents_InitializedEventHandler)System.Delegate.Remove(handler, value);
                    handler2 = System.Threading.Interlocked.CompareExchange(ref this.DShellNameSpaceEvents_InitializedEvent, handler3, handler);
				}
                while ((object)handler2 != (object)handler);
			}
		}

		/// <summary>
		/// Overwrites the list built through InitializedDelegate.
		/// </summary>
		public void Set_InitializedDelegate(DShellNameSpaceEvents_InitializedEventHandler deleg) {
            this.DShellNameSpaceEvents_InitializedEvent = deleg;
		}

		public bool Is_InitializedDelegate(DShellNameSpaceEvents_InitializedEventHandler deleg) {
            return (this.DShellNameSpaceEvents_InitializedEvent == deleg);
		}

		public void Clear_InitializedDelegate() {
            this.DShellNameSpaceEvents_InitializedEvent = null;
		}

		/// <summary>
		/// Calls the stored list only when it is non-null.
		/// </summary>
		void DShellNameSpaceEvents.Initialized() {
            if ((this.DShellNameSpaceEvents_InitializedEvent != null)) {
                this.DShellNameSpaceEvents_InitializedEvent();
			}
		}
	}

	/// <summary>
	/// The event provider
	/// </summary>
	public sealed class DShellNameSpaceEvents_EventProvider : DShellNameSpaceEvents_Event, System.IDisposable {
		/// <summary>
		/// The constructor's object viewed as a connection point container. Connect needs it; once
		/// Dispose sets it to null, Connect can no longer look up a connection point.
		/// </summary>
		private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_connectionPointContainer;
		/// <summary>
		/// Serves as the connected flag: Connect does its work only while this is null, and
		/// Disconnect sets it back to null.
		/// </summary>
		private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_connectionPoint;
		/// <summary>
		/// The sink advised on the connection point; the remove accessors treat null here as
		/// nothing to unsubscribe from.
		/// </summary>
		private DShellNameSpaceEvents_SinkHelper m_sinkHelper;
		/// <summary>
		/// Counts handler additions minus removals across all four events of this provider; the
		/// cookie returned by Advise is kept in the sink's Cookie field instead.
		/// </summary>
		private int m_connectionPointCookie;

		/// <summary>
		/// The cast throws InvalidCastException when the object does not implement
		/// IConnectionPointContainer; nothing is connected until the first handler is added.
		/// </summary>
		private DShellNameSpaceEvents_EventProvider(object connectionPointContainerObject) {
			this.m_connectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(connectionPointContainerObject));
		}

		/// <summary>
		/// An explicit implementation, so callers go through an IDisposable reference. After it
		/// nulls the container, any later add fails inside Connect with the exception swallowed,
		/// leaving that handler unattached.
		/// </summary>
		void System.IDisposable.Dispose() {
			Disconnect();
			this.m_connectionPointContainer = null;
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Runs inside the lock taken by the add accessors; when already connected it returns at
		/// once, so only the first add after a disconnect does the lookup and Advise.
		/// </summary>
		private void Connect() {
			if ((this.m_connectionPoint == null)) {
				// A new connection starts with no counted handlers; the calling add accessor
				// increments the count right after this returns.
				this.m_connectionPointCookie = 0;
				// The interface ID given to FindConnectionPoint to select which of the container's
				// connection points to use.
				System.Guid interfaceIID = new System.Guid("55136806-B2DE-11D1-B9F2-00A0C98BC547");
				// Failure here surfaces as an exception, which the add accessor's catch swallows,
				// so no handler is attached and the count is not incremented.
				this.m_connectionPointContainer.FindConnectionPoint(ref interfaceIID, out this.m_connectionPoint);
				this.m_sinkHelper = new DShellNameSpaceEvents_SinkHelper();
				// Advise registers the sink with the source and writes the returned cookie
				// straight into the sink's Cookie field, which Disconnect later passes to
				// Unadvise.
				this.m_connectionPoint.Advise(this.m_sinkHelper, out this.m_sinkHelper.Cookie);
			}
		}

		/// <summary>
		/// Takes the lock itself; Monitor is reentrant, so the call from DecrementUsage, already
		/// inside the remove accessor's lock, does not block.
		/// </summary>
		private void Disconnect() {
			System.Threading.Monitor.Enter(this);
			try {
				// A null sink means nothing was advised, so only the fields are reset.
				if ((this.m_sinkHelper != null)) {
					// If Unadvise throws, the catch below swallows it and the next two lines are
					// skipped, leaving the connection point and sink set.
					this.m_connectionPoint.Unadvise(this.m_sinkHelper.Cookie);
				}
				// Clearing the connection point makes the next Connect look it up again and advise
				// a new sink.
				this.m_connectionPoint = null;
				this.m_sinkHelper = null;
			}
			catch {
			}
			finally {
				System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Called only from the remove accessors while the lock is held. For example, two adds give
		/// a count of 2; removing one leaves 1 and stays connected; removing the second reaches 0
		/// and disconnects. The next add then reconnects and counts from 0 again.
		/// </summary>
		private void DecrementUsage() {
            this.m_connectionPointCookie = (this.m_connectionPointCookie - 1);
            // Uses <= so a count below zero also disconnects. Removals are counted whether or not
            // value was actually subscribed.
            if (this.m_connectionPointCookie <= 0) {
                this.Disconnect();
            }
        }

		/// <summary>
		/// Additions on any of the four events share one connection and one count, so the sink
		/// stays advised while the combined count is above zero.
		/// </summary>
		event DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler DShellNameSpaceEvents_Event.FavoritesSelectionChange {
			add {
                // Locking on this serializes adding handlers with Connect and Disconnect, so two
                // first adds cannot both advise a sink.
                System.Threading.Monitor.Enter(this);
				try {
					// Ensures a sink exists before attaching. If Connect throws, the catch
					// swallows it and both the attach and the increment are skipped.
					this.Connect();
                    this.m_sinkHelper.FavoritesSelectionChangeDelegate += value;
                    // Counted only after a successful attach, so a failed add leaves the count
                    // unchanged.
                    this.m_connectionPointCookie = (this.m_connectionPointCookie + 1);
				}
				catch {
				}
				finally {
					System.Threading.Monitor.Exit(this);
				}
			}
			// The null check runs before the lock is taken, so a provider that never connected, or
			// has disconnected, ignores removals without touching the count.
			remove {
                if ((this.m_sinkHelper != null)) {
					System.Threading.Monitor.Enter(this);
					try {
                        this.m_sinkHelper.FavoritesSelectionChangeDelegate -= value;
                        // Decrements after detaching, and disconnects the whole provider when this
                        // brings the combined count to zero or below.
                        this.DecrementUsage();
					}
					catch {
					}
					finally {
						System.Threading.Monitor.Exit(this);
					}
				}
			}
		}

		/// <summary>
		/// Same lock, connect, attach and count sequence as the favorites-selection event.
		/// </summary>
		event DShellNameSpaceEvents_SelectionChangeEventHandler DShellNameSpaceEvents_Event.SelectionChange {
			add {
                System.Threading.Monitor.Enter(this);
				try {
					this.Connect();
                    // Attaches to the sink's compare-and-swap event, which the sink calls when the
                    // COM source fires the callback.
                    this.m_sinkHelper.SelectionChangeDelegate += value;
                    this.m_connectionPointCookie = (this.m_connectionPointCookie + 1);
				}
				catch {
				}
				finally {
					System.Threading.Monitor.Exit(this);
				}
			}
			remove {
                if ((this.m_sinkHelper != null)) {
					System.Threading.Monitor.Enter(this);
					try {
                        this.m_sinkHelper.SelectionChangeDelegate -= value;
                        // May disconnect, even though other events' handlers were added, when the
                        // shared count reaches zero.
                        this.DecrementUsage();
					}
					catch {
					}
					finally {
						System.Threading.Monitor.Exit(this);
					}
				}
			}
		}

		/// <summary>
		/// Same lock, connect, attach and count sequence as the other events of this provider.
		/// </summary>
		event DShellNameSpaceEvents_DoubleClickEventHandler DShellNameSpaceEvents_Event.DoubleClick {
			add {
                System.Threading.Monitor.Enter(this);
				try {
					this.Connect();
                    // Attaches only if Connect succeeded; otherwise m_sinkHelper may be null, and
                    // the resulting exception is swallowed.
                    this.m_sinkHelper.DoubleClickDelegate += value;
                    this.m_connectionPointCookie = (this.m_connectionPointCookie + 1);
				}
				catch {
				}
				finally {
					System.Threading.Monitor.Exit(this);
				}
			}
			remove {
                if ((this.m_sinkHelper != null)) {
					System.Threading.Monitor.Enter(this);
					try {
                        // Detaches from the sink; the decrement follows regardless of whether
                        // value was present.
                        this.m_sinkHelper.DoubleClickDelegate -= value;
                        this.DecrementUsage();
					}
					catch {
					}
					finally {
						System.Threading.Monitor.Exit(this);
					}
				}
			}
		}

		/// <summary>
		/// Same lock, connect, attach and count sequence as the other events of this provider.
		/// </summary>
		event DShellNameSpaceEvents_InitializedEventHandler DShellNameSpaceEvents_Event.Initialized {
			add {
                System.Threading.Monitor.Enter(this);
				try {
					this.Connect();
                    // Adds the handler to the sink's list that its Initialized callback invokes.
                    this.m_sinkHelper.InitializedDelegate += value;
                    this.m_connectionPointCookie = (this.m_connectionPointCookie + 1);
				}
				catch {
				}
				finally {
					System.Threading.Monitor.Exit(this);
				}
			}
			remove {
                if ((this.m_sinkHelper != null)) {
					System.Threading.Monitor.Enter(this);
					try {
                        // Detaches and counts down the shared total, possibly unadvising the sink.
                        this.m_sinkHelper.InitializedDelegate -= value;
                        this.DecrementUsage();
					}
					catch {
					}
					finally {
						System.Threading.Monitor.Exit(this);
					}
				}
			}
		}
	}


    /// <summary>
    /// The sink helper 
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class DShellWindowsEvents_SinkHelper : DShellWindowsEvents
    {

        /// <summary>
        /// Filled by Advise in the provider's Connect and passed back to Unadvise in Disconnect.
        /// </summary>
        public int Cookie;

        /// <summary>
        /// Invocation list for the registration callback; null means the callback is ignored.
        /// </summary>
        private DShellWindowsEvents_WindowRegisteredEventHandler DShellWindowsEvents_WindowRegisteredEvent;

        /// <summary>
        /// A new sink forwards nothing until a handler is added.
        /// </summary>
        public DShellWindowsEvents_SinkHelper()
        {
            this.DShellWindowsEvents_WindowRegisteredEvent = null;
        }

        /// <summary>
        /// Adding and removing use the same lock-free compare-and-swap loop as the
        /// favorites-selection sink.
        /// </summary>
        public event DShellWindowsEvents_WindowRegisteredEventHandler WindowRegisteredDelegate
        {
            add
            {
                DShellWindowsEvents_WindowRegisteredEventHandler handler;
                DShellWindowsEvents_WindowRegisteredEventHandler handler2 = this.DShellWindowsEvents_WindowRegisteredEvent;
                do
                {
                    handler = handler2;
                    DShellWindowsEvents_WindowRegisteredEventHandler handler3 = (DShellWindowsEvents_WindowRegisteredEventHandler)System.Delegate.Combine(handler, value);
                    // Publishes handler3 only if the field still holds the value read; otherwise
                    // the loop retries with the newer list.
                    handler2 = System.Threading.Interlocked.CompareExchange(ref this.DShellWindowsEvents_WindowRegisteredEvent, handler3, handler);
                }
                while ((object)handler2 != (object)handler);
            }
            remove
            {
                DShellWindowsEvents_WindowRegisteredEventHandler handler;
                DShellWindowsEvents_WindowRegisteredEventHandler handler2 = this.DShellWindowsEvents_WindowRegisteredEvent;
                do
                {
                    handler = handler2;
                    // Removing an absent handler leaves the list unchanged; removing the last one
                    // sets the field to null.
                    DShellWindowsEvents_WindowRegisteredEventHandler handler3 = (DShellWindowsEvents_WindowRegisteredEventHandler)System.Delegate.Remove(handler, value);
                    handler2 = System.Threading.Interlocked.CompareExchange(ref this.DShellWindowsEvents_WindowRegisteredEvent, handler3, handler);
                }
                while ((object)handler2 != (object)handler);
            }
        }

        /// <summary>
        /// Plain assignment that overwrites every handler added through WindowRegisteredDelegate.
        /// </summary>
        public void Set_WindowRegisteredDelegate(DShellWindowsEvents_WindowRegisteredEventHandler deleg)
        {
            this.DShellWindowsEvents_WindowRegisteredEvent = deleg;
        }

        /// <summary>
        /// True only for an equal invocation list, or when both sides are null.
        /// </summary>
        public bool Is_WindowRegisteredDelegate(DShellWindowsEvents_WindowRegisteredEventHandler deleg)
        {
            return (this.DShellWindowsEvents_WindowRegisteredEvent == deleg);
        }

        /// <summary>
        /// Drops all handlers, so later registration callbacks are ignored.
        /// </summary>
        public void Clear_WindowRegisteredDelegate()
        {
            this.DShellWindowsEvents_WindowRegisteredEvent = null;
        }

        /// <summary>
        /// Passes the source's lCookie unchanged to every stored handler, in the order they were
        /// added.
        /// </summary>
        void DShellWindowsEvents.WindowRegistered(int lCookie)
        {
            if ((this.DShellWindowsEvents_WindowRegisteredEvent != null))
            {
                this.DShellWindowsEvents_WindowRegisteredEvent(lCookie);
            }
        }

        /// <summary>
        /// Invocation list for the revocation callback; null means the callback is ignored.
        /// </summary>
        private DShellWindowsEvents_WindowRevokedEventHandler DShellWindowsEvents_WindowRevokedEvent;

        /// <summary>
        /// Same compare-and-swap add and remove as WindowRegisteredDelegate.
        /// </summary>
        public event DShellWindowsEvents_WindowRevokedEventHandler WindowRevokedDelegate
        {
            add
            {
                DShellWindowsEvents_WindowRevokedEventHandler handler;
                DShellWindowsEvents_WindowRevokedEventHandler handler2 = this.DShellWindowsEvents_WindowRevokedEvent;
                do
                {
                    handler = handler2;
                    DShellWindowsEvents_WindowRevokedEventHandler handler3 = (DShellWindowsEvents_WindowRevokedEventHandler)System.Delegate.Combine(handler, value);
                    // Retries until no other thread has replaced the field between the read and
                    // the swap.
                    handler2 = System.Threading.Interlocked.CompareExchange(ref this.DShellWindowsEvents_WindowRevokedEvent, handler3, handler);
                }
                while ((object)handler2 != (object)handler);
            }
            remove
            {
                DShellWindowsEvents_WindowRevokedEventHandler handler;
                DShellWindowsEvents_WindowRevokedEventHandler handler2 = this.DShellWindowsEvents_WindowRevokedEvent;
                do
                {
                    handler = handler2;
                    DShellWindowsEvents_WindowRevokedEventHandler handler3 = (DShellWindowsEvents_WindowRevokedEventHandler)System.Delegate.Remove(handler, value);
                    handler2 = System.Threading.Interlocked.CompareExchange(ref this.DShellWindowsEvents_WindowRevokedEvent, handler3, handler);
                }
                while ((object)handler2 != (object)handler);
            }
        }

        /// <summary>
        /// Overwrites the list built through WindowRevokedDelegate.
        /// </summary>
        public void Set_WindowRevokedDelegate(DShellWindowsEvents_WindowRevokedEventHandler deleg)
        {
            this.DShellWindowsEvents_WindowRevokedEvent = deleg;
        }

        /// <summary>
        /// True only for an equal invocation list, or when both sides are null.
        /// </summary>
        public bool Is_WindowRevokedDelegate(DShellWindowsEvents_WindowRevokedEventHandler deleg)
        {
            return (this.DShellWindowsEvents_WindowRevokedEvent == deleg);
        }

        /// <summary>
        /// Drops all handlers, so later revocation callbacks are ignored.
        /// </summary>
        public void Clear_WindowRevokedDelegate()
        {
            this.DShellWindowsEvents_WindowRevokedEvent = null;
        }

        /// <summary>
        /// Passes lCookie through to the stored handlers only when the list is non-null.
        /// </summary>
        void DShellWindowsEvents.WindowRevoked(int lCookie)
        {
            if ((this.DShellWindowsEvents_WindowRevokedEvent != null))
            {
                this.DShellWindowsEvents_WindowRevokedEvent(lCookie);
            }
        }
    }

    /// <summary>
    /// The event provider
    /// </summary>
    public sealed class DShellWindowsEvents_EventProvider : DShellWindowsEvents_Event, System.IDisposable
    {
        /// <summary>
        /// Container looked up by Connect; set to null by Dispose, after which adds fail silently.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_connectionPointContainer;
        /// <summary>
        /// Non-null after a successful lookup; Connect does nothing while it is set.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_connectionPoint;
        /// <summary>
        /// Sink advised on the connection point; null makes the remove accessors do nothing.
        /// </summary>
        private DShellWindowsEvents_SinkHelper m_sinkHelper;
        /// <summary>
        /// Combined count of additions minus removals for both events; the Advise cookie is kept in
        /// the sink instead.
        /// </summary>
        private int m_connectionPointCookie;

        /// <summary>
        /// Throws InvalidCastException when the object is not an IConnectionPointContainer.
        /// </summary>
        private DShellWindowsEvents_EventProvider(object connectionPointContainerObject)
        {
            this.m_connectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(connectionPointContainerObject));
        }

        /// <summary>
        /// Unadvises, then drops the container, so later adds cannot reconnect.
        /// </summary>
        void System.IDisposable.Dispose()
        {
            Disconnect();
            this.m_connectionPointContainer = null;
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called inside the add accessors' lock; does the lookup and Advise only when not already
        /// connected.
        /// </summary>
        private void Connect()
        {
            if ((this.m_connectionPoint == null))
            {
                this.m_connectionPointCookie = 0;
                // Interface ID given to FindConnectionPoint to select the connection point for
                // this sink's interface.
                System.Guid interfaceIID = new System.Guid("FE4106E0-399A-11D0-A48C-00A0C90A8F39");
                this.m_connectionPointContainer.FindConnectionPoint(ref interfaceIID, out this.m_connectionPoint);
                this.m_sinkHelper = new DShellWindowsEvents_SinkHelper();
                // The cookie from Advise goes straight into the sink, where Disconnect reads it
                // back.
                this.m_connectionPoint.Advise(this.m_sinkHelper, out this.m_sinkHelper.Cookie);
            }
        }

        /// <summary>
        /// Reentrant lock, so the call from DecrementUsage inside a remove accessor does not block.
        /// </summary>
        private void Disconnect()
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((this.m_sinkHelper != null))
                {
                    // If this throws, the catch swallows it and the fields below keep their
                    // values.
                    this.m_connectionPoint.Unadvise(this.m_sinkHelper.Cookie);
                }
                this.m_connectionPoint = null;
                this.m_sinkHelper = null;
            }
            catch
            {
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Called only from the remove accessors under the lock. For example, one add on each event
        /// gives 2; removing both reaches 0 and unadvises.
        /// </summary>
        private void DecrementUsage()
        {
            this.m_connectionPointCookie = (this.m_connectionPointCookie - 1);
            // A count at or below zero disconnects, including when removals outnumber additions.
            if ((this.m_connectionPointCookie <= 0))
            {
                this.Disconnect();
            }
        }

        /// <summary>
        /// Both events share one connection and one count, so the sink stays advised while the
        /// combined count is above zero.
        /// </summary>
        event DShellWindowsEvents_WindowRegisteredEventHandler DShellWindowsEvents_Event.WindowRegistered
        {
            add
            {
                System.Threading.Monitor.Enter(this);
                try
                {
                    // If Connect throws, the catch swallows it, and neither the attach nor the
                    // increment happens.
                    this.Connect();
                    this.m_sinkHelper.WindowRegisteredDelegate += value;
                    this.m_connectionPointCookie = (this.m_connectionPointCookie + 1);
                }
                catch
                {
                }
                finally
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
            remove
            {
                // Checked before the lock, so removals on a disconnected provider are ignored
                // without changing the count.
                if ((this.m_sinkHelper != null))
                {
                    System.Threading.Monitor.Enter(this);
                    try
                    {
                        // Detaching precedes the decrement, which may unadvise the sink.
                        this.m_sinkHelper.WindowRegisteredDelegate -= value;
                        this.DecrementUsage();
                    }
                    catch
                    {
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(this);
                    }
                }
            }
        }

        /// <summary>
        /// Same lock, connect, attach and count sequence as WindowRegistered.
        /// </summary>
        event DShellWindowsEvents_WindowRevokedEventHandler DShellWindowsEvents_Event.WindowRevoked
        {
            add
            {
                System.Threading.Monitor.Enter(this);
                try
                {
                    this.Connect();
                    // Counted only if Connect and the attach both succeeded.
                    this.m_sinkHelper.WindowRevokedDelegate += value;
                    this.m_connectionPointCookie = (this.m_connectionPointCookie + 1);
                }
                catch
                {
                }
                finally
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
            remove
            {
                // A null sink means not connected, so the removal is skipped entirely.
                if ((this.m_sinkHelper != null))
                {
                    System.Threading.Monitor.Enter(this);
                    try
                    {
                        this.m_sinkHelper.WindowRevokedDelegate -= value;
                        // Counts down the shared total, disconnecting when it reaches zero or
                        // below.
                        this.DecrementUsage();
                    }
                    catch
                    {
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(this);
                    }
                }
            }
        }
    }
}

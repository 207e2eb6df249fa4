/*
 * Forwards the four notifications a COM source raises through the implemented event interface to
 * managed delegates. Each notification has its own private delegate field. A public event's add
 * and remove update that field without a lock, while the Set, Get, Is and Clear methods read or
 * assign it directly. An explicit interface method invokes the field when the source calls in.
 * Cookie holds the connection token that the event providers in this document store when they
 * register a sink with a connection point and pass back when they disconnect.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace SHDocVw
{
    /// <summary>
    /// ClassInterfaceType.None stops COM interop from generating a class interface, so a COM caller
    /// reaches this object only through the interfaces it implements, here the event interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class DShellNameSpaceEvents_SinkHelper : DShellNameSpaceEvents
    {
        /// <summary>
        /// A public field rather than a property, so it can be passed as an out argument to a
        /// connection point's Advise, which writes the token into it. Unadvise needs the same value
        /// later. It stays zero until Advise fills it.
        /// </summary>
        public int Cookie;

        /// <summary>
        /// Current multicast list for FavoritesSelectionChange. Null means no subscriber, and the
        /// notification is then dropped.
        /// </summary>
        private DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler favoritesSelectionChangeHandler;

        /// <summary>
        /// Current multicast list for SelectionChange; null when nothing is subscribed.
        /// </summary>
        private DShellNameSpaceEvents_SelectionChangeEventHandler selectionChangeHandler;

        /// <summary>
        /// Current multicast list for DoubleClick; null when nothing is subscribed.
        /// </summary>
        private DShellNameSpaceEvents_DoubleClickEventHandler doubleClickHandler;

        /// <summary>
        /// Current multicast list for Initialized; null when nothing is subscribed.
        /// </summary>
        private DShellNameSpaceEvents_InitializedEventHandler initializedHandler;

        /// <summary>
        /// Public event whose accessors update favoritesSelectionChangeHandler without taking a
        /// lock, so handlers can be added or removed from several threads at once.
        /// </summary>
        public event DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler FavoritesSelectionChangeDelegate
        {
            add
            {
                // Snapshot of the field. The loop below keeps retrying with the value
                // CompareExchange returns until no other thread has changed the field between the
                // read and the swap.
                DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler dShellNameSpaceEvents_FavoritesSelectionChangeEventHandler = this.favoritesSelectionChangeHandler;
                DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler dShellNameSpaceEvents_FavoritesSelectionChangeEventHandler2;
                do
                {
                    dShellNameSpaceEvents_FavoritesSelectionChangeEventHandler2 = dShellNameSpaceEvents_FavoritesSelectionChangeEventHandler;
                    // Delegate.Combine builds a new delegate and leaves the snapshot untouched.
                    // Combining onto null yields value itself, so the first subscriber becomes the
                    // whole list.
                    DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler value2 = (DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler)Delegate.Combine(dShellNameSpaceEvents_FavoritesSelectionChangeEventHandler2, value);
                    // CompareExchange stores value2 only if the field still equals the snapshot,
                    // and it returns whatever the field held. A different result means another
                    // thread got in first, so the loop combines again onto that newer list.
                    // Example: thread A reads null and thread B then stores h1. A's exchange
                    // returns h1, so A loops and stores h1 followed by h2.
                    dShellNameSpaceEvents_FavoritesSelectionChangeEventHandler = Interlocked.CompareExchange<DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler>(ref this.favoritesSelectionChangeHandler, value2, dShellNameSpaceEvents_FavoritesSelectionChangeEventHandler2);
                }
                while (dShellNameSpaceEvents_FavoritesSelectionChangeEventHandler != dShellNameSpaceEvents_FavoritesSelectionChangeEventHandler2);
            }
            remove
            {
                DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler dShellNameSpaceEvents_FavoritesSelectionChangeEventHandler = this.favoritesSelectionChangeHandler;
                DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler dShellNameSpaceEvents_FavoritesSelectionChangeEventHandler2;
                do
                {
                    dShellNameSpaceEvents_FavoritesSelectionChangeEventHandler2 = dShellNameSpaceEvents_FavoritesSelectionChangeEventHandler;
                    // Delegate.Remove drops the last occurrence of value from the list. If value
                    // is not in the list, the same instance comes back. Removing the only handler
                    // yields null.
                    DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler value2 = (DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler)Delegate.Remove(dShellNameSpaceEvents_FavoritesSelectionChangeEventHandler2, value);
                    // Same retry rule as in the add accessor: the swap is repeated until the field
                    // was unchanged since it was read.
                    dShellNameSpaceEvents_FavoritesSelectionChangeEventHandler = Interlocked.CompareExchange<DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler>(ref this.favoritesSelectionChangeHandler, value2, dShellNameSpaceEvents_FavoritesSelectionChangeEventHandler2);
                }
                while (dShellNameSpaceEvents_FavoritesSelectionChangeEventHandler != dShellNameSpaceEvents_FavoritesSelectionChangeEventHandler2);
            }
        }

        /// <summary>
        /// Replaces the whole list by plain assignment, bypassing the CompareExchange loop. Passing
        /// null has the same effect as Clear_FavoritesSelectionChangeDelegate.
        /// </summary>
        public void Set_FavoritesSelectionChangeDelegate(DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler deleg)
        {
            this.favoritesSelectionChangeHandler = deleg;
        }

        /// <summary>
        /// Returns the stored instance itself. The event providers in this document compare the
        /// instances from before and after a removal to learn whether anything was taken off.
        /// </summary>
        public DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler Get_FavoritesSelectionChangeDelegate()
        {
            return this.favoritesSelectionChangeHandler;
        }

        /// <summary>
        /// Delegate equality compares target and method and, for multicast delegates, the whole
        /// invocation list. So this is true only when deleg matches the entire current list, not
        /// when it is just one of several subscribers. It is false when no handler is set.
        /// </summary>
        public bool Is_FavoritesSelectionChangeDelegate(DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler deleg)
        {
            return this.favoritesSelectionChangeHandler != null && this.favoritesSelectionChangeHandler.Equals(deleg);
        }

        public void Clear_FavoritesSelectionChangeDelegate()
        {
            this.favoritesSelectionChangeHandler = null;
        }

        /// <summary>
        /// Called by the COM source through the event interface. The seven arguments go unchanged
        /// to every subscriber in the order they were added; with no subscriber the call does
        /// nothing.
        /// </summary>
        void DShellNameSpaceEvents.FavoritesSelectionChange(int cItems, int hItem, string strName, string strUrl, int cVisits, string strDate, int fAvailableOffline)
        {
            if (this.favoritesSelectionChangeHandler != null)
            {
                // An exception thrown by a handler stops the remaining handlers and propagates out
                // of this call to the COM caller.
                this.favoritesSelectionChangeHandler(cItems, hItem, strName, strUrl, cVisits, strDate, fAvailableOffline);
            }
        }

        /// <summary>
        /// Same lock-free add and remove pattern as FavoritesSelectionChangeDelegate, for the
        /// argument-less SelectionChange notification.
        /// </summary>
        public event DShellNameSpaceEvents_SelectionChangeEventHandler SelectionChangeDelegate
        {
            add
            {
                DShellNameSpaceEvents_SelectionChangeEventHandler dShellNameSpaceEvents_SelectionChangeEventHandler = this.selectionChangeHandler;
                DShellNameSpaceEvents_SelectionChangeEventHandler dShellNameSpaceEvents_SelectionChangeEventHandler2;
                do
                {
                    dShellNameSpaceEvents_SelectionChangeEventHandler2 = dShellNameSpaceEvents_SelectionChangeEventHandler;
                    // Combining onto a null snapshot yields value alone.
                    DShellNameSpaceEvents_SelectionChangeEventHandler value2 = (DShellNameSpaceEvents_SelectionChangeEventHandler)Delegate.Combine(dShellNameSpaceEvents_SelectionChangeEventHandler2, value);
                    dShellNameSpaceEvents_SelectionChangeEventHandler = Interlocked.CompareExchange<DShellNameSpaceEvents_SelectionChangeEventHandler>(ref this.selectionChangeHandler, value2, dShellNameSpaceEvents_SelectionChangeEventHandler2);
                }
                while (dShellNameSpaceEvents_SelectionChangeEventHandler != dShellNameSpaceEvents_SelectionChangeEventHandler2);
            }
            remove
            {
                DShellNameSpaceEvents_SelectionChangeEventHandler dShellNameSpaceEvents_SelectionChangeEventHandler = this.selectionChangeHandler;
                DShellNameSpaceEvents_SelectionChangeEventHandler dShellNameSpaceEvents_SelectionChangeEventHandler2;
                do
                {
                    dShellNameSpaceEvents_SelectionChangeEventHandler2 = dShellNameSpaceEvents_SelectionChangeEventHandler;
                    // Remove returns the same instance when value is absent, and null once the
                    // last handler is gone.
                    DShellNameSpaceEvents_SelectionChangeEventHandler value2 = (DShellNameSpaceEvents_SelectionChangeEventHandler)Delegate.Remove(dShellNameSpaceEvents_SelectionChangeEventHandler2, value);
                    dShellNameSpaceEvents_SelectionChangeEventHandler = Interlocked.CompareExchange<DShellNameSpaceEvents_SelectionChangeEventHandler>(ref this.selectionChangeHandler, value2, dShellNameSpaceEvents_SelectionChangeEventHandler2);
                }
                while (dShellNameSpaceEvents_SelectionChangeEventHandler != dShellNameSpaceEvents_SelectionChangeEventHandler2);
            }
        }

        /// <summary>
        /// Plain assignment with no retry loop, so it overwrites anything added concurrently
        /// through the event.
        /// </summary>
        public void Set_SelectionChangeDelegate(DShellNameSpaceEvents_SelectionChangeEventHandler deleg)
        {
            this.selectionChangeHandler = deleg;
        }

        public DShellNameSpaceEvents_SelectionChangeEventHandler Get_SelectionChangeDelegate()
        {
            return this.selectionChangeHandler;
        }

        /// <summary>
        /// True only when deleg equals the whole current invocation list.
        /// </summary>
        public bool Is_SelectionChangeDelegate(DShellNameSpaceEvents_SelectionChangeEventHandler deleg)
        {
            return this.selectionChangeHandler != null && this.selectionChangeHandler.Equals(deleg);
        }

        public void Clear_SelectionChangeDelegate()
        {
            this.selectionChangeHandler = null;
        }

        /// <summary>
        /// Takes no arguments; it fires every SelectionChange subscriber in turn, or does nothing
        /// when the list is null.
        /// </summary>
        void DShellNameSpaceEvents.SelectionChange()
        {
            if (this.selectionChangeHandler != null)
            {
                this.selectionChangeHandler();
            }
        }

        /// <summary>
        /// Lock-free add and remove for DoubleClick, following the same CompareExchange retry as
        /// the sections above.
        /// </summary>
        public event DShellNameSpaceEvents_DoubleClickEventHandler DoubleClickDelegate
        {
            add
            {
                DShellNameSpaceEvents_DoubleClickEventHandler dShellNameSpaceEvents_DoubleClickEventHandler = this.doubleClickHandler;
                DShellNameSpaceEvents_DoubleClickEventHandler dShellNameSpaceEvents_DoubleClickEventHandler2;
                do
                {
                    dShellNameSpaceEvents_DoubleClickEventHandler2 = dShellNameSpaceEvents_DoubleClickEventHandler;
                    DShellNameSpaceEvents_DoubleClickEventHandler value2 = (DShellNameSpaceEvents_DoubleClickEventHandler)Delegate.Combine(dShellNameSpaceEvents_DoubleClickEventHandler2, value);
                    dShellNameSpaceEvents_DoubleClickEventHandler = Interlocked.CompareExchange<DShellNameSpaceEvents_DoubleClickEventHandler>(ref this.doubleClickHandler, value2, dShellNameSpaceEvents_DoubleClickEventHandler2);
                }
                while (dShellNameSpaceEvents_DoubleClickEventHandler != dShellNameSpaceEvents_DoubleClickEventHandler2);
            }
            remove
            {
                DShellNameSpaceEvents_DoubleClickEventHandler dShellNameSpaceEvents_DoubleClickEventHandler = this.doubleClickHandler;
                DShellNameSpaceEvents_DoubleClickEventHandler dShellNameSpaceEvents_DoubleClickEventHandler2;
                do
                {
                    dShellNameSpaceEvents_DoubleClickEventHandler2 = dShellNameSpaceEvents_DoubleClickEventHandler;
                    DShellNameSpaceEvents_DoubleClickEventHandler value2 = (DShellNameSpaceEvents_DoubleClickEventHandler)Delegate.Remove(dShellNameSpaceEvents_DoubleClickEventHandler2, value);
                    dShellNameSpaceEvents_DoubleClickEventHandler = Interlocked.CompareExchange<DShellNameSpaceEvents_DoubleClickEventHandler>(ref this.doubleClickHandler, value2, dShellNameSpaceEvents_DoubleClickEventHandler2);
                }
                while (dShellNameSpaceEvents_DoubleClickEventHandler != dShellNameSpaceEvents_DoubleClickEventHandler2);
            }
        }

        /// <summary>
        /// Direct assignment that replaces the whole DoubleClick list; null clears it.
        /// </summary>
        public void Set_DoubleClickDelegate(DShellNameSpaceEvents_DoubleClickEventHandler deleg)
        {
            this.doubleClickHandler = deleg;
        }

        public DShellNameSpaceEvents_DoubleClickEventHandler Get_DoubleClickDelegate()
        {
            return this.doubleClickHandler;
        }

        /// <summary>
        /// True only when deleg equals the entire DoubleClick list.
        /// </summary>
        public bool Is_DoubleClickDelegate(DShellNameSpaceEvents_DoubleClickEventHandler deleg)
        {
            return this.doubleClickHandler != null && this.doubleClickHandler.Equals(deleg);
        }

        public void Clear_DoubleClickDelegate()
        {
            this.doubleClickHandler = null;
        }

        /// <summary>
        /// Invoked by the COM source; it calls every DoubleClick subscriber, or nothing when none
        /// is set.
        /// </summary>
        void DShellNameSpaceEvents.DoubleClick()
        {
            if (this.doubleClickHandler != null)
            {
                this.doubleClickHandler();
            }
        }

        /// <summary>
        /// Lock-free add and remove for Initialized, using the same snapshot, combine or remove,
        /// and swap retry.
        /// </summary>
        public event DShellNameSpaceEvents_InitializedEventHandler InitializedDelegate
        {
            add
            {
                DShellNameSpaceEvents_InitializedEventHandler dShellNameSpaceEvents_InitializedEventHandler = this.initializedHandler;
                DShellNameSpaceEvents_InitializedEventHandler dShellNameSpaceEvents_InitializedEventHandler2;
                do
                {
                    dShellNameSpaceEvents_InitializedEventHandler2 = dShellNameSpaceEvents_InitializedEventHandler;
                    DShellNameSpaceEvents_InitializedEventHandler value2 = (DShellNameSpaceEvents_InitializedEventHandler)Delegate.Combine(dShellNameSpaceEvents_InitializedEventHandler2, value);
                    dShellNameSpaceEvents_InitializedEventHandler = Interlocked.CompareExchange<DShellNameSpaceEvents_InitializedEventHandler>(ref this.initializedHandler, value2, dShellNameSpaceEvents_InitializedEventHandler2);
                }
                while (dShellNameSpaceEvents_InitializedEventHandler != dShellNameSpaceEvents_InitializedEventHandler2);
            }
            remove
            {
                DShellNameSpaceEvents_InitializedEventHandler dShellNameSpaceEvents_InitializedEventHandler = this.initializedHandler;
                DShellNameSpaceEvents_InitializedEventHandler dShellNameSpaceEvents_InitializedEventHandler2;
                do
                {
                    dShellNameSpaceEvents_InitializedEventHandler2 = dShellNameSpaceEvents_InitializedEventHandler;
                    DShellNameSpaceEvents_InitializedEventHandler value2 = (DShellNameSpaceEvents_InitializedEventHandler)Delegate.Remove(dShellNameSpaceEvents_InitializedEventHandler2, value);
                    dShellNameSpaceEvents_InitializedEventHandler = Interlocked.CompareExchange<DShellNameSpaceEvents_InitializedEventHandler>(ref this.initializedHandler, value2, dShellNameSpaceEvents_InitializedEventHandler2);
                }
                while (dShellNameSpaceEvents_InitializedEventHandler != dShellNameSpaceEvents_InitializedEventHandler2);
            }
        }

        /// <summary>
        /// Direct assignment that replaces the whole Initialized list, bypassing the retry loop.
        /// </summary>
        public void Set_InitializedDelegate(DShellNameSpaceEvents_InitializedEventHandler deleg)
        {
            this.initializedHandler = deleg;
        }

        public DShellNameSpaceEvents_InitializedEventHandler Get_InitializedDelegate()
        {
            return this.initializedHandler;
        }

        /// <summary>
        /// True only when deleg equals the entire Initialized list.
        /// </summary>
        public bool Is_InitializedDelegate(DShellNameSpaceEvents_InitializedEventHandler deleg)
        {
            return this.initializedHandler != null && this.initializedHandler.Equals(deleg);
        }

        public void Clear_InitializedDelegate()
        {
            this.initializedHandler = null;
        }

        /// <summary>
        /// Invoked by the COM source; with no subscriber the notification is discarded.
        /// </summary>
        void DShellNameSpaceEvents.Initialized()
        {
            if (this.initializedHandler != null)
            {
                this.initializedHandler();
            }
        }
    }
}

/*
 * Receives the two search assistant notifications from a COM source and passes them to managed
 * delegates. Each notification has a private delegate field that a public event updates with a
 * lock-free CompareExchange loop. Set, Get, Is and Clear methods act on the field directly. An
 * explicit interface method invokes the field when the source calls. The provider in this document
 * shares one instance among all subscribers, reads Get_ before and after each removal, and stores
 * the connection token in Cookie.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace SHDocVw
{
    /// <summary>
    /// With no class interface generated, COM sees this object only through the event interface it
    /// implements.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class _SearchAssistantEvents_SinkHelper : _SearchAssistantEvents
    {
        /// <summary>
        /// Public field so Advise can write the connection token into it as an out argument.
        /// Unadvise needs the same value later.
        /// </summary>
        public int Cookie;

        /// <summary>
        /// Current OnNextMenuSelect list; null means no subscriber and the notification is ignored.
        /// </summary>
        private _SearchAssistantEvents_OnNextMenuSelectEventHandler onNextMenuSelectHandler;

        /// <summary>
        /// Current OnNewSearch list; null means no subscriber.
        /// </summary>
        private _SearchAssistantEvents_OnNewSearchEventHandler onNewSearchHandler;

        /// <summary>
        /// Accessors change onNextMenuSelectHandler without a lock, so concurrent adds and removes
        /// from several threads are not lost.
        /// </summary>
        public event _SearchAssistantEvents_OnNextMenuSelectEventHandler OnNextMenuSelectDelegate
        {
            add
            {
                // Snapshot used by the retry loop; each pass uses the value CompareExchange last
                // returned.
                _SearchAssistantEvents_OnNextMenuSelectEventHandler _SearchAssistantEvents_OnNextMenuSelectEventHandler = this.onNextMenuSelectHandler;
                _SearchAssistantEvents_OnNextMenuSelectEventHandler _SearchAssistantEvents_OnNextMenuSelectEventHandler2;
                do
                {
                    _SearchAssistantEvents_OnNextMenuSelectEventHandler2 = _SearchAssistantEvents_OnNextMenuSelectEventHandler;
                    // Combine returns a new delegate, leaving the snapshot unchanged; combining
                    // onto null yields value alone.
                    _SearchAssistantEvents_OnNextMenuSelectEventHandler value2 = (_SearchAssistantEvents_OnNextMenuSelectEventHandler)Delegate.Combine(_SearchAssistantEvents_OnNextMenuSelectEventHandler2, value);
                    // The swap succeeds only if the field still equals the snapshot. Otherwise the
                    // returned value differs and the loop combines again. Example: A reads null, B
                    // stores h1, A's exchange returns h1, and A retries and stores h1 followed by
                    // h2.
                    _SearchAssistantEvents_OnNextMenuSelectEventHandler = Interlocked.CompareExchange<_SearchAssistantEvents_OnNextMenuSelectEventHandler>(ref this.onNextMenuSelectHandler, value2, _SearchAssistantEvents_OnNextMenuSelectEventHandler2);
                }
                while (_SearchAssistantEvents_OnNextMenuSelectEventHandler != _SearchAssistantEvents_OnNextMenuSelectEventHandler2);
            }
            remove
            {
                _SearchAssistantEvents_OnNextMenuSelectEventHandler _SearchAssistantEvents_OnNextMenuSelectEventHandler = this.onNextMenuSelectHandler;
                _SearchAssistantEvents_OnNextMenuSelectEventHandler _SearchAssistantEvents_OnNextMenuSelectEventHandler2;
                do
                {
                    _SearchAssistantEvents_OnNextMenuSelectEventHandler2 = _SearchAssistantEvents_OnNextMenuSelectEventHandler;
                    // Remove drops the last occurrence of value. It returns the same instance if
                    // value is absent and null once the list is empty. The provider relies on that
                    // instance identity.
                    _SearchAssistantEvents_OnNextMenuSelectEventHandler value2 = (_SearchAssistantEvents_OnNextMenuSelectEventHandler)Delegate.Remove(_SearchAssistantEvents_OnNextMenuSelectEventHandler2, value);
                    _SearchAssistantEvents_OnNextMenuSelectEventHandler = Interlocked.CompareExchange<_SearchAssistantEvents_OnNextMenuSelectEventHandler>(ref this.onNextMenuSelectHandler, value2, _SearchAssistantEvents_OnNextMenuSelectEventHandler2);
                }
                while (_SearchAssistantEvents_OnNextMenuSelectEventHandler != _SearchAssistantEvents_OnNextMenuSelectEventHandler2);
            }
        }

        /// <summary>
        /// Plain assignment with no retry loop; it replaces the whole list, and null clears it.
        /// </summary>
        public void Set_OnNextMenuSelectDelegate(_SearchAssistantEvents_OnNextMenuSelectEventHandler deleg)
        {
            this.onNextMenuSelectHandler = deleg;
        }

        /// <summary>
        /// Returns the stored instance, which the provider compares by reference before and after a
        /// removal.
        /// </summary>
        public _SearchAssistantEvents_OnNextMenuSelectEventHandler Get_OnNextMenuSelectDelegate()
        {
            return this.onNextMenuSelectHandler;
        }

        /// <summary>
        /// True only when deleg equals the entire current invocation list; false when nothing is
        /// set.
        /// </summary>
        public bool Is_OnNextMenuSelectDelegate(_SearchAssistantEvents_OnNextMenuSelectEventHandler deleg)
        {
            return this.onNextMenuSelectHandler != null && this.onNextMenuSelectHandler.Equals(deleg);
        }

        public void Clear_OnNextMenuSelectDelegate()
        {
            this.onNextMenuSelectHandler = null;
        }

        /// <summary>
        /// Passes idItem to each subscriber in the order they were added. An exception from a
        /// handler skips the rest and propagates to the COM caller.
        /// </summary>
        void _SearchAssistantEvents.OnNextMenuSelect(int idItem)
        {
            if (this.onNextMenuSelectHandler != null)
            {
                this.onNextMenuSelectHandler(idItem);
            }
        }

        /// <summary>
        /// Same lock-free add and remove pattern, for the argument-less OnNewSearch notification.
        /// </summary>
        public event _SearchAssistantEvents_OnNewSearchEventHandler OnNewSearchDelegate
        {
            add
            {
                _SearchAssistantEvents_OnNewSearchEventHandler _SearchAssistantEvents_OnNewSearchEventHandler = this.onNewSearchHandler;
                _SearchAssistantEvents_OnNewSearchEventHandler _SearchAssistantEvents_OnNewSearchEventHandler2;
                do
                {
                    _SearchAssistantEvents_OnNewSearchEventHandler2 = _SearchAssistantEvents_OnNewSearchEventHandler;
                    // Combining onto a null snapshot yields value alone.
                    _SearchAssistantEvents_OnNewSearchEventHandler value2 = (_SearchAssistantEvents_OnNewSearchEventHandler)Delegate.Combine(_SearchAssistantEvents_OnNewSearchEventHandler2, value);
                    _SearchAssistantEvents_OnNewSearchEventHandler = Interlocked.CompareExchange<_SearchAssistantEvents_OnNewSearchEventHandler>(ref this.onNewSearchHandler, value2, _SearchAssistantEvents_OnNewSearchEventHandler2);
                }
                while (_SearchAssistantEvents_OnNewSearchEventHandler != _SearchAssistantEvents_OnNewSearchEventHandler2);
            }
            remove
            {
                _SearchAssistantEvents_OnNewSearchEventHandler _SearchAssistantEvents_OnNewSearchEventHandler = this.onNewSearchHandler;
                _SearchAssistantEvents_OnNewSearchEventHandler _SearchAssistantEvents_OnNewSearchEventHandler2;
                do
                {
                    _SearchAssistantEvents_OnNewSearchEventHandler2 = _SearchAssistantEvents_OnNewSearchEventHandler;
                    // Remove returns the same instance when value is absent, and null when the
                    // last handler goes.
                    _SearchAssistantEvents_OnNewSearchEventHandler value2 = (_SearchAssistantEvents_OnNewSearchEventHandler)Delegate.Remove(_SearchAssistantEvents_OnNewSearchEventHandler2, value);
                    _SearchAssistantEvents_OnNewSearchEventHandler = Interlocked.CompareExchange<_SearchAssistantEvents_OnNewSearchEventHandler>(ref this.onNewSearchHandler, value2, _SearchAssistantEvents_OnNewSearchEventHandler2);
                }
                while (_SearchAssistantEvents_OnNewSearchEventHandler != _SearchAssistantEvents_OnNewSearchEventHandler2);
            }
        }

        /// <summary>
        /// Direct assignment that overwrites the whole list, bypassing the retry loop.
        /// </summary>
        public void Set_OnNewSearchDelegate(_SearchAssistantEvents_OnNewSearchEventHandler deleg)
        {
            this.onNewSearchHandler = deleg;
        }

        public _SearchAssistantEvents_OnNewSearchEventHandler Get_OnNewSearchDelegate()
        {
            return this.onNewSearchHandler;
        }

        /// <summary>
        /// True only when deleg equals the entire OnNewSearch list.
        /// </summary>
        public bool Is_OnNewSearchDelegate(_SearchAssistantEvents_OnNewSearchEventHandler deleg)
        {
            return this.onNewSearchHandler != null && this.onNewSearchHandler.Equals(deleg);
        }

        public void Clear_OnNewSearchDelegate()
        {
            this.onNewSearchHandler = null;
        }

        /// <summary>
        /// Fires every OnNewSearch subscriber, or does nothing when the list is null.
        /// </summary>
        void _SearchAssistantEvents.OnNewSearch()
        {
            if (this.onNewSearchHandler != null)
            {
                this.onNewSearchHandler();
            }
        }
    }
}

/*
 * Receives the font-changed notification from a COM source and passes it to managed delegates. A
 * public event updates a private delegate field with a lock-free CompareExchange loop. The Set,
 * Get, Is and Clear methods act on the field directly. The explicit interface method invokes the
 * field. The provider in this document shares one instance among all subscribers and stores the
 * connection token in Cookie.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace stdole
{
    [ClassInterface(ClassInterfaceType.None)]
    public class FontEvents_SinkHelper : FontEvents
    {
        /// <summary>
        /// Public field so Advise can write the connection token into it as an out argument.
        /// </summary>
        public int Cookie;

        /// <summary>
        /// Current multicast list; null means no subscriber.
        /// </summary>
        private FontEvents_FontChangedEventHandler fontChangedHandler;

        public event FontEvents_FontChangedEventHandler FontChangedDelegate
        {
            add
            {
                FontEvents_FontChangedEventHandler fontEvents_FontChangedEventHandler = this.fontChangedHandler;
                FontEvents_FontChangedEventHandler fontEvents_FontChangedEventHandler2;
                do
                {
                    fontEvents_FontChangedEventHandler2 = fontEvents_FontChangedEventHandler;
                    // Combining onto null yields value alone.
                    FontEvents_FontChangedEventHandler value2 = (FontEvents_FontChangedEventHandler)Delegate.Combine(fontEvents_FontChangedEventHandler2, value);
                    // Stores only if the field is unchanged since the snapshot; otherwise the loop
                    // retries with the newer list.
                    fontEvents_FontChangedEventHandler = Interlocked.CompareExchange<FontEvents_FontChangedEventHandler>(ref this.fontChangedHandler, value2, fontEvents_FontChangedEventHandler2);
                }
                while (fontEvents_FontChangedEventHandler != fontEvents_FontChangedEventHandler2);
            }
            remove
            {
                FontEvents_FontChangedEventHandler fontEvents_FontChangedEventHandler = this.fontChangedHandler;
                FontEvents_FontChangedEventHandler fontEvents_FontChangedEventHandler2;
                do
                {
                    fontEvents_FontChangedEventHandler2 = fontEvents_FontChangedEventHandler;
                    // Returns the same instance when value is absent, which the provider uses to
                    // detect a real removal.
                    FontEvents_FontChangedEventHandler value2 = (FontEvents_FontChangedEventHandler)Delegate.Remove(fontEvents_FontChangedEventHandler2, value);
                    fontEvents_FontChangedEventHandler = Interlocked.CompareExchange<FontEvents_FontChangedEventHandler>(ref this.fontChangedHandler, value2, fontEvents_FontChangedEventHandler2);
                }
                while (fontEvents_FontChangedEventHandler != fontEvents_FontChangedEventHandler2);
            }
        }

        /// <summary>
        /// Plain assignment that replaces the whole list, bypassing the retry loop.
        /// </summary>
        public void Set_FontChangedDelegate(FontEvents_FontChangedEventHandler deleg)
        {
            this.fontChangedHandler = deleg;
        }

        public FontEvents_FontChangedEventHandler Get_FontChangedDelegate()
        {
            return this.fontChangedHandler;
        }

        public bool Is_FontChangedDelegate(FontEvents_FontChangedEventHandler deleg)
        {
            // Compares deleg against the entire invocation list, not against single members.
            return (this.fontChangedHandler).Equals(deleg);
        }

        public void Clear_FontChangedDelegate()
        {
            this.fontChangedHandler = null;
        }

        /// <summary>
        /// Passes pFontName to each subscriber in order; with none, the notification is dropped.
        /// </summary>
        void FontEvents.FontChanged(string pFontName)
        {
            if (this.fontChangedHandler != null)
            {
                this.fontChangedHandler(pFontName);
            }
        }
    }
}

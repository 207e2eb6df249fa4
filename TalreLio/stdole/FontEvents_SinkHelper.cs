using System;
using System.Collections.Generic;
using stdole;

namespace stdole
{
    /// <summary>
    /// Sink object handed to the COM connection point; with no class interface generated, COM
    /// reaches it only through the FontEvents interface it implements.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class FontEvents_SinkHelper : FontEvents
    {
        /// <summary>
        /// Field to store the cookie associated with this sink.
        /// </summary>
        public int Cookie;

        /// <summary>
        /// Delegate that receives the FontChanged event.
        /// </summary>
        private FontEvents_FontChangedEventHandler m_FontChangedDelegate;

        /// <summary>
        /// Default constructor for SinkHelper.
        /// </summary>
        public FontEvents_SinkHelper() {}

        /// <summary>
        /// Add/Remove FontChange event. Used to add/remove delgates.
        /// </summary>
        public event FontEvents_FontChangedEventHandler FontChangedDelegate
        {
            add
            {
                // Lock-free add: build the combined delegate from a snapshot and publish it only
                // if the field still holds that snapshot, retrying when another thread changed it
                // in between.
                var antecedentEvent = m_FontChangedDelegate;
                FontEvents_FontChangedEventHandler currentEvent;
                FontEvents_FontChangedEventHandler combinationEvent;
                do
                {
                    currentEvent = antecedentEvent;
                    combinationEvent = (FontEvents_FontChangedEventHandler)Delegate.Combine(currentEvent, value);
                    // CompareExchange returns the value it found, so a mismatch with currentEvent
                    // means the swap did not happen and the loop runs again.
                    antecedentEvent = System.Threading.Interlocked.CompareExchange(ref m_FontChangedDelegate, combinationEvent, 
                currentEvent);
                } while (antecedentEvent != currentEvent);
            }
            remove
            {
                // Same retry loop as add; removing a handler that is not present leaves the list
                // unchanged, and removing the last one leaves the field null.
                var antecedentEvent = m_FontChangedDelegate;
                FontEvents_FontChangedEventHandler currentEvent;
                FontEvents_FontChangedEventHandler combinationEvent;
                do
                {
                    currentEvent = antecedentEvent;
                    combinationEvent = (FontEvents_FontChangedEventHandler)Delegate.Remove(currentEvent, value);
                    antecedentEvent = System.Threading.Interlocked.CompareExchange(ref m_FontChangedDelegate, combinationEvent, 
                currentEvent);
                } while (antecedentEvent != currentEvent);
            }
        }

        /// <summary>
        /// Set events delgate.
        /// </summary>
        public void Set_FontChangedDelegate(FontEvents_FontChangedEventHandler deleg)
        {
            // Plain assignment that replaces every handler at once, without the retry loop the
            // event accessors use.
            m_FontChangedDelegate = deleg;
        }

        /// <summary>
        /// Get events delegate.
        /// </summary>
        public FontEvents_FontChangedEventHandler Get_FontChangedDelegate()
        {
            return m_FontChangedDelegate;
        }

        /// <summary>
        /// Check if FontChangedDelegate has been set/initialized.
        /// </summary>
        public bool Is_FontChangedDelegate(FontEvents_FontChangedEventHandler deleg)
        {
            // Reference comparison against the whole invocation list, not a test for whether one
            // handler is included.
            return (m_FontChangedDelegate == deleg);
        }

        /// <summary>
        /// Clear FontChangedDelegate.
        /// </summary>
        public void Clear_FontChangedDelegate()
        {
            m_FontChangedDelegate = null;
        }

        /// <summary> 
        /// Invokes delegates. FontChanged.
        /// Delegates are invoked only when FontChangedDelegate is set.
        /// </summary>
        void FontEvents.FontChanged(string FontName)
        {
            // Reads the field twice, so a concurrent remove between the test and the call can
            // leave it null when it is invoked.
            if (m_FontChangedDelegate != null)
            {
                    m_FontChangedDelegate(FontName);
            }
        }
    }
}

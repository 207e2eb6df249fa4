using System;
using stdole;

namespace stdole
{
    /// <summary>
    /// Connects .NET handlers to the font object's connection point on demand; one sink serves all
    /// handlers and a link count decides when to disconnect.
    /// </summary>
    public sealed class FontEvents_EventProvider : IDisposable, FontEvents_Event
    {
        System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_connectionPointContainer;
        System.Runtime.InteropServices.ComTypes.IConnectionPoint m_connectionPoint;
        FontEvents_SinkHelper m_sinkHelper;

        /// <summary>
        /// Reference count on the provider
        /// </summary>
        int m_cLinkCount;
        /// <summary>
        /// Constructor for the provider.
        /// </summary>
        private FontEvents_EventProvider(object pcpc)
        {
            // cache the connection point container
            m_connectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)pcpc;
        }
        #region IDisposable Implementation
        /// <summary>
        /// Cleanup runs before the container is dropped because unadvising needs the connection
        /// point that came from it.
        /// </summary>
        void IDisposable.Dispose()
        {
            Force_Cleanup();
            m_connectionPointContainer = null;
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Advise the connection point.
        /// The sink is advised only once. Subsequently we keep track of the clients by incrementing a ref count.
        /// </summary>
        private void Advise()
        {
            // A null connection point means not connected yet or already cleaned up, so the count
            // restarts at zero before reconnecting.
            if (m_connectionPoint == null)
            {
                // reset the link count for the new connection
                m_cLinkCount = 0;
                
                
                // Interface ID of the outgoing font event interface looked up on the container.
                Guid clsid = new Guid("4EF6100A-AF88-11D0-9846-00C04FC29993");
                m_connectionPointContainer.FindConnectionPoint( 
ref clsid,
out m_connectionPoint);
                
                m_sinkHelper = new FontEvents_SinkHelper();
                // The cookie returned here is the only handle Unadvise accepts, so it is kept on
                // the sink.
                m_connectionPoint.Advise(m_sinkHelper, out m_sinkHelper.Cookie);
            }
        }

        /// <summary>
        /// Force_Cleanup: Force cleanup - unadvises the sink and drops the sink object and connection point.
        ///          This is necessary in cases when the backing COM object doesn't release the sink object as it 
        ///          should or if it doesn't call Unadvise correctly. If that happens the presence of another sink (ourselves)
        ///          prevents the backing object to be cleaned up, in turn causing a leak.
        /// </summary>
        private void Force_Cleanup()
        {
            // Taken on this instance, the same lock the event accessors use, so cleanup cannot
            // interleave with an add or remove.
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_sinkHelper != null)
                {
                    m_connectionPoint.Unadvise(m_sinkHelper.Cookie);
                }
                // Cleared even when no sink exists, and the empty catch means a failed Unadvise
                // still drops both references.
                m_connectionPoint = null;
                m_sinkHelper = null;
            }
            catch{}
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Decrement the ref count and unadvise if ref count is
        /// 0
        /// </summary>
        private void Unadvise()
        {
            
            m_cLinkCount --;
            // Uses <= rather than == so that extra removes past zero still trigger cleanup instead
            // of leaving a negative count.
            if (m_cLinkCount <= 0)
            {
                Force_Cleanup();
            }
        }

        
        event FontEvents_FontChangedEventHandler FontEvents_Event.FontChanged
        {
            add
            {
                System.Threading.Monitor.Enter(this);
                try
                {
                    // make sure that we're connected to the connection point
                    Advise();
                    
                    // If Advise throws, the empty catch swallows it and the handler is not
                    // registered and the count is not raised.
                    m_sinkHelper.FontChangedDelegate += value;

                    // bump up the link count
                    m_cLinkCount ++;
                }
                catch{}
                finally
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
            remove
            {
                // Tested outside the lock; once cleanup has cleared the sink, removes do nothing
                // and leave the count alone.
                if (m_sinkHelper != null)
                {
                    System.Threading.Monitor.Enter(this);
                    try
                    {
                        // The count drops only when this handler was actually removed.
                        object previous = m_sinkHelper.Get_FontChangedDelegate();
                        m_sinkHelper.FontChangedDelegate -= value;
                        // decrease the link count
                        if (!ReferenceEquals(previous, m_sinkHelper.Get_FontChangedDelegate()))
                            Unadvise();
                        
                    }
                    catch{}
                    finally
                    {
                        System.Threading.Monitor.Exit(this);
                    }
                }

            }
        }
    }
}

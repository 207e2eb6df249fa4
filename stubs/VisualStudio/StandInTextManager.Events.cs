// Stand-in for Visual Studio's text manager events (the text manager's IConnectionPointContainer and its connection point
// for IVsTextManagerEvents, supplied by the IDE): the packages' sinks, told of each text view the IDE registers.
// Only the members the packages call; the rest throw.
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace VisualStudio.StandIn
{
    public partial class StandInTextManager : IConnectionPointContainer, IConnectionPoint
    {
        private readonly Dictionary<uint, IVsTextManagerEvents> sinks = new Dictionary<uint, IVsTextManagerEvents>();
        private uint lastCookie;

        /// <summary>Tells the sinks of a new text view, as the IDE does when it opens a document's window.</summary>
        public void RegisterView(IVsTextView view)
        {
            foreach (IVsTextManagerEvents sink in new List<IVsTextManagerEvents>(sinks.Values))
            {
                sink.OnRegisterView(view);
            }
        }

        void IConnectionPointContainer.FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            ppCP = riid == typeof(IVsTextManagerEvents).GUID ? this : null;
        }

        void IConnectionPointContainer.EnumConnectionPoints(out IEnumConnectionPoints ppEnum) { throw new NotSupportedException(); }

        void IConnectionPoint.Advise(object pUnkSink, out uint pdwCookie)
        {
            pdwCookie = ++lastCookie;
            sinks[pdwCookie] = (IVsTextManagerEvents)pUnkSink;
        }

        void IConnectionPoint.Unadvise(uint dwCookie)
        {
            sinks.Remove(dwCookie);
        }

        void IConnectionPoint.GetConnectionInterface(out Guid pIID) { throw new NotSupportedException(); }
        void IConnectionPoint.GetConnectionPointContainer(out IConnectionPointContainer ppCPC) { throw new NotSupportedException(); }
        void IConnectionPoint.EnumConnections(out IEnumConnections ppEnum) { throw new NotSupportedException(); }
    }
}

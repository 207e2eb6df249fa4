// Stand-in for a connection point of the web browser ActiveX object (Internet Explorer's SHDocVw control, a Windows COM
// library no registry serves): keeps the sinks advised for one events interface, each under a cookie.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;

namespace SHDocVw
{
    public class ConnectionPoint : IConnectionPoint
    {
        private readonly Dictionary<int, object> sinks = new Dictionary<int, object>();
        private int lastCookie;

        /// <summary>The sinks advised, in the order of their cookies.</summary>
        public IEnumerable<object> Sinks
        {
            get { return new List<object>(sinks.Values); }
        }

        public void Advise(object pUnkSink, out int pdwCookie)
        {
            pdwCookie = ++lastCookie;
            sinks.Add(pdwCookie, pUnkSink);
        }

        public void Unadvise(int dwCookie)
        {
            sinks.Remove(dwCookie);
        }

        public void GetConnectionInterface(out Guid pIID)
        {
            throw new NotSupportedException();
        }

        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
        {
            throw new NotSupportedException();
        }

        public void EnumConnections(out IEnumConnections ppEnum)
        {
            throw new NotSupportedException();
        }
    }
}

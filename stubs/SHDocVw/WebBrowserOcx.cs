// Stand-in for the web browser ActiveX object (the SHDocVw WebBrowser control of Internet Explorer, a Windows COM
// library no registry serves) as its host wrapper hands it out (AxWebBrowser.GetOcx): its connection points, one for
// each events interface asked for, where the host's event sinks are advised.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;

namespace SHDocVw
{
    public class WebBrowserOcx : IConnectionPointContainer
    {
        private readonly Dictionary<Guid, ConnectionPoint> points = new Dictionary<Guid, ConnectionPoint>();

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            ConnectionPoint point;
            if (!points.TryGetValue(riid, out point))
            {
                point = new ConnectionPoint();
                points.Add(riid, point);
            }
            ppCP = point;
        }

        /// <summary>The sinks advised for the events interface <paramref name="events"/>.</summary>
        public IEnumerable<object> Sinks(Guid events)
        {
            ConnectionPoint point;
            return points.TryGetValue(events, out point) ? point.Sinks : new object[0];
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
        {
            throw new NotSupportedException();
        }
    }
}

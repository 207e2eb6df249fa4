// Stand-in for the service provider Visual Studio sites a document window's pane with (OLE IServiceProvider, supplied by
// the IDE): hands out the IDE's services it holds by their service GUID, as IUnknown pointers.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;

namespace VisualStudio.StandIn
{
    public class StandInServiceProvider : Microsoft.VisualStudio.OLE.Interop.IServiceProvider
    {
        private const int NoInterface = unchecked((int)0x80004002);
        private readonly Dictionary<Guid, object> services = new Dictionary<Guid, object>();

        /// <summary>Holds <paramref name="service"/> under the GUID of <paramref name="serviceType"/>; a null service is not held.</summary>
        public void Add(Type serviceType, object service)
        {
            if (service != null)
            {
                services[serviceType.GUID] = service;
            }
        }

        public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
        {
            object service;
            if (!services.TryGetValue(guidService, out service))
            {
                ppvObject = IntPtr.Zero;
                return NoInterface;
            }
            ppvObject = Marshal.GetIUnknownForObject(service);
            return 0;
        }
    }
}

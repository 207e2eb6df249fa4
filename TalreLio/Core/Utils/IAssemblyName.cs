using System.Runtime.InteropServices;

namespace TalreLio.Core.Utils
{
    /// <summary>
    /// An assembly name as fusion.dll hands it over; the core only passes it on.
    /// </summary>
    [ComImport, Guid("CD193BC0-B4BC-11d2-9833-00C04FC31D2E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAssemblyName
    {
    }
}

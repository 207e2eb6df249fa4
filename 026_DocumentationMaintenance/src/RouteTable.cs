using System.Collections;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new Hashtable().
    /// </summary>
    internal static class RouteTable
    {
        public static Hashtable Create()
        {
            return new Hashtable();
        }
    }
}

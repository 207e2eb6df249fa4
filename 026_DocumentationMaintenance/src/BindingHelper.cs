using System.ComponentModel;
using TalreLio.GhostDoc.DocumentationMaintenance;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new BindingList&lt;DocumentationMaintenanceItem&gt;(), the list that shows an
    /// empty grid.
    /// </summary>
    internal static class BindingHelper
    {
        public static BindingList<DocumentationMaintenanceItem> GetEmptyDocMaintBindingList()
        {
            return new BindingList<DocumentationMaintenanceItem>();
        }
    }
}

using TalreLio.GhostDoc.DocumentationMaintenance;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for the lambda item => item.Line, the key the tool window's batch actions sort the
    /// selected items by.
    /// </summary>
    internal sealed class SortKeyCache
    {
        public static readonly SortKeyCache Instance = new SortKeyCache();

        public int SelectLineGroup(DocumentationMaintenanceItem item)
        {
            return item.Line;
        }
    }
}

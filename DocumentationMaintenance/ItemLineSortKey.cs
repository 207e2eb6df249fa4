using TalreLio.GhostDoc.DocumentationMaintenance;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for the lambda item => item.Line, the key the tool window's batch actions sort the
    /// selected items by.
    /// </summary>
    internal sealed class ItemLineSortKey
    {
        public static readonly ItemLineSortKey Instance = new ItemLineSortKey();

        public int SelectLineGroup(DocumentationMaintenanceItem item)
        {
            return item.Line;
        }
    }
}

// Stand-in for DevExpress.XtraPivotGrid.PivotGridGroupCollection (not served by any registry): the field groups of a pivot grid; the grid keeps none.
namespace DevExpress.XtraPivotGrid
{
    public class PivotGridGroupCollection
    {
        public int Count => 0;

        public void Clear()
        {
        }
    }
}

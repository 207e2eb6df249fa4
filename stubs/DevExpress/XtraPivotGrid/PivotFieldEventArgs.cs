// Stand-in for DevExpress.XtraPivotGrid.PivotFieldEventArgs (not served by any registry): the field an event is about.
namespace DevExpress.XtraPivotGrid
{
    using System;

    public class PivotFieldEventArgs : EventArgs
    {
        public PivotFieldEventArgs(PivotGridField field)
        {
            this.Field = field;
        }

        public PivotGridField Field { get; }
    }
}

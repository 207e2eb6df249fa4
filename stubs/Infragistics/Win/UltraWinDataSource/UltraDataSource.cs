// Stand-in for Infragistics.Win.UltraWinDataSource.UltraDataSource (Infragistics NetAdvantage, not served by any registry): an in-memory source of rows in bands
// (a root band and its child bands) that grids show.
namespace Infragistics.Win.UltraWinDataSource
{
    using System.ComponentModel;

    public class UltraDataSource : Component, ISupportInitialize
    {
        public UltraDataSource()
        {
            this.Band = new UltraDataBand("Band 0");
            this.Rows = new UltraDataRowsCollection(this.Band, null);
        }

        public UltraDataBand Band { get; private set; }

        /// <summary>Starts setting up the source in a designer's batch (the stand-in applies each setting at once).</summary>
        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }

        public UltraDataRowsCollection Rows { get; private set; }

        public bool AllowAdd { get; set; } = true;

        public bool AllowDelete { get; set; } = true;

        public event InitializeDataRowEventHandler InitializeDataRow;

        public event CellDataRequestedEventHandler CellDataRequested;

        public event CellDataUpdatingEventHandler CellDataUpdating;

        public event RowAddingEventHandler RowAdding;

        public event RowDeletingEventHandler RowDeleting;

        public event RowBeginEditEventHandler RowBeginEdit;

        public event RowCancelEditEventHandler RowCancelEdit;

        public event RowEndEditEventHandler RowEndEdit;
    }
}

// Part of the stand-in for Infragistics.Win.UltraWinGrid (Infragistics NetAdvantage, not served by any registry): reads and writes a column of an UltraDataSource
// row, so the grid binds to such a source as to any list.
namespace Infragistics.Win.UltraWinGrid
{
    using System;
    using System.ComponentModel;
    using Infragistics.Win.UltraWinDataSource;

    internal sealed class UltraDataColumnDescriptor : PropertyDescriptor
    {
        private readonly UltraDataColumn column;

        public UltraDataColumnDescriptor(UltraDataColumn column)
            : base(column.Key, null)
        {
            this.column = column;
        }

        public override Type ComponentType
        {
            get { return typeof(UltraDataRow); }
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override Type PropertyType
        {
            get { return this.column.DataType ?? typeof(object); }
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override object GetValue(object component)
        {
            return ((UltraDataRow)component)[this.column.Key];
        }

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value)
        {
            ((UltraDataRow)component)[this.column.Key] = value;
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
    }
}

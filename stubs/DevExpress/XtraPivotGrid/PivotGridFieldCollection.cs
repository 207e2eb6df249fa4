// Stand-in for DevExpress.XtraPivotGrid.PivotGridFieldCollection (not served by any registry): the fields of a pivot grid, found by Name (then by FieldName).
namespace DevExpress.XtraPivotGrid
{
    using System.Collections;
    using System.Collections.Generic;

    public class PivotGridFieldCollection : IEnumerable
    {
        private readonly List<PivotGridField> fields = new List<PivotGridField>();
        private readonly PivotGridControl owner;

        internal PivotGridFieldCollection(PivotGridControl owner)
        {
            this.owner = owner;
        }

        public int Count => this.fields.Count;

        public PivotGridField this[int index] => this.fields[index];

        public PivotGridField this[string name] => this.GetFieldByName(name);

        public PivotGridField Add(PivotGridField field)
        {
            field.Owner = this.owner;
            this.fields.Add(field);
            this.owner.InvalidateData();
            return field;
        }

        public void Clear()
        {
            this.fields.Clear();
            this.owner.InvalidateData();
        }

        public PivotGridField GetFieldByName(string name)
        {
            return this.fields.Find(f => f.Name == name) ?? this.fields.Find(f => f.FieldName == name);
        }

        public IEnumerator GetEnumerator()
        {
            return this.fields.GetEnumerator();
        }

        internal List<PivotGridField> ToList()
        {
            return new List<PivotGridField>(this.fields);
        }
    }
}

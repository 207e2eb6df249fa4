namespace TalreLio.Core.Services.Schema
{
	using System;
	using System.Collections;
	using System.Data;

	/// <summary>
	/// The property file: one table "Property" of Name/Value rows, written and read as XML with
	/// its schema.
	/// </summary>
	[Serializable]
	public class Properties : DataSet
	{
		private PropertyDataTable tableProperty;

		public Properties()
		{
			DataSetName = "Properties";
			tableProperty = new PropertyDataTable();
			Tables.Add(tableProperty);
		}

		public PropertyDataTable Property
		{
			get { return tableProperty; }
		}

		public class PropertyDataTable : DataTable, IEnumerable
		{
			internal PropertyDataTable() : base("Property")
			{
				Columns.Add("Name", typeof(string));
				Columns.Add("Value", typeof(string));
			}

			public IEnumerator GetEnumerator()
			{
				return Rows.GetEnumerator();
			}

			protected override Type GetRowType()
			{
				return typeof(PropertyRow);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new PropertyRow(builder);
			}
		}

		public class PropertyRow : DataRow
		{
			internal PropertyRow(DataRowBuilder rb) : base(rb)
			{
			}

			public string GetName()
			{
				return (string)this["Name"];
			}

			public string GetValue()
			{
				return (string)this["Value"];
			}

			public void SetValue(string value)
			{
				this["Value"] = value;
			}

			public bool IsValueNull()
			{
				return IsNull("Value");
			}
		}
	}
}

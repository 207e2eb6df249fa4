/*
 * Moves abbreviations between the rule configuration and the editing grid. LoadConfiguration binds
 * a two-column table of the rule's included abbreviations to the grid. GetAbbreviations reads that
 * table back into a name/value collection, which Refresh writes into the rule. If nothing is
 * bound, GetAbbreviations returns an empty collection.
 */
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
	internal partial class AbbreviationsPage : UserControl, IDescribable
    {
        private System.Data.DataTable GetPropertiesDataTable(
            System.Collections.Specialized.NameValueCollection properties)
        {
            System.Data.DataTable table = new System.Data.DataTable();
            var nameCol = table.Columns.Add("Name");
            nameCol.AllowDBNull = false;
            nameCol.DataType = typeof(string);
            // Unique makes the table reject a row whose name already exists, so each abbreviation
            // appears once.
            nameCol.Unique = true;

            var valueCol = table.Columns.Add("Value");
            valueCol.AllowDBNull = true;
            valueCol.DataType = typeof(string);

            if (properties != null)
            {
                foreach (string key in properties)
                {
                    var row = table.NewRow();
                    row["Name"] = key;
                    row["Value"] = properties[key];

                    table.Rows.Add(row);
                }
            }

            return table;
        }

		#region Methods

		private System.Collections.Specialized.NameValueCollection GetAbbreviations()
		{
			var abbreviations = new System.Collections.Specialized.NameValueCollection();

            // Committing the active row first puts an edit still in progress into the table before
            // it is read.
            if (propertiesUlrtaGrid.ActiveRow != null)
                propertiesUlrtaGrid.ActiveRow.Update();

            var table = propertiesUlrtaGrid.DataSource as System.Data.DataTable;

            if (table != null)
            {
                var rows = table.Rows;

                if (rows != null)
                {
                    int rowCount = rows.Count;
                    for (int i = 0; i < rowCount; i++)
                    {
                        var row = rows[i];
                        string key = row["Name"].ToString();
                        // A null Value is stored as DBNull, whose ToString gives an empty string.
                        abbreviations[key] = row["Value"].ToString();
                    }
                }
            }
			
			return abbreviations;
		}

        private void LoadConfiguration(RuleConfiguration config)
        {
            var abbreviations = config.Abbreviations;

            // With no abbreviations, the grid keeps its previous data source.
            if (abbreviations != null)
            {
                propertiesUlrtaGrid.DataSource = GetPropertiesDataTable(abbreviations.GetIncluded());
            }
        }

		#endregion        
    }
}

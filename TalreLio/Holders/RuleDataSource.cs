/*
 * Builds a two-level grid data source of rules, with each root row holding a rule's descriptive
 * columns and a color, and a child band of property/value rows under it. It also gives static
 * helpers that look up, recolor, copy and merge those rows. The constructor lays out the schema
 * once. The lookup helpers scan a single rows collection from front to back, and MergeRowValues
 * reuses FindRowByProperty to pair child rows by their Property text. SetRowColor and
 * MergeRowValues share a rule around the two built-in colors: a row holding one is never switched
 * to the other, and is never merged over.
 */
using System.Collections.Generic;
using Infragistics.Win.UltraWinDataSource;

namespace Holders
{
    sealed class RuleDataSource : UltraDataSource
    {
        public RuleDataSource()
            : base()
        {
            // The schema is set up in the constructor so that every instance exposes the column
            // keys the static helpers index rows by.
            InitPropertySchema();
        }

        private void InitPropertySchema()
        {
            // The child band key "Band 1" is the string every helper passes to GetChildRows, so
            // renaming it here means changing those calls as well.
            UltraDataBand rulesBand = new UltraDataBand("Band 1");
            UltraDataColumn propertyColumn = new UltraDataColumn("Property");
            UltraDataColumn valueColumn = new UltraDataColumn("Value");
            UltraDataColumn nameColumn = new UltraDataColumn("Name");
            UltraDataColumn categoryColumn = new UltraDataColumn("Category");
            UltraDataColumn titleColumn = new UltraDataColumn("Title");
            UltraDataColumn scopesColumn = new UltraDataColumn("Scopes");
            UltraDataColumn targetsColumn = new UltraDataColumn("Targets");
            UltraDataColumn severityColumn = new UltraDataColumn("Severity");
            UltraDataColumn colorColumn = new UltraDataColumn("Color");
            colorColumn.DataType = typeof(System.Drawing.Color);
            // The child band gets its own Color column object rather than sharing colorColumn, so
            // both levels have a Color key, which SetRowColor writes.
            UltraDataColumn colorColumn2 = new UltraDataColumn("Color");
            colorColumn2.DataType = typeof(System.Drawing.Color);

            AllowAdd = false;
            AllowDelete = false;

            // The child band holds Property, Value and Color, while the root band holds Name
            // through Severity plus Color.
            rulesBand.Columns.AddRange(new UltraDataColumn[] { propertyColumn, valueColumn, colorColumn2 });
            Band.ChildBands.AddRange(new UltraDataBand[] { rulesBand });
            Band.Columns.AddRange(new UltraDataColumn[] {
            nameColumn, 
            categoryColumn, 
            titleColumn, 
            scopesColumn, 
            targetsColumn, 
            severityColumn,
            colorColumn
            });
        }

        /// <summary>
        /// Search only one level deep.
        /// </summary>
        static internal UltraDataRow FindRowByName(UltraDataRow foo, UltraDataRowsCollection bands)
        {            
            const string NameAttrib = "Name";
            if (bands != null)
            {
                // The key is read once from foo. The search checks only the rows in bands, never
                // their child rows, and returns the first match, so a duplicate Name later in the
                // collection is never reached.
                string name = (string)foo[NameAttrib];
                int count = bands.Count;
                for (int i = 0; i < count; i++)
                {
                    UltraDataRow row = bands[i];
                    // String == compares text, not references, so equal names held in different
                    // string objects still match.
                    if ((string)row[NameAttrib] == name)
                    {
                        // found foo child. return it.
                        return row;
                    }
                }
            }

            return null;
        }

        static internal UltraDataRow FindRowByProperty(UltraDataRowsCollection rows, string name)
        {
            if (rows != null)
            {
                int count = rows.Count;
                for (int i = 0; i < count; i++)
                {
                    UltraDataRow row = rows[i];
                    // The as cast turns any non-string cell value into null, so a null name
                    // matches the first row whose Property is not a string.
                    string property = row["Property"] as string;
                    if (property == name)
                    {
                        return row;
                    }
                }
            }

            return null;
        }

        static internal string GetValueByProperty(UltraDataRowsCollection rows, string name)
        {
            // Returns the Value of the first row whose Property equals name, and null when rows is
            // null, nothing matches, or Value is not a string.
            UltraDataRow row = FindRowByProperty(rows, name);

            if (row != null)
            {
                string property = row["Property"] as string;
                if (property == name)
                {
                    return row["Value"] as string;
                }
            }

            return null;
        }

        /// <summary>
        /// overload because there is no default value.
        /// </summary>
        static internal  void CopyRow(UltraDataRow row, UltraDataRow newProps)
        {
            // Delegates to the three-argument overload with updateParents set to false.
            CopyRow(row, newProps, false);
        }

        static internal void SetRowColor(UltraDataRow row, System.Drawing.Color aColor)
        {
            // Default and Mismatch never overwrite each other: a row already at Mismatch stays
            // Mismatch when asked for Default, and the reverse. Any other requested color, or a
            // built-in color requested for a row with some other color, is applied.
            if (aColor == Odd.Rules.Formats.BuiltIn.Default)
            {
                if ((System.Drawing.Color)row["Color"] == Odd.Rules.Formats.BuiltIn.Mismatch)
                {
                    return;
                }
            }
            if (aColor == Odd.Rules.Formats.BuiltIn.Mismatch)
            {
                if ((System.Drawing.Color)row["Color"] == Odd.Rules.Formats.BuiltIn.Default)
                {
                    return;
                }
            }


            // The root cell is set first, then every row in the child band gets the same color so
            // the property rows match their rule.
            row["Color"] = aColor;

            UltraDataRowsCollection children = row.GetChildRows("Band 1");
            //change color on all children
            if (children != null)
            {
                int count = children.Count;
                for (int i = 0; i < count; i++)
                {
                    UltraDataRow row2 = children[i];
                    row2["Color"] = aColor;
                }
            }
        }

        /// <summary>
        /// Updates a data row with values from another and adds copies of its property rows.
        /// </summary>
        /// <param name="row">Row to update.</param>
        /// <param name="newProps">New values.</param>
        static internal void CopyRow(UltraDataRow row, UltraDataRow newProps, bool updateParents)
        {
            // Tag and every column of newProps' band are copied by key, so row is expected to
            // carry the same column keys.
            row.Tag = newProps.Tag;
            
            UltraDataColumnsCollection cols = newProps.Band.Columns;
            if (cols != null)
            {
                int count = cols.Count;
                for (int i = 0; i < count; i++)
                {
                    UltraDataColumn col = cols[i];
                    row[col.Key] = newProps[col.Key];
                }
            }

            // Also copy from newProps row's properties band
            UltraDataRowsCollection children = newProps.GetChildRows("Band 1");
            // Existing property rows of row are kept and each source child is appended as a new
            // row, so calling this twice with the same source gives two copies of each property.
            UltraDataRowsCollection destChildren = row.GetChildRows("Band 1");

            if (children != null)
            {
                int count = children.Count;

                for (int i = 0; i < count; i++)
                {
                    UltraDataRow sourceRow = children[i];
                    UltraDataRow destRow = destChildren.Add();

                    // cols is reused for the child band's columns, so each child is copied cell by
                    // cell under the child band's own keys.
                    cols = sourceRow.Band.Columns;
                    if (cols != null)
                    {
                        int count2 = cols.Count;
                        for (int j = 0; j < count2; j++)
                        {
                            UltraDataColumn col = cols[j];
                            destRow[col.Key] = sourceRow[col.Key];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates a data row with values from another unless the row carries a built-in color.
        /// Property rows are matched by name and added when missing.
        /// </summary>
        /// <param name="row">Row to update.</param>
        /// <param name="newProps">New values.</param>
        static internal void MergeRowValues(UltraDataRow row, UltraDataRow newProps)
        {
            // The check runs before any copying because the column loop below also overwrites
            // Color. A row carrying Default or Mismatch is left wholly untouched, including its
            // Tag and children.
            System.Drawing.Color rowColor = (System.Drawing.Color)row["Color"];
            if (rowColor == Odd.Rules.Formats.BuiltIn.Default || rowColor == Odd.Rules.Formats.BuiltIn.Mismatch)
            {
                return;
            }

            row.Tag = newProps.Tag;

            UltraDataColumnsCollection cols = newProps.Band.Columns;
            if (cols != null)
            {
                int count = cols.Count;
                for (int i = 0; i < count; i++)
                {
                    UltraDataColumn col = cols[i];
                    row[col.Key] = newProps[col.Key];
                }
            }

            UltraDataRowsCollection children = newProps.GetChildRows("Band 1");
            UltraDataRowsCollection destChildren = row.GetChildRows("Band 1");

            if (children != null)
            {
                int count = children.Count;

                for (int i = 0; i < count; i++)
                {
                    UltraDataRow sourceRow = children[i];
                    UltraDataRow destRow = null;
                    // Children are paired by Property text: a match is overwritten in place,
                    // otherwise a new child is added, so repeated merges of the same source do not
                    // duplicate property rows. Destination children whose Property is absent from
                    // the source stay as they are.
                    UltraDataRow foundRow = FindRowByProperty(destChildren, sourceRow["Property"] as string);
                    if (foundRow == null)
                    {
                        destRow = destChildren.Add();
                    }
                    else
                    {
                        destRow = foundRow;
                    }

                    if (destRow != null)
                    {
                        cols = sourceRow.Band.Columns;
                        if (cols != null)
                        {
                            int count2 = cols.Count;
                            for (int j = 0; j < count2; j++)
                            {
                                UltraDataColumn col = cols[j];
                                destRow[col.Key] = sourceRow[col.Key];
                            }
                        }
                    }
                }
            }
        }
    }
}

#region

using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinGrid.ExcelExport;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Util;

#endregion

namespace Analysis
{
	/// <summary>
	/// Abstract class of grids.
	/// </summary>
	internal abstract partial class RuleGridBase : UltraGrid
	{
		/// <summary>
		/// Loads the layout of the grid from the propertyService.
		/// </summary>
		/// <returns>True if the layout could be loaded; false otherwise.</returns>
		protected bool TryLoadLayout()
		{
			// Any failure here, including a missing service, a malformed base64 string or a layout
			// the grid rejects, is swallowed and reported as false. The grid then keeps its
			// current layout.
			try
			{
				PropertyService propertyService = (PropertyService) ServiceManager.Services.GetService(typeof(PropertyService));
				// The saved layout is stored under the grid's caption, so grids with the same
				// caption share one layout entry. An absent entry yields an empty string, which
				// counts as "not loaded".
				string layout = propertyService.GetProperty(GetCaption(), string.Empty);

				if (layout != null)
				{
					if (layout.Length > 0)
					{
						// DecodeToStream always builds a MemoryStream, so this cast holds.
						MemoryStream memoryStream = (MemoryStream) DecodeToStream(layout);
						DisplayLayout.Load(memoryStream,
						           PropertyCategories.
						           	All);

						return true;
					}
				}
			}
			catch (Exception)
			{
				// could not load memory stream; just continue
			}

			return false;
		}

		/// <summary>
		/// Converts a stream into a base64 string.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <returns>A base64 string.</returns>
		private static string ReadStreamAsString(Stream stream)
		{
			MemoryStream memoryStream = (MemoryStream) stream;
			// Rewinding first means the whole stream is encoded, whatever position the layout save
			// left it at.
			memoryStream.Seek(0, SeekOrigin.Begin);

			byte[] byteArray = new byte[memoryStream.Length];
			int length = memoryStream.Read(byteArray, 0, (int) memoryStream.Length);

		    return Convert.ToBase64String(byteArray, 0, (int)memoryStream.Length);
		}

		/// <summary>
		/// Converts a base64 string into a stream.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>A stream.</returns>
		private static Stream DecodeToStream(string value)
		{
            byte[] buffer = new byte[value.Length];
            buffer = Convert.FromBase64String(value);

		    return new MemoryStream(buffer);
		}

		/// <summary>
		/// Handles the export of a worksheet cell.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="exportValueEventArgs">The Infragistics.Win.UltraWinGrid.ExcelExport.CellExportingEventArgs instance containing the event data.</param>
		private void OnCellExporting(object sender, CellExportingEventArgs exportValueEventArgs)
		{
			// clear information
			if (string.Equals(exportValueEventArgs.ColumnExportValueResolutionInfo.Column.Key, "Severity") ||
			    string.Equals(exportValueEventArgs.ColumnExportValueResolutionInfo.Column.Key, string.Empty))
			{
				// For the "Severity" column and any column with an empty key, the exported value
				// is replaced by the constant true instead of the cell's content.
				exportValueEventArgs.ExportValue = true;
			}
		}

		/// <summary>
		/// Handles the export of a header cell.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="exportValueEventArgs">The Infragistics.Win.UltraWinGrid.ExcelExport.HeaderCellExportingEventArgs instance containing the event data.</param>
		private void OnHeaderCellExporting(object sender, HeaderCellExportingEventArgs exportValueEventArgs)
		{
			// clear information
			if (string.Equals(exportValueEventArgs.Column.Key, "Severity") ||
			    string.Equals(exportValueEventArgs.Column.Key, string.Empty))
			{
				// The same override applies to the header of these two columns, so header and
				// cells are treated alike.
				exportValueEventArgs.ExportValue = true;
			}
		}

		/// <summary>
		/// Gets the next UltraGridRow correspodening to the data schema. 
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <returns>An UltraGridRow object that was found; null otherwise.</returns>
		private UltraGridRow FindRowByFileName(string fileName)
		{
			UltraGridRow activeRow = this.ActiveRow;
			UltraGridRow nextRow = null;

			// When a group header is active, selection moves to a neighbouring group, trying the
			// next group, then the previous one, then the first.
			if (activeRow is UltraGridGroupByRow)
			{
				nextRow = activeRow.GetSibling(SiblingRow.Next) ?? activeRow.GetSibling(SiblingRow.Previous) ??
				          activeRow.GetSibling(SiblingRow.First);

				return nextRow;
			}

			// Rows that share the given file name are skipped, because they belong to the same
			// file. The comparison ignores case and uses the invariant culture.
			nextRow = activeRow.GetSibling(SiblingRow.Next);

			// search for the first row after the active row with a different file name
			while (nextRow != null)
			{
				IRule ruleNext = nextRow.ListObject as IRule;

				if (ruleNext != null)
				{
					string ruleNextFileName = ruleNext.GetFullFileName();

					// A violation without a file name ends the search, and that row is chosen.
					if (ruleNextFileName == null)
					{
						break;
					}

					// if the file name differs from the specified one, break
					if (string.Compare(ruleNextFileName, fileName, true, CultureInfo.InvariantCulture) != 0)
					{
						break;
					}
				}

				// else continue
				nextRow = nextRow.GetSibling(SiblingRow.Next);
			}

			// if there is no such row after the active row, try to find one before it
			if (nextRow == null)
			{
				// starts at the previous item
				nextRow = activeRow.GetSibling(SiblingRow.Previous);

				while (nextRow != null)
				{
					IRule ruleNext = nextRow.ListObject as IRule;

					if (ruleNext != null)
					{
						string ruleNextFileName = ruleNext.GetFullFileName();

						if (ruleNextFileName == null)
						{
							break;
						}

						// if the file name differs from the specified one, break
						if (string.Compare(ruleNextFileName, fileName, true, CultureInfo.InvariantCulture) != 0)
						{
							break;
						}
					}

					// else continue
					nextRow = nextRow.GetSibling(SiblingRow.Previous);
				}
			}

			// The active row's group has no other file, so selection moves to the next or previous
			// group when the grid is grouped.
			if (nextRow == null)
			{
				UltraGridRow parentRow = activeRow.ParentRow;

				// the group parent row 
				if (parentRow != null && parentRow is UltraGridGroupByRow)
				{
					nextRow = parentRow.GetSibling(SiblingRow.Next) ?? parentRow.GetSibling(SiblingRow.Previous);
				}
			}

			// This is the last resort. The first sibling may be the active row itself.
			if (nextRow == null)
			{
				nextRow = activeRow.GetSibling(SiblingRow.First);
			}

			return nextRow;
		}

		/// <summary>
		/// Gets the row next to the active row.
		/// </summary>
		/// <returns>An UltraGridRow object that represents the neighboring row.</returns>
		internal UltraGridRow FindNeighborRow()
		{
			// This method requires an active row. It takes the nearest sibling, then an adjacent
			// group, then the first sibling.
			UltraGridRow activeRow = this.ActiveRow;

			UltraGridRow nextRow = activeRow.GetSibling(SiblingRow.Next) ?? activeRow.GetSibling(SiblingRow.Previous);

			if (nextRow == null)
			{
				UltraGridRow parentRow = activeRow.ParentRow;

				// the group parent row 
				if (parentRow != null && parentRow is UltraGridGroupByRow)
				{
					nextRow = parentRow.GetSibling(SiblingRow.Next) ?? parentRow.GetSibling(SiblingRow.Previous);
				}
			}

			if (nextRow == null)
			{
				nextRow = activeRow.GetSibling(SiblingRow.First);
			}

			return nextRow;
		}

		/// <summary>
		/// Gets the next UltraGridRow whose object has an id other than the specified object's. 
		/// </summary>
		/// <param name="search">The object to compare with.</param>
		/// <returns>An UltraGridRow object that was found; null otherwise.</returns>
		private UltraGridRow FindRowByRuleId(IRule search)
		{
			// IDs are compared with ordinal, case-sensitive equality.
			UltraGridRow activeRow = this.ActiveRow;
			UltraGridRow nextRow = activeRow.GetSibling(SiblingRow.Next);

			// search for the first row after the active row with a different id
			while (nextRow != null)
			{
				IRule ruleNext = nextRow.ListObject as IRule;

				if (ruleNext != null)
				{
					// id did not match
					if (!string.Equals(ruleNext.ID, search.ID))
					{
						break;
					}

					// continue searching
					nextRow = nextRow.GetSibling(SiblingRow.Next);
				}
			}

			// if there is no such row after the active row, try to find one before it
			if (nextRow == null)
			{
				// starts at the previous item
				nextRow = activeRow.GetSibling(SiblingRow.Previous);

				while (nextRow != null)
				{
					IRule ruleNext = nextRow.ListObject as IRule;

					if (ruleNext != null)
					{
						// id did not match
						if (!string.Equals(ruleNext.ID, search.ID))
						{
							break;
						}

						// continue searching
						nextRow = nextRow.GetSibling(SiblingRow.Previous);
					}
				}
			}

			if (nextRow == null)
			{
				UltraGridRow parentRow = activeRow.ParentRow;

				// the group parent row 
				if (parentRow != null && parentRow is UltraGridGroupByRow)
				{
					// In a grouped view, the neighbouring group searched for is one whose own
					// children include a row with the same rule ID. Groups after the parent are
					// tried before groups before it.
					nextRow = parentRow.GetSibling(SiblingRow.Next);

					while (nextRow != null)
					{
						// if found
						if (ContainsRuleId(nextRow, search.ID))
						{
							break;
						}

						nextRow = nextRow.GetSibling(SiblingRow.Next);
					}

					if (nextRow == null)
					{
						nextRow = parentRow.GetSibling(SiblingRow.Previous);

						while (nextRow != null)
						{
							// if found
							if (ContainsRuleId(nextRow, search.ID))
							{
								break;
							}

							nextRow = nextRow.GetSibling(SiblingRow.Previous);
						}
					}
				}
			}

			if (nextRow == null)
			{
				nextRow = activeRow.GetSibling(SiblingRow.First);
			}

			return nextRow;
		}

		/// <summary>
		/// Determines if a UltraGridRow contains the id specified.
		/// </summary>
		/// <param name="row">The row to search.</param>
		/// <param name="id">The id to search for.</param>
		/// <returns>True if a child row object's id is the same as the id specified; false otherwise.</returns>
		private bool ContainsRuleId(UltraGridRow row, string id)
		{
			// Only the row's direct children are examined, not nested groups.
			UltraGridRow nextRow = row.GetChild(ChildRow.First);

			while (nextRow != null)
			{
				IRule rule = nextRow.ListObject as IRule;

				if (rule != null)
				{
					// found
					if (string.Equals(rule.ID, id))
					{
						return true;
					}
				}

				nextRow = nextRow.GetSibling(SiblingRow.Next);
			}

			return false;
		}

		/// <summary>
		/// Refreshes all rows of the grid.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="exportValueEventArgs">The EventArgs instance containing the event data.</param>
		protected internal void RefreshAllRows(object sender, EventArgs exportValueEventArgs)
		{
			// The theme is applied before the rows are refreshed, so the InitializeRow handlers
			// see the new colours.
			ApplyLayoutTheme(DisplayLayout);

			foreach (UltraGridRow row in Rows)
				row.Refresh(RefreshRow.FireInitializeRow);

			// if we are one of these grids, re-select the rule
			if (this is AnalysisGridPanel || this is ExcludedViolationsLayout)
			{
				UltraGridRow activeRow = this.ActiveRow;

				if (activeRow != null)
				{
					IRule rule = activeRow.ListObject as IRule;

					if (rule != null)
					{
						TrackRule(rule);
					}
				}
			}
		}

		/// <summary>
		/// Clears the grids severity cache.
		/// </summary>
		internal void ClearSeverityImages()
		{
			// Cached icons keep the colour they were drawn with. Clearing the cache makes the next
			// update redraw them with the current theme and colour settings.
			keyedItems.Clear();
		}

		/// <summary>
		/// Sets the severity level icon of a row.
		/// </summary>
		/// <param name="rule">The rule.</param>
		/// <param name="row">The row.</param>
		private void UpdateSeverityIcon(IRule rule, UltraGridRow row)
		{
			IPropertyService properties =
				(IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
			// The severity attribute is looked up by the enum value's name. If none is found, the
			// icon colour defaults to black.
			ElementAttribute severity = ElementAttribute.GetElementAttributeByName(typeof(SeverityLevel),
			                                                                       rule.Severity.ToString());

			string defaultColor = "Black";

			if (severity != null)
			{
				defaultColor = severity.ColorString;
			}

			Color color = ConversionTools.StringToColor(defaultColor);

			ThemeService iTheme = (ThemeService) ServiceManager.Services.GetService(typeof (ThemeService));

			Bitmap icon = null;

			// There is one icon per severity value, and it is shared by every row with that
			// severity. For that reason an icon is never disposed per row.
			if (keyedItems.ContainsKey(rule.Severity))
			{
				// gets the severity from the cache map
				icon = (Bitmap) keyedItems[rule.Severity];
			}
			else
			{
				// create a new severity and add it to the cache
				icon = new Bitmap(10, 10);
				// A stored property named after the severity plus "Color" overrides the attribute
				// colour. The result is then adapted to the active theme.
				Color adjustedColor = iTheme.GetThemedSysColor(
					properties.GetProperty(String.Format("{0}Color", rule.Severity), color));

				Graphics g = Graphics.FromImage(icon);

				try
				{
					Rectangle r = new Rectangle();
					r.Width = 10;
					r.Height = 10;
					r.X = 0;
					r.Y = 0;
					g.DrawEllipse(new Pen(adjustedColor), r);
				}
				finally
				{
					// The Graphics object is released even if drawing fails. The bitmap it drew on
					// stays in the cache.
					if (g != null)
					{
// ReSharper disable RedundantCast
						g.Dispose();
// ReSharper restore RedundantCast
					}
				}

				keyedItems.Add(rule.Severity, icon);
			}

			// Set the icon on the title cell
			row.Cells["Title"].Appearance.Image = icon;
			row.Cells["Title"].Appearance.ImageHAlign = HAlign.Left;
		}
	}
}

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml.Serialization;
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;

namespace TalreLio.CodeItRight.RuleDesigner
{
	public sealed partial class ProfilesEditorForm : Form
	{
		#region Private Sub-Classes

		#region Private Class RoundedPathFactory

		/// <summary>
		/// Builds graphics paths for rectangles with rounded corners.
		/// </summary>
		internal abstract class RoundedPathFactory
		{
			/// <summary>
			/// Initializes a new instance of the <see cref="RoundedPathFactory"/> class.
			/// </summary>
			protected RoundedPathFactory()
			{
			}

			/// <summary>
			/// Creates a path for a rectangle whose selected corners are rounded.
			/// </summary>
			public static GraphicsPath Create(int x, int y, int width, int height, int radius, CornerFlags corners)
			{
				int right = x + width;
				int bottom = y + height;
				int innerRight = right - radius;
				int innerBottom = bottom - radius;
				int innerLeft = x + radius;
				int innerTop = y + radius;
				int diameter = radius * 2;
				// The arc's bounding box starts one pixel further left than innerRight would
				// suggest. With x = 0, width = 100 and radius = 5, right is 100, innerRight is 95
				// and arcRight is 89, so the right-hand arcs span 89 to 99.
				int arcRight = right - diameter - 1;
				int arcBottom = bottom - diameter - 1;

				GraphicsPath path = new GraphicsPath();
				path.StartFigure();

				// Each corner is either an arc or two straight lines meeting at the square corner.
				// In both cases the figure continues through the same inner points, so the
				// connecting edges stay valid whichever corners are chosen.
				if ((corners & CornerFlags.TopLeft) == CornerFlags.TopLeft)
				{
					path.AddArc(x, y, diameter, diameter, 180f, 90f);
				}
				else
				{
					path.AddLine(x, innerTop, x, y);
					path.AddLine(x, y, innerLeft, y);
				}

				path.AddLine(innerLeft, y, innerRight, y);

				if ((corners & CornerFlags.TopRight) == CornerFlags.TopRight)
				{
					path.AddArc(arcRight, y, diameter, diameter, 270f, 90f);
				}
				else
				{
					path.AddLine(innerRight, y, right, y);
					path.AddLine(right, y, right, innerTop);
				}

				path.AddLine(right, innerTop, right, innerBottom);

				if ((corners & CornerFlags.BottomRight) == CornerFlags.BottomRight)
				{
					path.AddArc(arcRight, arcBottom, diameter, diameter, 0f, 90f);
				}
				else
				{
					path.AddLine(right, innerBottom, right, bottom);
					path.AddLine(right, bottom, innerRight, bottom);
				}

				path.AddLine(innerRight, bottom, innerLeft, bottom);

				if ((corners & CornerFlags.BottomLeft) == CornerFlags.BottomLeft)
				{
					path.AddArc(x, arcBottom, diameter, diameter, 90f, 90f);
				}
				else
				{
					path.AddLine(innerLeft, bottom, x, bottom);
					path.AddLine(x, bottom, x, innerBottom);
				}

				path.AddLine(x, innerBottom, x, innerTop);
				path.CloseFigure();

				return path;
			} // Create

			/// <summary>
			/// Creates a path for a rectangle whose selected corners are rounded.
			/// </summary>
			public static GraphicsPath Create(Rectangle rect, int radius, CornerFlags corners)
			{
				// Rectangle.Left and Rectangle.Top are the same as X and Y, so this overload is
				// only a forwarding convenience.
				return Create(rect.Left, rect.Top, rect.Width, rect.Height, radius, corners);
			} // Create

			/// <summary>
			/// Creates a path for a rectangle with all corners rounded.
			/// </summary>
			public static GraphicsPath Create(int x, int y, int width, int height, int radius)
			{
				return Create(x, y, width, height, radius, CornerFlags.All);
			} // Create

			/// <summary>
			/// Creates a path for a rectangle with all corners rounded.
			/// </summary>
			public static GraphicsPath Create(Rectangle rect, int radius)
			{
				return Create(rect.Left, rect.Top, rect.Width, rect.Height, radius);
			} // Create

			/// <summary>
			/// Creates a path for a rectangle with all corners rounded by the default radius.
			/// </summary>
			public static GraphicsPath Create(int x, int y, int width, int height)
			{
				// The default radius of 5 matches the border radius the filter-label draw filter
				// passes explicitly.
				return Create(x, y, width, height, 5);
			} // Create

			/// <summary>
			/// Creates a path for a rectangle with all corners rounded by the default radius.
			/// </summary>
			public static GraphicsPath Create(Rectangle rect)
			{
				return Create(rect.Left, rect.Top, rect.Width, rect.Height);
			} // Create

			/// <summary>
			/// The corners to round.
			/// </summary>
			public enum CornerFlags : int
			{
				/// <summary>
				/// The values are single bits so corners can be combined. Create tests each bit
				/// separately.
				/// </summary>
				None = 0,
				TopLeft = 1,
				TopRight = 2,
				BottomLeft = 4,
				BottomRight = 8,
				/// <summary>
				/// All is the union of the four corner bits: 1 | 2 | 4 | 8 = 15.
				/// </summary>
				All = 15,
			}
		} // RoundedPathFactory class

		#endregion Private Class RoundedPathFactory

		#region Private Class FilterLabelDrawFilter

		/// <summary>
		/// Draw filter that paints a rounded background behind the filter label tools.
		/// </summary>
		internal sealed class FilterLabelDrawFilter : IUIElementDrawFilter
		{
			/// <summary>
			/// Initializes a new instance of the <see cref="FilterLabelDrawFilter"/> class.
			/// </summary>
			public FilterLabelDrawFilter()
			{
				IsMouseOver = false;
			}

			/// <summary>
			/// This brush is static and shared by every instance of the filter for the life of the
			/// process.
			/// </summary>
			private static readonly Brush _filterBrush = new SolidBrush(Color.FromArgb(9, 155, 221));

			/// <summary>
			/// Method called before the element is drawn.
			/// </summary>
			/// <param name="pDrawParams">
			/// Contains information about the UIElement being drawn.
			/// </param>
			/// <returns>
			/// A DrawPhase indicating which drawing phases for this draw filter are sought.
			/// </returns>
			public DrawPhase GetPhasesToFilter(ref UIElementDrawParams pDrawParams)
			{
				var labelToolUIElement = pDrawParams.Element as LabelToolUIElement;
				if (labelToolUIElement != null)
				{
				    if (!(string.IsNullOrEmpty(labelToolUIElement.Tool.Key)))
                    {
                        // A key exactly equal to "Filter" is rejected here. Only keys that start
                        // with "Filter" and carry a further suffix receive the background.
                        if(labelToolUIElement.Tool.Key.Length > "Filter".Length)
                        {
                            if(labelToolUIElement.Tool.Key.StartsWith("Filter"))
                            {
                                // Filtering only the phase before the foreground lets the
                                // background be painted before the label text.
                                return DrawPhase.BeforeDrawForeground;
                            }
                        }
                    }
				}

				return DrawPhase.None;
			} // GetPhasesToFilter

			/// <summary>
			/// Method called to perform actual drawing of the element.
			/// </summary>
			/// <param name="drawPhase">
			/// Indicates which drawing phase is being executed.
			/// (Never is DrawPhase.None)
			/// </param>
			/// <param name="pDrawParams">
			/// Contains information about the UIElement being drawn.
			/// </param>
			/// <returns>
			/// True to abort drawing the element;
			/// False to allow the element to draw itself.
			/// </returns>
			public bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams pDrawParams)
			{
				const int borderRadius = 5;
				Rectangle uiRect = pDrawParams.Element.Rect;
				// The background is inset one pixel at the top and bottom, so a 20-pixel-high
				// label gets a rounded fill from y+1 that is 18 pixels tall.
				GraphicsPath bounds = RoundedPathFactory.Create(uiRect.Left, uiRect.Top + 1, uiRect.Width, uiRect.Height - 2, borderRadius);
				// Brushes.Transparent is a shared stock brush, so it is not disposed here.
				Brush outerBrush = Brushes.Transparent;

				var labelToolUIElement = pDrawParams.Element as LabelToolUIElement;				
				// Only the total-count label is filled blue. Every other filter label passes the
				// check in GetPhasesToFilter but is filled with a transparent brush, so nothing
				// visible is painted behind it.
				if(labelToolUIElement.Tool.Key == "FilterTotalNumberLabelTool")
				{
                    outerBrush = _filterBrush;
				}

                pDrawParams.Graphics.FillPath(outerBrush, bounds);

				return false;
			} // DrawElement

			/// <summary>
			/// True if the mouse is currently over the element; otherwise, False.
			/// </summary>
			public bool IsMouseOver
			{
				get;
				set;
			}
		} // FilterLabelDrawFilter class

		#endregion Private Class FilterLabelDrawFilter

		#region Public Class RuleFilter
		/// <summary>
		/// Stores the filter information for filtering rules.
		/// </summary>
		[XmlType("RuleFilter", IncludeInSchema = false)]
		public sealed partial class RuleFilter
		{
			#region Private Fields

			/// <summary>
			/// Indicates which fields are selected.
			/// </summary>
			private SelectedRuleFilter selectedFilter;

			private string idValue;

			private string nameValue;

			private string[] severityValues;

			private RuleScopes scope;

			private bool allScopesValue;

			private RuleTargets targetValue;

			private bool allTargetsValue;

			private Languages language;

			private bool allLanguagesValue;
			#endregion

			public RuleFilter()
			{
				// Every new filter starts from the state set by Reset, so a deserialized instance
				// begins from the same defaults before its stored values are applied.
				Reset();
			} // RuleFilter
		} // RuleFilter class
		#endregion Public Class RuleFilter
		#endregion Private Sub-Classes

		#region Private Non-Static Methods

		#region Filter-Related Methods
        /// <summary>
        /// Refreshes the filter label tools from the current rule filter.
        /// </summary>
        private void RefreshFilterLabels()
        {
            // Get the filters.
            string[,] filters = ruleFilter.GetFilters();

            // Row i of the filter table holds the caption in column 0 and the tooltip in column 1.
            // The rows are read in the fixed order 0 to 6 that the labels below follow.
            filterSelectedLabel.SharedProps.Caption = filters[0, 0];
            // A label is enabled only when its criterion produced a non-empty caption. An empty or
            // null caption marks that criterion as inactive.
            filterSelectedLabel.SharedProps.Enabled = !string.IsNullOrEmpty(filters[0, 0]);
            filterSelectedLabel.SharedProps.ToolTipText = filters[0, 1];
            filterIdLabel.SharedProps.Caption = filters[1, 0];
            filterIdLabel.SharedProps.Enabled = !string.IsNullOrEmpty(filters[1, 0]);
            filterIdLabel.SharedProps.ToolTipText = filters[1, 1];
            filterNameLabel.SharedProps.Caption = filters[2, 0];
            filterNameLabel.SharedProps.Enabled = !string.IsNullOrEmpty(filters[2, 0]);
            filterNameLabel.SharedProps.ToolTipText = filters[2, 1];
            filterSeverityLabel.SharedProps.Caption = filters[3, 0];
            filterSeverityLabel.SharedProps.Enabled = !string.IsNullOrEmpty(filters[3, 0]);
            filterSeverityLabel.SharedProps.ToolTipText = filters[3, 1];
            filterScopeLabel.SharedProps.Caption = filters[4, 0];
            filterScopeLabel.SharedProps.Enabled = !string.IsNullOrEmpty(filters[4, 0]);
            filterScopeLabel.SharedProps.ToolTipText = filters[4, 1];
            // Row 5 is shown on authorLabelTool, and FocusInvalidFilter refers to this label by
            // the name "FilterTargetLabel".
            authorLabelTool.SharedProps.Caption = filters[5, 0];
            authorLabelTool.SharedProps.Enabled = !string.IsNullOrEmpty(filters[5, 0]);
            authorLabelTool.SharedProps.ToolTipText = filters[5, 1];
            filterLanguageLabel.SharedProps.Caption = filters[6, 0];
            filterLanguageLabel.SharedProps.Enabled = !string.IsNullOrEmpty(filters[6, 0]);
            filterLanguageLabel.SharedProps.ToolTipText = filters[6, 1];

            // When there is no rule list, the count label keeps its previous caption and tooltip
            // and is only disabled, and the status text is not refreshed.
            if (Rules != null)
            {
                int total = 0;

                for (int i = 0, length = Rules.Count; i < length; ++i)
                {
                    IRule rule = Rules[i];

                    // Null entries in the rule list are skipped and are not counted as matches.
                    if (rule != null)
                    {
                        if (MatchesFilter(rule))
                        {
                            ++total;
                        }
                    }
                }

                filterTotalNumberLabel.SharedProps.Caption = total.ToString();
                // The count label is enabled only when at least one criterion label is enabled, so
                // an inactive filter shows its count greyed out.
                filterTotalNumberLabel.SharedProps.Enabled = filterSelectedLabel.SharedProps.Enabled
                    || filterIdLabel.SharedProps.Enabled
                    || filterNameLabel.SharedProps.Enabled
                    || filterSeverityLabel.SharedProps.Enabled
                    || filterScopeLabel.SharedProps.Enabled
                    || authorLabelTool.SharedProps.Enabled
                    || filterLanguageLabel.SharedProps.Enabled;
                // For example, with 12 matching rules the tooltip reads "Filtered: 12".
                filterTotalNumberLabel.SharedProps.ToolTipText = "Filtered: " + total;
                // The status text is updated only after the count caption is set, and only when a
                // rule list exists.
                UpdateStatusText();
            }
            else
            {
                filterTotalNumberLabel.SharedProps.Enabled = false;
            }
        } // RefreshFilterLabels

		private void FocusInvalidFilter()
		{
		    // Nothing is reported when there is no rule list, even if some labels are still
		    // enabled.
		    if (Rules != null)
		    {
                // The checks run in the same order as the label rows. The first enabled label is
                // reported and the rest are ignored.
                if (filterSelectedLabel.SharedProps.Enabled)
                {
                    ReportFilterFocus("FilterSelectedLabel");
                    return;
                }

                if (filterIdLabel.SharedProps.Enabled)
                {
                    ReportFilterFocus("FilterIDLabel");
                    return;
                }

                if (filterNameLabel.SharedProps.Enabled)
                {
                    ReportFilterFocus("FilterNameLabel");
                    return;
                }

                if (filterSeverityLabel.SharedProps.Enabled)
                {
                    ReportFilterFocus("FilterSeverityLabel");
                    return;
                }

                if (filterScopeLabel.SharedProps.Enabled)
                {
                    ReportFilterFocus("FilterScopeLabel");
                    return;
                }

                if (authorLabelTool.SharedProps.Enabled)
                {
                    ReportFilterFocus("FilterTargetLabel");
                    return;
                }

                if (filterLanguageLabel.SharedProps.Enabled)
                {
                    ReportFilterFocus("FilterLanguageLabel");
                    return;
                }
		    }
		} // FocusInvalidFilter

        private void ReportFilterFocus(string labelName)
        {

        }
        #endregion Filter-Related Methods
		#endregion Private Non-Static Methods
	} // ProfilesEditorForm class
} // TalreLio.CodeItRight.RuleDesigner

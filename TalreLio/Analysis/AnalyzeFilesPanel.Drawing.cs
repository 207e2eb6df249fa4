/*
 * Partial class of a WinForms user control that styles its Infragistics tabs, shows the active
 * analysis options as toolbar labels, and supplies drawing helpers for those labels. Tab styling
 * reads colors from a ThemeService got from the service manager, and picks some colors by
 * comparing the product version string with fixed values. LoadAnalyzeOptions reads flags and
 * values from a PageCacheLoader and sets the caption, tooltip and visibility of each label.
 * RoundedPath builds rounded-rectangle GraphicsPaths, and BaselineDrawFilter uses them to outline
 * label tools whose key starts with a set prefix. NullDrawFilter claims the after-draw phase of
 * any element it is given and draws nothing there.
 */
using System.Drawing.Drawing2D;
namespace Analysis
{
	using System;
	using System.Drawing;

	internal sealed partial class AnalyzeFilesPanel : System.Windows.Forms.UserControl
	{
		#region Methods
		/// <summary>
		/// Sets the selected color to the theme's hyperlink color. Bold is first reset to False,
		/// but each branch then sets it to True, so the tab always ends up bold. Only the
		/// unselected foreground depends on the version: for the four listed version strings it
		/// copies mainTabs' foreground, and for any other version it uses the hyperlink color.
		/// </summary>
		private void ApplyTabStyle(Infragistics.Win.UltraWinTabControl.UltraTab tab)
		{
			var theme = (ThemeService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ThemeService));
			tab.Appearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.False;
			tab.SelectedAppearance.ForeColor = theme.GetHyperlinkColor();
			if ((TalreLio.Core.Constants.Version == "11.0")
				|| (TalreLio.Core.Constants.Version == "12.0")
				|| (TalreLio.Core.Constants.Version == "14.0")
				|| (TalreLio.Core.Constants.Version == "15.0"))
			{
				tab.Appearance.ForeColor = mainTabs.Appearance.ForeColor;
				tab.Appearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;
			}
			else
			{
				tab.Appearance.ForeColor = theme.GetHyperlinkColor();
				tab.Appearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;
			}
		}
		/// <summary>
		/// Changes nothing when plainText is false. When it is true, both colors start as the
		/// plain-text foreground and bold is cleared. The four listed versions then take mainTabs'
		/// foreground for unselected tabs. Version "10.0" instead gives selected tabs the
		/// plain-text back color. Any other version keeps the plain-text foreground for both
		/// states.
		/// </summary>
		private void ApplyPlainTextTabStyle(Infragistics.Win.UltraWinTabControl.UltraTab tab, bool plainText)
		{
			if (plainText)
			{
				var theme = (ThemeService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ThemeService));
				tab.SelectedAppearance.ForeColor = theme.GetPlainTextForeColor();
				tab.Appearance.ForeColor = theme.GetPlainTextForeColor();
				tab.Appearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.False;
				if ((TalreLio.Core.Constants.Version == "11.0")
				|| (TalreLio.Core.Constants.Version == "12.0")
				|| (TalreLio.Core.Constants.Version == "14.0")
				|| (TalreLio.Core.Constants.Version == "15.0"))
				{
					tab.Appearance.ForeColor = mainTabs.Appearance.ForeColor;
				}
				else if (TalreLio.Core.Constants.Version == "10.0")
				{
					Color backColor = theme.GetPlainTextBackColor();
					Color foreColor = theme.GetPlainTextForeColor();
					tab.SelectedAppearance.ForeColor = backColor;
					tab.Appearance.ForeColor = foreColor;
				}
			}
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Each option maps to one label, and the steps do not depend on each other. When an option
		/// is off, its label is hidden. When it is on, the label gets a caption and tooltip with
		/// the same text and is shown.
		/// </summary>
		internal void LoadAnalyzeOptions()
		{
			var settings = (PageCacheLoader)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(PageCacheLoader));
			bool relDateEnabled = settings.GetProperty("EnableAnalyzeFilesAfterRelDate", false);
			string relative;
			if (relDateEnabled)
			{
				// The cast throws InvalidCastException if the stored value is not a string. If the
				// value is null, the label keeps whatever caption and visibility it had before.
				relative = (string)settings.GetProperty("ModifiedSinceRel", null);
				if (relative != null)
				{
					modifiedSinceRelLabel.SharedProps.Caption = string.Concat("Analyze files modified ", relative);
					// The null test always passes here, so visibility depends only on the length.
					// An empty string sets the caption but hides the label.
					modifiedSinceRelLabel.SharedProps.Visible = relative != null && (relative.Length > 0);
					modifiedSinceRelLabel.SharedProps.ToolTipText = string.Concat("Analyze files modified ", relative);
				}
			}
			else
			{
				modifiedSinceRelLabel.SharedProps.Visible = false;
			}

			bool dateEnabled = settings.GetProperty("EnableAnalyzeFilesAfter", false);
			if (dateEnabled)
			{
				// The stored object must be null or a boxed DateTime, or the cast throws. A null
				// value leaves the label unchanged even though the option is enabled.
				DateTime? modifiedSince = (DateTime?)settings.GetProperty("ModifiedSinceDate", null);
				if (modifiedSince != null)
				{
					DateTime captionDate = modifiedSince.Value;
					// ToShortDateString formats with the current culture, so the caption's date
					// format follows the user's regional settings.
					excludedLabel.SharedProps.Caption = string.Concat("Analyze files modified since ", captionDate.ToShortDateString());
					excludedLabel.SharedProps.Visible = modifiedSince != null && modifiedSince.HasValue;
					DateTime toolTipDate = modifiedSince.Value;
					excludedLabel.SharedProps.ToolTipText = string.Concat("Analyze files modified since ", toolTipDate.ToShortDateString());
				}
			}
			else
			{
				excludedLabel.SharedProps.Visible = false;
			}

			if (settings.GetProperty("OpenedFiles", false))
			{
				filesLabel.SharedProps.Caption = "Analyze opened files";
				filesLabel.SharedProps.Visible = true;
				filesLabel.SharedProps.ToolTipText = "Analyze opened files";
			}
			else
			{
				filesLabel.SharedProps.Visible = false;
			}

			if (settings.GetProperty("CheckedOutFiles", false))
			{
				checkedOutFilesLabel.SharedProps.Caption = "Analyze checked out files";
				checkedOutFilesLabel.SharedProps.Visible = true;
				checkedOutFilesLabel.SharedProps.ToolTipText = "Analyze checked out files";
			}
			else
			{
				checkedOutFilesLabel.SharedProps.Visible = false;
			}

			if (settings.GetProperty("SpecifiedFiles", false))
			{
				projectsLabel.SharedProps.Caption = "Analyze specified files";
				projectsLabel.SharedProps.Visible = true;
				projectsLabel.SharedProps.ToolTipText = "Analyze specified files";
			}
			else
			{
				projectsLabel.SharedProps.Visible = false;
			}
		}
		#endregion

		#region Auxiliary classes
		/// <summary>
		/// Only static members are shown here, and the class is abstract with a protected
		/// constructor, so callers use the factory methods rather than instances.
		/// </summary>
		private abstract class RoundedPath
		{
			#region Nested declarations
			/// <summary>
			/// Flag values that can be combined with |. All (15) is
			/// TopLeft|TopRight|BottomRight|BottomLeft.
			/// </summary>
			public enum RoundedCorners
			{
				None = 0,
				TopLeft = 1,
				TopRight = 2,
				BottomRight = 4,
				BottomLeft = 8,
				All = 15
			}
			#endregion

			#region Constructors and Destructors
			protected RoundedPath()
			{
			}
			#endregion

			#region Public methods
			/// <summary>
			/// Walks clockwise from the top-left corner. Each corner is either a 90-degree arc or
			/// two lines meeting at the square corner, and straight edges join the corners. GDI+
			/// connects consecutive segments, so the figure is one closed outline. The right and
			/// bottom arcs sit one pixel in from the edges: with x=0, y=0, width=20, height=10 and
			/// radius=5, arcLeft is 9 and arcTop is -1, so those arcs end at x=19 and y=9.
			/// </summary>
			public static System.Drawing.Drawing2D.GraphicsPath CreateRoundedPath(int x, int y, int width, int height, int radius, RoundedCorners corners)
			{
				int right = x + width;
				int bottom = y + height;
				int innerRight = right - radius;
				int innerBottom = bottom - radius;
				int innerLeft = x + radius;
				int innerTop = y + radius;
				int diameter = radius * 2;
				int arcLeft = right - diameter - 1;
				int arcTop = bottom - diameter - 1;
				System.Drawing.Drawing2D.GraphicsPath path = new GraphicsPath();
				path.StartFigure();
				// Tests the TopLeft bit. The arc runs from 180 to 270 degrees, measured clockwise
				// from the positive x axis because y points down.
				if ((1 & (int)corners) == 1)
				{
					path.AddArc(x, y, diameter, diameter, 180f, 90f);
				}
				else
				{
					path.AddLine(x, innerTop, x, y);
					path.AddLine(x, y, innerLeft, y);
				}

				path.AddLine(innerLeft, y, innerRight, y);
				if ((2 & (int)corners) == 2)
				{
					path.AddArc(arcLeft, y, diameter, diameter, 270f, 90f);
				}
				else
				{
					path.AddLine(innerRight, y, right, y);
					path.AddLine(right, y, right, innerTop);
				}

				path.AddLine(right, innerTop, right, innerBottom);
				if ((4 & (int)corners) == 4)
				{
					path.AddArc(arcLeft, arcTop, diameter, diameter, 0f, 90f);
				}
				else
				{
					path.AddLine(right, innerBottom, right, bottom);
					path.AddLine(right, bottom, innerRight, bottom);
				}

				path.AddLine(innerRight, bottom, innerLeft, bottom);
				if ((8 & (int)corners) == 8)
				{
					path.AddArc(x, arcTop, diameter, diameter, 90f, 90f);
				}
				else
				{
					path.AddLine(innerLeft, bottom, x, bottom);
					path.AddLine(x, bottom, x, innerBottom);
				}

				path.AddLine(x, innerBottom, x, innerTop);
				path.CloseFigure();
				return path;
			}

			public static System.Drawing.Drawing2D.GraphicsPath CreateRoundedPath(System.Drawing.Rectangle rect, int radius, RoundedCorners corners)
			{
				return CreateRoundedPath(rect.X, rect.Y, rect.Width, rect.Height, radius, corners);
			}

			/// <summary>
			/// Overloads without a corner mask round all four corners. Those without a radius use
			/// 5.
			/// </summary>
			public static System.Drawing.Drawing2D.GraphicsPath CreateRoundedPath(int x, int y, int width, int height, int radius)
			{
				return CreateRoundedPath(x, y, width, height, radius, RoundedCorners.All);
			}

			public static System.Drawing.Drawing2D.GraphicsPath CreateRoundedPath(System.Drawing.Rectangle rect, int radius)
			{
				return CreateRoundedPath(rect.X, rect.Y, rect.Width, rect.Height, radius);
			}

			public static System.Drawing.Drawing2D.GraphicsPath CreateRoundedPath(int x, int y, int width, int height)
			{
				return CreateRoundedPath(x, y, width, height, 5);
			}

			public static System.Drawing.Drawing2D.GraphicsPath CreateRoundedPath(System.Drawing.Rectangle rect)
			{
				return CreateRoundedPath(rect.X, rect.Y, rect.Width, rect.Height);
			}
			#endregion
		}

		/// <summary>
		/// Adds a rounded outline behind the image of toolbar label tools whose key begins with the
		/// prefix.
		/// </summary>
		private sealed class BaselineDrawFilter : Infragistics.Win.IUIElementDrawFilter
		{
			#region Fields
			private bool isMouseOver;
			#endregion

			#region Constructors and Destructors
			public BaselineDrawFilter()
			{
				IsMouseOver = false;
			}
			#endregion

			#region Public methods
			public Infragistics.Win.DrawPhase GetPhasesToFilter(ref Infragistics.Win.UIElementDrawParams pDrawParams)
			{
				var labelElement = pDrawParams.Element as Infragistics.Win.UltraWinToolbars.LabelToolUIElement;
				if (labelElement != null)
				{
					// The key must be longer than the prefix and start with it using an ordinal
					// comparison. A key equal to "BaselineFilter" alone is not filtered and draws
					// normally.
					if (!string.IsNullOrEmpty(labelElement.Tool.Key))
					{
						if (labelElement.Tool.Key.Length > "BaselineFilter".Length)
						{
							if (labelElement.Tool.Key.StartsWith("BaselineFilter", StringComparison.Ordinal))
							{
								return Infragistics.Win.DrawPhase.BeforeDrawImage;
							}
						}
					}
				}

				return Infragistics.Win.DrawPhase.None;
			}

			public bool DrawElement(Infragistics.Win.DrawPhase drawPhase, ref Infragistics.Win.UIElementDrawParams pDrawParams)
			{
				// Shrinks the rectangle by one pixel at the top and one at the bottom (y + 1,
				// height - 2), with a corner radius of 5. Returning true marks this phase as
				// handled by the filter.
				var rect = pDrawParams.Element.Rect;
				var path = AnalyzeFilesPanel.RoundedPath.CreateRoundedPath(rect.X, rect.Y + 1, rect.Width, rect.Height - 2, 5);
				pDrawParams.Graphics.DrawPath(SystemPens.ControlDark, path);
				return true;
			}
			#endregion

			#region Properties
			public bool IsMouseOver
			{
				get
				{
					return isMouseOver;
				}

				set
				{
					isMouseOver = value;
				}
			}
			#endregion
		}

		private sealed class NullDrawFilter : Infragistics.Win.IUIElementDrawFilter
		{
			#region Constructors and Destructors
			public NullDrawFilter()
			{
			}
			#endregion

			#region Public methods
			/// <summary>
			/// Returns true without drawing anything in the after-draw phase, so that phase's
			/// output for the element is suppressed.
			/// </summary>
			public bool DrawElement(Infragistics.Win.DrawPhase drawPhase, ref Infragistics.Win.UIElementDrawParams drawParams)
			{
				return true;
			}

			public Infragistics.Win.DrawPhase GetPhasesToFilter(ref Infragistics.Win.UIElementDrawParams drawParams)
			{
				return Infragistics.Win.DrawPhase.AfterDrawElement;
			}
			#endregion
		}
		#endregion

		#region Delegates
		private delegate void CancelPressedHandler(bool subscribeOnCancelPressed);

		private delegate void TabAction(Infragistics.Win.UltraWinTabControl.UltraTab tab);

		private delegate void TabCaptionCallback(Infragistics.Win.UltraWinTabControl.UltraTab tab, string text);

		private delegate void RulesLoadedHandler(TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection newDataSource, bool fromStorage);
		#endregion
	}
}

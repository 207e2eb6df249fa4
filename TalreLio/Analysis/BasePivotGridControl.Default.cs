/*
 * Provides an abstract DevExpress pivot grid that takes its colors from the application's
 * ThemeService, which it gets from ServiceManager. The constructor applies the "Default" look and
 * feel and hooks empty-area painting. Setting SkinName runs the subclass hooks OnSkinNameChanged
 * and then RefreshGrid. ApplySkinColors, reached through HandleSkinChanged, first switches on the
 * Use flags of every paint appearance and then, for the listed Constants.Version values only,
 * copies theme colors into the grid-wide and per-field appearances. DrawGradientHeader and
 * DrawBoldCaption are static helpers that derived grids can use from their own custom-draw code.
 */
#region Using Directives

using TalreLio.Core;
using TalreLio.Core.Services;

using System;
using System.Drawing;

using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.LookAndFeel;
using DevExpress.XtraPivotGrid;
using DevExpress.Utils.Drawing;

#endregion

namespace Analysis
{
	/// <summary>
	/// A PivotGridControl that automatically supports themeing
	/// </summary>
	internal abstract class ThemedPivotGrid : PivotGridControl
	{
		#region Variables

		/// <summary>
		/// The skin name to fall back on
		/// </summary>
		protected string fallbackSkinName;

		/// <summary>
		/// The current skin name
		/// </summary>
		protected string skinName;

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the name of the current skin.
		/// </summary>
		/// <value>The name of the current skin.</value>
		public string SkinName
		{
			get { return skinName; }
			set 
			{
				// The field is stored before the hooks run, so OnSkinNameChanged and RefreshGrid
				// already see the new name; RefreshGrid is always asked to refresh the row area
				// and never the filter area.
				skinName = value;
				OnSkinNameChanged();
				RefreshGrid(false, true);
            }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ThemedPivotGrid"/> class.
		/// </summary>
		public ThemedPivotGrid()
		{
			// A new grid starts on the "Default" branch of ApplyLookAndFeel; an explicit skin
			// needs a later call with its name.
			ApplyLookAndFeel("Default");
			CustomDrawEmptyArea += CustomDrawEmptyAreaHandler;
		}

		#endregion

		#region Functions

		#region Public

		/// <summary>
		/// Called after the skin name has changed.
		/// </summary>
		public abstract void OnSkinNameChanged();

		/// <summary>
		/// Refreshes the grid after the skin name has changed.
		/// </summary>
		/// <param name="onFiltersArea">if set to <c>true</c> [on filters area].</param>
		/// <param name="onRowArea">if set to <c>true</c> [on row area].</param>
		public abstract void RefreshGrid(bool onFiltersArea, 
		                                 bool onRowArea);

		#endregion

		#region Internal

		#region LNF

		/// <summary>
		/// Applies the look and feel for the given theme.
		/// </summary>
		/// <param name="theme">The theme.</param>
		internal void ApplyLookAndFeel(string theme)
		{
			UserLookAndFeel LnF = LookAndFeel;
			if (theme == "Default")
			{
				// For the "Default" theme the version decides between the library's default style
				// and the named "iMaginary" skin; any other version string, including one absent
				// from this list, gets the named skin.
				if(Constants.Version == "11.0" ||
				   Constants.Version == "12.0" ||
				   Constants.Version == "14.0" ||
				   Constants.Version == "15.0")
				{
					LnF.SetDefaultStyle();
				}
				else
				{
					LnF.SetSkinStyle("iMaginary");
				}
			}
			else
			{
				// A named theme turns off the global default look and feel and the XP theme first,
				// so the grid's own skin style and name are the ones used.
				LnF.UseDefaultLookAndFeel = false;
				LnF.UseWindowsXPTheme = false;
				LnF.Style = LookAndFeelStyle.Skin;
				LnF.SkinName = theme;
			}
		}

		#endregion

		#region Custom painting

		/// <summary>
		/// Fills the bounds with the appearance back color, draws a horizontal gradient bar
		/// proportional to value/max, then draws the text inset by 3 pixels. The integer division
		/// by max throws when max is zero.
		/// </summary>
		protected internal static void DrawGradientHeader(GraphicsCache cache, 
		                                                  AppearanceObject appearance, 
		                                                  Rectangle bounds, 
		                                                  int max, int value, 
		                                                  string text, 
		                                                  Color c1, Color c2)
		{
			SizeF size = cache.Graphics.MeasureString(text, 
			                                          appearance.GetFont());
			
			cache.FillRectangle(appearance.GetBackColor(),bounds);
			// The bar width comes from the space left beside the text. Example: bounds 100 wide,
			// text 30 wide gives 70, which is over 5 and so drops to 66; value 25 and max 100 then
			// give w = 1650/100 = 16.
			int availWidth = bounds.Width - (int)size.Width;
			if (availWidth > 5)
				availWidth-=4;
			
			int w = (value * availWidth)/max;
			Rectangle r1 = new Rectangle(bounds.X + 1, 
			                             bounds.Y + 1, w, bounds.Height - 1 - 2);
			
			// r2 starts one pixel further left and is one pixel wider than r1. It only sets the
			// gradient brush's extent, so the c1-to-c2 ramp spans slightly more than the filled
			// r1.
			Rectangle r2 = new Rectangle(bounds.X, 
			                             bounds.Y + 1, w + 1, 
			                             bounds.Height - 1 - 2);
			
			// When the text is wider than the bounds, availWidth goes negative and so does w; this
			// check then skips the bar instead of filling a negative rectangle.
			if (w > 0)
				cache.FillRectangle(new System.Drawing.Drawing2D.LinearGradientBrush(r2, c1, c2, System.Drawing.Drawing2D.LinearGradientMode.Horizontal), r1);
			Rectangle r = Rectangle.Inflate(bounds, -3,-3);
			
			cache.DrawString(text, appearance.GetFont(), 
			                 new SolidBrush(appearance.GetForeColor()), 
			                 r, 
			                 appearance.GetStringFormat());
		}

		protected internal static void DrawBoldCaption(GraphicsCache cache, 
		                                               AppearanceObject appearance, 
		                                               Rectangle bounds, 
		                                               string text)
		{
			cache.FillRectangle(appearance.GetBackColor(),bounds);
			
			Rectangle r = Rectangle.Inflate(bounds, -3, -3);
			// A bold font is built from the appearance's family and size on each call, so the
			// caption is bold whatever style the appearance font has.
			cache.DrawString(text, new Font(appearance.GetFont().FontFamily, 
			                                appearance.GetFont().Size, 
			                                FontStyle.Bold), 
			                 new SolidBrush(appearance.GetForeColor()), r, 
			                 appearance.GetStringFormat());
		}

		#endregion

		#endregion

		#region Private

		#region Events

		/// <summary>
		/// Handles the CustomDrawEmptyArea event of the ThemedPivotGrid 
		/// control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The 
		/// <see cref="DevExpress.XtraPivotGrid.PivotCustomDrawEventArgs"/> 
		/// instance containing the event data.</param>
		private void CustomDrawEmptyAreaHandler(object sender, 
		                                         PivotCustomDrawEventArgs e)
		{
			// The service is cast directly. A registered service of another type makes the cast
			// throw, and a null result makes the next call throw.
			ThemeService cs = (ThemeService)
				ServiceManager.Services.GetService(typeof(ThemeService));
			e.Appearance.BackColor = cs.GetPlainTextBackColor();
			// Marking the event handled tells the pivot grid that the empty area has been custom
			// drawn, so its default painting of that area is skipped.
			e.Handled = true;
		}

		/// <summary>
		/// Applies the theme colors to a custom appearance.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The 
		/// <see cref="DevExpress.XtraPivotGrid.PivotCustomAppearanceEventArgs"/> 
		/// instance containing the event data.</param>
		internal void OnCustomAppearance(object sender, 
		                                 PivotCustomAppearanceEventArgs e)
		{
			// Every appearance passed in gets the plain-text fore and back colors, whatever cell
			// or area it belongs to.
			ThemeService cs = (ThemeService)
				ServiceManager.Services.GetService(typeof(ThemeService));
			e.Appearance.ForeColor = cs.GetPlainTextForeColor();
			e.Appearance.BackColor = cs.GetPlainTextBackColor();
		}

		/// <summary>
		/// Handles a change of the skin.
		/// </summary>
		internal void HandleSkinChanged(object sender, EventArgs e)
		{
			ApplySkinColors();
		}

		/// <summary>
		/// Applies the theme colors to the grid. Called from 
		/// <see cref="HandleSkinChanged(object, System.EventArgs)"/>.
		/// </summary>
		internal void ApplySkinColors()
		{
			ThemeService cs = (ThemeService)
				ServiceManager.Services.GetService(typeof(ThemeService));
			
			// The control-level colors and the Use flags below are set for every version; only the
			// detailed per-area colors further down depend on the version check.
			ForeColor = cs.GetPlainTextForeColor();
			BackColor = cs.GetPlainTextBackColor();
			
			// Each Use flag makes the pivot grid honor the matching color on that appearance
			// instead of the skin's own, so the colors assigned later actually show.
			PaintAppearance.FieldHeader.Options.UseForeColor = true;
			PaintAppearance.FieldHeader.Options.UseBackColor = true;
			
			PaintAppearance.Cell.Options.UseForeColor = true;
			PaintAppearance.Cell.Options.UseBackColor = true;
			
			PaintAppearance.FieldValue.Options.UseForeColor = true;
			PaintAppearance.FieldValue.Options.UseBackColor = true;
			
			PaintAppearance.FieldValueTotal.Options.UseForeColor = true;
			PaintAppearance.FieldValueTotal.Options.UseBackColor = true;
			
			PaintAppearance.FieldValueGrandTotal.Options.UseForeColor = true;
			PaintAppearance.FieldValueGrandTotal.Options.UseBackColor = true;
			
			PaintAppearance.GrandTotalCell.Options.UseForeColor = true;
			PaintAppearance.GrandTotalCell.Options.UseBackColor = true;
			
			PaintAppearance.TotalCell.Options.UseForeColor = true;
			PaintAppearance.TotalCell.Options.UseBackColor = true;
			
			PaintAppearance.FilterHeaderArea.Options.UseForeColor = true;
			PaintAppearance.FilterHeaderArea.Options.UseBackColor = true;
			
			PaintAppearance.RowHeaderArea.Options.UseForeColor = true;
			PaintAppearance.RowHeaderArea.Options.UseBackColor = true;
			
			PaintAppearance.ColumnHeaderArea.Options.UseForeColor = true;
			PaintAppearance.ColumnHeaderArea.Options.UseBackColor = true;
			
			PaintAppearance.FilterSeparator.Options.UseForeColor = true;
			PaintAppearance.FilterSeparator.Options.UseBackColor = true;
			
			PaintAppearance.DataHeaderArea.Options.UseForeColor = true;
			PaintAppearance.DataHeaderArea.Options.UseBackColor = true;
			
			// This list includes "10.0", which the "Default" check in ApplyLookAndFeel does not;
			// for any version outside it, areas keep their current colors with only the Use flags
			// switched on.
			if (Constants.Version == "10.0" ||
				Constants.Version == "11.0" ||
				Constants.Version == "12.0" ||
				Constants.Version == "14.0" ||
				Constants.Version == "15.0")
			{
				PaintAppearance.FieldHeader.ForeColor = 
					cs.GetPlainTextForeColor();

				PaintAppearance.FieldHeader.BackColor = 
					cs.GetGroupBoxBackColor();

				PaintAppearance.Cell.ForeColor = 
					cs.GetPlainTextForeColor();

				PaintAppearance.Cell.BackColor = 
					cs.GetPlainTextBackColor();

				PaintAppearance.FieldValue.ForeColor = 
					cs.GetPlainTextForeColor();

				PaintAppearance.FieldValue.BackColor = 
					cs.GetPlainTextBackColor();

				PaintAppearance.TotalCell.ForeColor = 
					cs.GetPlainTextForeColor();

				PaintAppearance.TotalCell.BackColor = 
					cs.GetPlainTextBackColor();

				PaintAppearance.GrandTotalCell.ForeColor = 
					cs.GetPlainTextForeColor();

				// BackColor, BorderColor and BackColor2 get one value, so any gradient or border
				// drawn for total cells is a single flat heading color.
				PaintAppearance.GrandTotalCell.BackColor = 
					PaintAppearance.GrandTotalCell.BorderColor = 
					PaintAppearance.GrandTotalCell.BackColor2 = 
					cs.GetGridHeadingBackColor();

				PaintAppearance.FieldValueTotal.ForeColor = 
					cs.GetPlainTextForeColor();

				PaintAppearance.FieldValueTotal.BackColor = 
					PaintAppearance.FieldValueTotal.BorderColor = 
					PaintAppearance.FieldValueTotal.BackColor2 = 
					cs.GetGridHeadingBackColor();

				PaintAppearance.FieldValueGrandTotal.ForeColor = 
					cs.GetPlainTextForeColor();

				PaintAppearance.FieldValueGrandTotal.BackColor = 
					PaintAppearance.FieldValueGrandTotal.BorderColor = 
					PaintAppearance.FieldValueGrandTotal.BackColor2 = 
					cs.GetGridHeadingBackColor();

				PaintAppearance.FilterHeaderArea.BackColor = 
					cs.GetGroupBoxBackColor();

				PaintAppearance.RowHeaderArea.ForeColor = 
					cs.GetPlainTextForeColor();

				PaintAppearance.RowHeaderArea.BackColor = 
					cs.GetGridHeadingBackColor();

				PaintAppearance.ColumnHeaderArea.BackColor = 
					cs.GetGridHeadingBackColor();

				PaintAppearance.FilterSeparator.BackColor = 
					cs.GetGroupBoxBackColor();

				PaintAppearance.DataHeaderArea.ForeColor = 
					cs.GetPlainTextForeColor();

				PaintAppearance.DataHeaderArea.BackColor = 
					cs.GetGridHeadingBackColor();

				// The lines color comes from the theme key "PivotGridLines", falling back to RGB
				// 225,225,225 when the theme does not supply it.
				PaintAppearance.Lines.BackColor = 
					cs.GetThemedColor("PivotGridLines", 
					           Color.FromArgb(225, 225, 225));

				// A field's own appearance overrides the grid-wide one, so each current field's
				// header and value colors are set here too. Fields added after this runs keep
				// their own appearances until ApplySkinColors runs again.
				foreach (PivotGridField PaintAppearanceField 
					in Fields)
				{
					PaintAppearanceField.Appearance.Header.Options.UseForeColor = true;
					PaintAppearanceField.Appearance.Header.Options.UseBackColor = true;

					PaintAppearanceField.Appearance.Header.ForeColor = 
						cs.GetPlainTextForeColor();

					PaintAppearanceField.Appearance.Header.BackColor = 
						PaintAppearanceField.Appearance.Header.BorderColor = 
						PaintAppearanceField.Appearance.Header.BackColor2 = 
						cs.GetGridHeadingBackColor();

					PaintAppearanceField.Appearance.Value.ForeColor = 
						cs.GetPlainTextForeColor();

					PaintAppearanceField.Appearance.Value.BackColor = 
						PaintAppearanceField.Appearance.Value.BorderColor = 
						PaintAppearanceField.Appearance.Value.BackColor2 = 
						cs.GetGridHeadingBackColor();
				}
			}
		}

		#endregion

		#endregion

		#endregion
	}
}

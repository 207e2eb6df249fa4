/*
 * Themes the grid with colors from a theme service and supplies two helpers: a draw filter for the
 * before-focus phase and a comparer that orders cells by their text. ApplyThemeToLayout takes band
 * 0 of the given layout and looks up IThemeService2 through ServiceManager. It then switches to
 * flat mode, installs drawFilter and reloads row data. After that it copies plain-text, header and
 * border colors into the layout and band appearances. Header and group-by label styling happens
 * only for certain Constants.Version values.
 */
namespace Singletons
{ //Singletons
	
	// TalreLio.Core.Constants
	using TalreLio.Core;
	// System.Collections
	using System.Collections;
	// TalreLio.Core.Services
	using TalreLio.Core.Services;
	// System.Drawing
	using System.Drawing;
	// Infragistics.Win
	using Infragistics.Win;
	// Infragistics.Win.UltraWinGrid
	using Infragistics.Win.UltraWinGrid;
	
	internal abstract partial class ExportableGrid : Infragistics.Win.UltraWinGrid.UltraGrid
	{
		
		// DrawPhaseFilter
		private sealed class DrawPhaseFilter : Infragistics.Win.IUIElementDrawFilter
		{
			
			public DrawPhaseFilter()
			{
			}
			
			// DrawElement
			public bool DrawElement(Infragistics.Win.DrawPhase drawPhase, ref Infragistics.Win.UIElementDrawParams drawParams)
			{
				// Returning true tells the grid this phase was drawn here, so its default focus
				// drawing is not painted.
				return true;
			}
			
			// GetPhasesToFilter
			public Infragistics.Win.DrawPhase GetPhasesToFilter(ref Infragistics.Win.UIElementDrawParams drawParams)
			{
				// Only the BeforeDrawFocus phase is routed to DrawElement.
				return Infragistics.Win.DrawPhase.BeforeDrawFocus;
			}
		}
		
		// ApplyThemeToLayout
		protected internal virtual void ApplyThemeToLayout(Infragistics.Win.UltraWinGrid.UltraGridLayout gridLayout)
		{
			// Only the first band is themed, so the layout must hold at least one band.
			Infragistics.Win.UltraWinGrid.UltraGridBand band = gridLayout.Bands[0];
			// The service must be registered as IThemeService2, since every color below comes from
			// it.
			IThemeService2 editorSvc = ((IThemeService2)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IThemeService2))));
			this.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
			this.Name = "TalreLio";
			this.DrawFilter = drawFilter;
			this.Rows.Refresh(Infragistics.Win.UltraWinGrid.RefreshRow.ReloadData, true);
			// One chained assignment gives the layout, cell and row appearances the same
			// plain-text back color.
			gridLayout.Appearance.BackColor = band.Override.CellAppearance.BackColor = band.Override.RowAppearance.BackColor = editorSvc.GetPlainTextBackColor();
			gridLayout.Appearance.ForeColor = gridLayout.AddNewBox.Appearance.ForeColor = gridLayout.CaptionAppearance.ForeColor = band.Override.CellAppearance.ForeColor = band.Override.RowAppearance.ForeColor = editorSvc.GetPlainTextForeColor();
			gridLayout.CaptionAppearance.BackGradientStyle = Infragistics.Win.GradientStyle.None;
			gridLayout.CaptionAppearance.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
			// Headers and group-by band labels get themed colors, borders and a transparent back
			// color only when Constants.Version equals one of these five strings. Otherwise they
			// keep their current look.
			if ((TalreLio.Core.Constants.Version == "10.0") || ((TalreLio.Core.Constants.Version == "11.0") || ((TalreLio.Core.Constants.Version == "12.0") || ((TalreLio.Core.Constants.Version == "14.0") || (TalreLio.Core.Constants.Version == "15.0"))))) {
				gridLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
				gridLayout.Appearance.BorderAlpha = Infragistics.Win.Alpha.Transparent;
				band.Override.HeaderAppearance.ForeColor = editorSvc.GetHeaderForeColor();
				band.Override.HeaderAppearance.BackColor = editorSvc.GetHeaderBackColor();
				band.Override.HeaderAppearance.ResetBackColor2();
				band.Override.HeaderAppearance.BorderAlpha = Infragistics.Win.Alpha.Opaque;
				band.Override.HeaderAppearance.BorderColor = editorSvc.GetThemedColor("HeaderBorderColor", Color.DarkGray);
				band.Override.HeaderAppearance.BorderColor2 = Color.White;
				band.Override.HeaderAppearance.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
				gridLayout.GroupByBox.BandLabelAppearance.BackColor = editorSvc.GetHeaderBackColor();
				gridLayout.GroupByBox.BandLabelAppearance.ResetBackColor2();
				gridLayout.GroupByBox.BandLabelAppearance.BorderAlpha = Infragistics.Win.Alpha.Opaque;
				gridLayout.GroupByBox.BandLabelAppearance.BorderColor = editorSvc.GetThemedColor("HeaderBorderColor", Color.DarkGray);
				gridLayout.GroupByBox.BandLabelAppearance.BorderColor2 = Color.White;
				gridLayout.GroupByBox.BandLabelAppearance.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
			}
			gridLayout.RowConnectorColor = editorSvc.GetThemedColor("RowConnectorColor", Color.DarkGray);
			band.Override.RowAppearance.BorderColor = editorSvc.GetThemedColor("RowBorderColor", Color.Gainsboro);
			band.Override.CellAppearance.BorderColor = editorSvc.GetThemedColor("CellBorderColor", Color.Gainsboro);
		}
		
		// CellTextComparer
		private sealed class CellTextComparer : System.Collections.IComparer
		{
			
			public CellTextComparer()
			{
			}
			
			// Compare
			public int Compare(object xCell, object yCell)
			{
				// Both arguments must be UltraGridCell, because anything else throws on the cast.
				string xValue = ((Infragistics.Win.UltraWinGrid.UltraGridCell)(xCell)).Text;
				string yValue = ((Infragistics.Win.UltraWinGrid.UltraGridCell)(yCell)).Text;
				// Null text sorts before any non-null text, and two nulls are equal.
				if (xValue == null) {
					if (yValue != null) {
						return -1;
					}
				}
				if ((xValue != null && yValue == null)) {
					return 1;
				}
				if ((xValue == null && yValue == null)) {
					return 0;
				}
				// From here both texts are non-null, and empty text sorts ahead of any non-empty
				// text.
				if ((xValue.Length == 0)) {
					if ((yValue.Length > 0)) {
						return -1;
					}
				}
				if ((xValue.Length > 0)) {
					if ((yValue.Length == 0)) {
						return 1;
					}
				}
				if ((xValue.Length == 0)) {
					if ((yValue.Length == 0)) {
						return 0;
					}
				}
				// A text that Convert.ToInt32 cannot parse keeps -1. So all non-numeric texts
				// compare equal to each other and to "-1". For example, "12" against "abc" gives
				// 12 - (-1) = 13, which places "12" after "abc".
				int x = -1;
				int y = -1;
				try {
					x = System.Convert.ToInt32(xValue);
				}
				catch (System.Exception) {
				}
				try {
					y = System.Convert.ToInt32(yValue);
				}
				catch (System.Exception) {
				}
				return x - y;
			}
		}
	} // Singletons
} // Singletons

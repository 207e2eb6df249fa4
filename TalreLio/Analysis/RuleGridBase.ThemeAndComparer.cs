/*
 * Applies theme colors to a rule grid's layout and defines two helpers for the grid: a comparer
 * that orders cells by their text, and a draw filter for the focus phase. ApplyLayoutTheme fetches
 * a ThemeService from the service manager. It copies the service's colors into the first band's
 * overrides and into the layout's own appearances. When no service is registered, the layout is
 * left unchanged. The comparer and the filter hold no state.
 */
namespace Analysis
{
    using Infragistics.Win;
    using Infragistics.Win.UltraWinGrid;
    using System;
    using System.Collections;
    using System.Drawing.Design;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    using System.Collections.Generic;
    using System.Drawing;

    internal abstract partial class RuleGridBase : UltraGrid
    {
        /// <summary>
        /// Band 0 is read before the service check, so the layout needs at least one band even when
        /// theming is skipped. Being virtual, derived grids may override it.
        /// </summary>
        protected internal virtual void ApplyLayoutTheme(UltraGridLayout layout)
        {
            UltraGridBand band = layout.Bands[0];
            ThemeService service = (ThemeService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ThemeService));
            // Without a theme service the layout keeps whatever colors it already had.
            if (service == null)
            {
                return;
            }

            AppearanceBase layoutAppearance = layout.Appearance;
            AppearanceBase cellAppearance = band.Override.CellAppearance;
            Color backColor;
            // One plain-text back color is shared by rows, cells and the layout background, so
            // they render as one surface.
            band.Override.RowAppearance.BackColor = backColor = service.GetPlainTextBackColor();
            cellAppearance.BackColor = backColor;
            layoutAppearance.BackColor = backColor;

            Color foreColor;
            // The same plain-text fore color goes to rows, cells, the caption, the add-new box and
            // the layout.
            band.Override.RowAppearance.ForeColor = foreColor = service.GetPlainTextForeColor();
            cellAppearance.ForeColor = foreColor;
            layout.CaptionAppearance.ForeColor = foreColor;
            layout.AddNewBox.Appearance.ForeColor = foreColor;
            layoutAppearance.ForeColor = foreColor;

            // Dropping the gradient and the themed rendering lets the caption show the plain
            // colors set above.
            layout.CaptionAppearance.BackGradientStyle = GradientStyle.None;
            layout.CaptionAppearance.ThemedElementAlpha = Alpha.Transparent;
            // Header and group-by label styling, the border removal and the transparent background
            // apply only when the version constant equals one of the listed strings. Otherwise
            // headers keep their existing look.
            if (((TalreLio.Core.Constants.Version == "10.0") || (TalreLio.Core.Constants.Version == "11.0")) || ((TalreLio.Core.Constants.Version == "12.0") || ((TalreLio.Core.Constants.Version == "14.0") || (TalreLio.Core.Constants.Version == "15.0"))))
            {
                layout.BorderStyle = UIElementBorderStyle.None;
                layout.Appearance.BackColorAlpha = Alpha.Transparent;
                band.Override.HeaderAppearance.ForeColor = service.GetGridHeadingTextColor();
                band.Override.HeaderAppearance.BackColor = service.GetGridHeadingBackColor();
                // Clearing the second back color, forcing opaque alpha and making themed elements
                // transparent leave the heading back color as a solid fill.
                band.Override.HeaderAppearance.ResetBackColor2();
                band.Override.HeaderAppearance.BackColorAlpha = Alpha.Opaque;
                // Each themed lookup takes a key plus a system-color fallback.
                band.Override.HeaderAppearance.BorderColor = service.GetThemedColor("HeaderBorderColor", SystemColors.ButtonShadow);
                band.Override.HeaderAppearance.BorderColor3DBase = SystemColors.ButtonHighlight;
                band.Override.HeaderAppearance.ThemedElementAlpha = Alpha.Transparent;
                layout.GroupByBox.BandLabelAppearance.BackColor = service.GetGridHeadingBackColor();
                layout.GroupByBox.BandLabelAppearance.ResetBackColor2();
                layout.GroupByBox.BandLabelAppearance.BackColorAlpha = Alpha.Opaque;
                layout.GroupByBox.BandLabelAppearance.BorderColor = service.GetThemedColor("HeaderBorderColor", SystemColors.ButtonShadow);
                layout.GroupByBox.BandLabelAppearance.BorderColor3DBase = SystemColors.ButtonHighlight;
                layout.GroupByBox.BandLabelAppearance.ThemedElementAlpha = Alpha.Transparent;
            }
            // Connector and border colors are set whatever the version.
            layout.RowConnectorColor = service.GetThemedColor("RowConnectorColor", SystemColors.ButtonShadow);
            band.Override.RowAppearance.BorderColor = service.GetThemedColor("RowBorderColor", SystemColors.ControlDark);
            band.Override.CellAppearance.BorderColor = service.GetThemedColor("CellBorderColor", SystemColors.ControlLight);
        }

        /// <summary>
        /// Casts both arguments to UltraGridCell. Null text sorts first, then empty text, then text
        /// ordered by integer value.
        /// </summary>
        private sealed class CellTextComparer : IComparer
        {
            public CellTextComparer()
            {

            }

            public int Compare(object xCell, object yCell)
            {


                string xText = ((UltraGridCell)xCell).Text;
                string yText = ((UltraGridCell)yCell).Text;
                // Null sorts before any non-null text, and two nulls compare equal.
                if (xText == null)
                {
                    if (yText != null)
                    {
                        return -1;
                    }
                }
                if ((xText != null) && (yText == null))
                {
                    return 1;
                }
                if ((xText == null) && (yText == null))
                {
                    return 0;
                }
                // Empty text sorts before non-empty text, and two empty texts are equal.
                if ((xText.Length == 0) && (yText.Length > 0))
                {
                    return -1;
                }
                if ((xText.Length > 0) && (yText.Length == 0))
                {
                    return 1;
                }
                if ((xText.Length == 0) && (yText.Length == 0))
                {
                    return 0;
                }
                // Text that int.Parse rejects keeps -1 and sorts as the number -1: "abc" against
                // "3" gives -1 - 3 = -4.
                int xNumber = -1;
                int yNumber = -1;
                try
                {
                    xNumber = int.Parse(xText);
                }
                catch (Exception)
                {
                }
                try
                {
                    yNumber = int.Parse(yText);
                }
                catch (Exception)
                {
                }
                // The sign of the difference gives the order: "7" against "12" gives -5, so "7"
                // comes first. "12" against "012" gives 0.
                return (xNumber - yNumber);
            }
        }

        private sealed class HandlerHolder : IUIElementDrawFilter
        {
            public HandlerHolder()
            {
            }

            /// <summary>
            /// Returning true marks the filtered phase as handled, so the grid skips its default
            /// drawing for that phase.
            /// </summary>
            public bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
            {
                return true;
            }

            /// <summary>
            /// Only BeforeDrawFocus is filtered, so focus drawing is suppressed while all other
            /// drawing proceeds normally.
            /// </summary>
            public DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
            {
                return DrawPhase.BeforeDrawFocus;
            }
        }
    }
}

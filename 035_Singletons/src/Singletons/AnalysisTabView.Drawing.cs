/*
 * Reads analysis-scope options from the environment settings service and shows them on five
 * toolbar labels, and holds drawing helpers for the tab view. A nested static factory builds
 * closed rounded-rectangle GraphicsPath outlines, rounding each corner only when its flag is set.
 * The badge draw filter uses that factory to paint a light rounded background behind label tools
 * whose key extends "BaselineFilter". A second filter takes the AfterDrawElement phase of every
 * element and draws nothing. Delegate types at the end give callback signatures for cancel, tab
 * sizing, tab title and rule-loading handlers.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;
using TalreLio.CodeItRight.Sdk.Core.Collections;

namespace Singletons
{
    internal sealed partial class AnalysisTabView : UserControl
    {
        /// <summary>
        /// Handles five settings flags in turn. When a flag is true, the matching label gets a
        /// caption, a tooltip and its enabled state. When a flag is false, only Enabled is cleared
        /// and any earlier caption is kept. For the first two flags, a true flag with a null value
        /// leaves that label exactly as it was.
        /// </summary>
        internal void ApplySettingsToLabels()
        {
            // The service must be registered before this runs, because its result is used without
            // a null check.
            IEnvironmentSettings service = (IEnvironmentSettings)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IEnvironmentSettings));

            // The result is unboxed straight to bool, so the stored value must be a boxed bool.
            bool enableAfterRelease = (bool)service.GetProperty("EnableAnalyzeFilesAfterRelDate",false);

            if (enableAfterRelease)
            {
                var val = (string)service.GetProperty("ModifiedSinceRel",(object)null);
                if (val != null)
                {
                    violationCountLabel.SharedProps.Caption = "Analyze files modified " + val;
                    // The label is disabled for an empty string: "" gives the caption "Analyze
                    // files modified " with the label greyed out.
                    violationCountLabel.SharedProps.Enabled = (val != null && val.Length > 0);
                    violationCountLabel.SharedProps.ToolTipText = "Analyze files modified " + val;
                }
            }
            else
            {
                violationCountLabel.SharedProps.Enabled = false;
            }
            
            var enableAfter = (bool)service.GetProperty("EnableAnalyzeFilesAfter",false);
            if (enableAfter)
            {
                // The cast succeeds for a boxed DateTime or for null; any other stored type
                // throws.
                var dt = (DateTime?)service.GetProperty("ModifiedSinceDate",(object)null);
                if (dt.HasValue)
                {
                    // The date is joined using DateTime's default string form, which follows the
                    // current culture.
                    excludedCountLabel.SharedProps.Caption = "Analyze files modified since " + dt.Value;
                    // Always true here, because this branch runs only when dt has a value.
                    excludedCountLabel.SharedProps.Enabled = dt.HasValue && dt.HasValue;
                    excludedCountLabel.SharedProps.ToolTipText = "Analyze files modified since " + dt.Value;
                }
            }
            else
            {
                excludedCountLabel.SharedProps.Enabled = false;
            }
            // The remaining three options carry no extra value, so each one sets a fixed caption
            // and tooltip.
            var enableOpened = (bool)service.GetProperty("OpenedFiles",false);
            if (enableOpened)
            {
                ruleCountLabel.SharedProps.Caption = "Analyze opened files";
                ruleCountLabel.SharedProps.Enabled = true;
                ruleCountLabel.SharedProps.ToolTipText = "Analyze opened files";
            }
            else
            {
                ruleCountLabel.SharedProps.Enabled = false;
            }
            var enabledCheckoutFiles = (bool)service.GetProperty("CheckedOutFiles",false);
            if (enabledCheckoutFiles)
            {
                projectCountLabel.SharedProps.Caption = "Analyze checked out files";
                projectCountLabel.SharedProps.Enabled = true;
                projectCountLabel.SharedProps.ToolTipText = "Analyze checked out files";
            }
            else
            {
                projectCountLabel.SharedProps.Enabled = false;
            }

            var enabledOne = (bool)service.GetProperty("SpecifiedFiles",false);
            if (enabledOne)
            {
                fileCountLabel.SharedProps.Caption = "Analyze specified files";
                fileCountLabel.SharedProps.Enabled = true;
                fileCountLabel.SharedProps.ToolTipText = "Analyze specified files";
            }
            else
            {
                fileCountLabel.SharedProps.Enabled = false;
            }
        }

        /// <summary>
        /// The constructor is protected on an abstract class and every member is static, so the
        /// factory is only called, never instantiated.
        /// </summary>
        private abstract class RoundedPathFactory
        {
            protected RoundedPathFactory()
            {
            }

            /// <summary>
            /// Traces the outline clockwise from the top-left. Each corner is either a quarter arc
            /// inside a diameter-sized square or two straight lines meeting at the sharp corner,
            /// and straight edges join the corners. Example: x=0, y=0, width=100, height=20,
            /// radius=5 gives right=100, bottom=20, diameter=10, arcLeft=89 and arcTop=9.
            /// </summary>
            public static GraphicsPath CreateRoundedPath(int x, int y, int width, int height, int radius, CornerFlags corners)
            {
                int right = x + width;
                int bottom = y + height;
                int innerRight = right - radius;
                int innerBottom = bottom - radius;
                int innerLeft = x + radius;
                int innerTop = y + radius;
                int diameter = radius * 2;
                // The right and bottom arcs sit one pixel further in, so in the example they end
                // at x=99 and y=19. Sharp corners on those sides still reach 100 and 20.
                int arcLeft = right - diameter - 1;
                int arcTop = bottom - diameter - 1;
                GraphicsPath path = new GraphicsPath();
                path.StartFigure();
                if ((corners & CornerFlags.TopLeft) == CornerFlags.TopLeft)
                {
                    // Starts at 180 degrees and sweeps 90, running from the left side up to the
                    // top edge.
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
                    path.AddArc(arcLeft, y, diameter, diameter, 270f, 90f);
                }
                else
                {
                    path.AddLine(innerRight, y, right, y);
                    path.AddLine(right, y, right, innerTop);
                }
                path.AddLine(right, innerTop, right, innerBottom);
                if ((corners & CornerFlags.BottomRight) == CornerFlags.BottomRight)
                {
                    path.AddArc(arcLeft, arcTop, diameter, diameter, 0f, 90f);
                }
                else
                {
                    path.AddLine(right, innerBottom, right, bottom);
                    path.AddLine(right, bottom, innerRight, bottom);
                }
                path.AddLine(innerRight, bottom, innerLeft, bottom);
                if ((corners & CornerFlags.BottomLeft) == CornerFlags.BottomLeft)
                {
                    path.AddArc(x, arcTop, diameter, diameter, 90f, 90f);
                }
                else
                {
                    path.AddLine(innerLeft, bottom, x, bottom);
                    path.AddLine(x, bottom, x, innerBottom);
                }
                // Left edge back toward the start; CloseFigure then joins whatever gap remains.
                path.AddLine(x, innerBottom, x, innerTop);
                path.CloseFigure();
                return path;
            }

            public static GraphicsPath CreateRoundedPath(Rectangle rect, int radius, CornerFlags corners)
            {
                return CreateRoundedPath(rect.X, rect.Y, rect.Width, rect.Height, radius, corners);
            }

            public static GraphicsPath CreateRoundedPath(int x, int y, int width, int height, int radius)
            {
                return CreateRoundedPath(x, y, width, height, radius, CornerFlags.All);
            }

            public static GraphicsPath CreateRoundedPath(Rectangle rect, int radius)
            {
                return CreateRoundedPath(rect.X, rect.Y, rect.Width, rect.Height, radius);
            }

            /// <summary>
            /// Uses a default radius of 5 pixels with all four corners rounded.
            /// </summary>
            public static GraphicsPath CreateRoundedPath(int x, int y, int width, int height)
            {
                return CreateRoundedPath(x, y, width, height, 5);
            }

            public static GraphicsPath CreateRoundedPath(Rectangle rect)
            {
                return CreateRoundedPath(rect.X, rect.Y, rect.Width, rect.Height);
            }

            /// <summary>
            /// Bit values can be OR-ed together, and All (15) sets all four bits. The factory tests
            /// each corner with (corners &amp; flag) == flag.
            /// </summary>
            public enum CornerFlags
            {
                None = 0,
                TopLeft = 1,
                TopRight = 2,
                BottomLeft = 4,
                BottomRight = 8,
                All = 15,
            }
        }

        private sealed class BaselineBadgeDrawFilter : IUIElementDrawFilter
        {
            private bool isMouseOver;

            public BaselineBadgeDrawFilter()
            {
                IsMouseOver = false;
            }

            /// <summary>
            /// Only label tools whose key is strictly longer than "BaselineFilter" and starts with
            /// it are filtered. For example, "BaselineFilter1" matches but "BaselineFilter" alone
            /// does not. StartsWith here uses a culture-sensitive comparison.
            /// </summary>
            public DrawPhase GetPhasesToFilter(ref UIElementDrawParams pDrawParams)
            {
                LabelToolUIElement element = pDrawParams.Element as LabelToolUIElement;
                if (element != null)
                {
                    if (!string.IsNullOrEmpty(element.Tool.Key))
                    {
                        if (element.Tool.Key.Length > "BaselineFilter".Length)
                        {
                            if (element.Tool.Key.StartsWith("BaselineFilter"))
                            {
                                return DrawPhase.BeforeDrawChildElements;
                            }
                        }
                    }
                }
                return DrawPhase.None;
            }

            /// <summary>
            /// Fills the element rectangle shrunk by one pixel at the top and bottom, with radius
            /// 5. Example: rect (10,4,60,20) becomes the path (10,5,60,18). It then returns true to
            /// the control.
            /// </summary>
            public bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams pDrawParams)
            {
                Rectangle rect = pDrawParams.Element.Rect;
                GraphicsPath path = RoundedPathFactory.CreateRoundedPath(rect.X, rect.Y + 1, rect.Width, rect.Height - 2, 5);
                pDrawParams.Graphics.FillPath(SystemBrushes.ControlLight, path);
                return true;
            }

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
        }

        private sealed class NullDrawFilter : IUIElementDrawFilter
        {
            public NullDrawFilter()
            {
            }

            public bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
            {
                return true;
            }

            /// <summary>
            /// Asks for the AfterDrawElement phase of every element, and DrawElement returns true
            /// without drawing anything.
            /// </summary>
            public DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
            {
                return DrawPhase.AfterDrawElement;
            }
        }

        /// <summary>
        /// Delegate types that match the handler signatures for cancel subscription, tab
        /// auto-sizing, tab titles and rule loading.
        /// </summary>
        private delegate void CancelPressedHandler(bool subscribeOnCancelPressed);

        private delegate void AutoSizeTabHandler(UltraTab tab);

        private delegate void SetTabTitleHandler(UltraTab tab, string text);

        private delegate void RulesLoadedHandler(RulesCollection newDataSource, bool fromStorage);
    }
}

/*
 * Draws one rule violation as a rounded rectangle on its own WPF canvas, which is laid over the
 * code editor. The constructor stores the violation marker, the outlining service and the options,
 * creates the canvas and picks a marker style from the violation's severity, or the default style
 * when the marker carries no rule. Render converts the marker's line and column range into points
 * in the view's current snapshot. It draws nothing when that range touches a collapsed outlining
 * region, and otherwise sizes and places the rectangle from the editor's marker geometry. Callers
 * get the canvas from GetCanvas, move it with SetPosition and empty it with HideCanvas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Formatting;
using Microsoft.VisualStudio.Text.Outlining;
using Microsoft.VisualStudio.TextManager.Interop;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.Core.ExceptionHandling;

namespace Singletons
{
    internal sealed class ViolationAdornment : IDisposable
    {
        #region Private Constants

        private const Int32 MaxMarkers = 250;
        private const Int32 MinMarkers = 1;
        
        #endregion

        #region Private Fields

        private Canvas canvas;
        private IOutliningManagerService outliningService;
        private MarkerFileAdornment options;
        /// <summary>
        /// Chosen once in the constructor, so assigning a different Violation later does not change
        /// the style.
        /// </summary>
        private MarkerStyleProvider.MarkerStyle settings;
        private ViolationMarker violation;

        #endregion

        #region Constructors

        internal ViolationAdornment
        (
            ViolationMarker aviolation, IOutliningManagerService textOutlining, MarkerFileAdornment acontinuousOptions
        )
        {
            Violation = aviolation;
            outliningService = textOutlining;
            options = acontinuousOptions;

            // set up the canvas we will draw onto
            canvas = new Canvas();
            // set up the markers settings
            if (aviolation.Violation != null)
                settings = MarkerStyleProvider.Instance().GetStyle(aviolation.Violation.Severity);
            else
                settings = MarkerStyleProvider.Instance().GetDefaultStyle();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Static, so all adornments share one brush per color; entries are added but never
        /// removed.
        /// </summary>
        static Dictionary<Color, SolidColorBrush> cachedColor = new Dictionary<Color, SolidColorBrush>();
        
        public ViolationMarker Violation
        {
            get { return violation; }
            set { this.violation = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns null both when no marker is set and when the marker has no location; Render
        /// treats either case as nothing to draw.
        /// </summary>
        public ViolationLocation GetLocation()
        {
            if (Violation != null)
                return Violation.Location;
            return null;
        }

        #endregion

        #region Internal Methods

        internal UIElement GetCanvas()
        {
            return canvas;
        }

        /// <summary>
        /// Builds a snapshot span for the current mark
        /// </summary>
        internal SnapshotSpan Render(IWpfTextView view)
        {
            try
            {
                IRule ruleViolation = Violation.Violation;
                // An empty default SnapshotSpan tells the caller nothing was drawn; the same value
                // comes back for collapsed regions and for any exception.
                if (GetLocation() == null || Violation == null)
                    return new SnapshotSpan();

                #region Create the snapshot span 
                // These are used as zero-based snapshot line numbers and as character offsets from
                // each line's start in GetPoints.
                Int32 startLine = Violation.GetStartLine();
                Int32 startColumn = Violation.GetStartIndex();
                Int32 endLine = Violation.GetEndLine();
                Int32 endColumn = Violation.GetEndIndex();

                SnapshotPoint startPoint; SnapshotPoint endPoint;
                GetPoints(view, startLine, startColumn, endLine, endColumn,
                    out startPoint, out endPoint);

                SnapshotSpan trackingSpan = new SnapshotSpan(startPoint, endPoint);
                #endregion

                #region Dont render violations in collapsed outlining regions
                // Any collapsed region that intersects the span hides the whole marker, even when
                // only part of the span is folded.
                IOutliningManager outliningManager = null;
                if (outliningService != null)
                    outliningManager = outliningService.GetOutliningManager(view);
                if (outliningManager != null)
                {
                    IEnumerable<ICollapsed> collapsedRegions = outliningManager.GetCollapsedRegions(trackingSpan);
                    if (collapsedRegions != null)
                    {
                        if (collapsedRegions.ToList().Count > 0)
                            return new SnapshotSpan();
                    }
                }
                #endregion

                #region Render the location
                // When TextViewLines is null the canvas is left as it was, but trackingSpan is
                // still returned.
                if (view.TextViewLines != null)
                {
                    ITextSnapshot cs = view.TextViewLines[0].Snapshot;
                    ITextSnapshot s = trackingSpan.Snapshot;

                    //3. Get geometry of the marker span
                    Geometry markerGeometry = view.TextViewLines.GetMarkerGeometry(trackingSpan);

                    //4. Get the text view line that holds the start of the marker span 
                    ITextViewLine viewLine = null;
                    if (view.TextViewLines.ContainsBufferPosition(trackingSpan.Start))
                    {
                        viewLine = view.GetTextViewLineContainingBufferPosition(trackingSpan.Start);
                    }

                    // When the span, or just its start, lies outside the formatted lines (for
                    // example scrolled off), the old rectangle is removed so that a stale marker
                    // does not stay on screen.
                    if (markerGeometry == null || viewLine == null)
                    {
                        canvas.Children.Clear();
                    }

                    if (viewLine != null && markerGeometry != null)
                    {
                        //8. Add rendering to canvas 
                        canvas.Visibility = Visibility.Collapsed;

                        // The canvas stays collapsed while the rectangle is rebuilt and becomes
                        // visible again only after the new child is added.
                        Rectangle renderedMarker = new Rectangle();
                        renderedMarker.RadiusX = settings.Radius;
                        renderedMarker.RadiusY = settings.Radius;
                        if (settings.BorderThickness > 0)
                        {
                            renderedMarker.Stroke = settings.BorderBrush;
                            renderedMarker.StrokeThickness = settings.BorderThickness;
                        }
                        // Example: bounds Top 100 and Bottom 116 with TopOffset 2 and BottomOffset
                        // -1 give (116 - 1) - (100 + 2) = 13.
                        renderedMarker.Height =
                            markerGeometry.Bounds.Bottom + settings.BottomOffset - (
                            markerGeometry.Bounds.Top + settings.TopOffset);
                        // The width adds 4, and SetLeft below shifts the rectangle 2 to the left,
                        // so it overhangs the text by 2 on each side; a span 50 wide gives width
                        // 54 starting at Left - 2.
                        renderedMarker.Width =
                            markerGeometry.Bounds.Right - markerGeometry.Bounds.Left + 4;
                        renderedMarker.Opacity = Convert.ToDouble(settings.Opacity);

                        // A pure white back color means no fill, leaving only the border (when its
                        // thickness is above 0); alpha is not compared.
                        if (settings.BackColor.R != 255 || settings.BackColor.G != 255 ||
                            settings.BackColor.B != 255)
                            renderedMarker.Fill = settings.BackBrush; 

                        Canvas.SetLeft(renderedMarker, markerGeometry.Bounds.Left - 2);
                        Canvas.SetTop(renderedMarker, markerGeometry.Bounds.Top + settings.TopOffset);
                        Canvas.SetBottom(renderedMarker, markerGeometry.Bounds.Bottom + settings.BottomOffset);

                        // Previous children are cleared before the new rectangle is drawn, so
                        // repeated renders keep a single rectangle on the canvas.
                        canvas.Children.Clear();
                        canvas.Children.Add(renderedMarker);

                        canvas.Visibility = Visibility.Visible;
                    }
                }
                #endregion

                // Returned even when no rectangle was drawn because the geometry or the view line
                // was missing.
                return trackingSpan;
            }
            catch (Exception ex) { UnhandledExceptionManager.LogExceptionHandler("MarkerViolationInfo->Render", ex); }
            return new SnapshotSpan();
        }

        /// <summary>
        /// Moves the whole canvas within its parent; the attached Top and Left values only take
        /// effect when the parent is a Canvas.
        /// </summary>
        internal void SetPosition(Point position)
        {
            if (GetCanvas() != null)
            {
                Canvas.SetTop(GetCanvas(), position.Y);
                Canvas.SetLeft(GetCanvas(), position.X);
            }
        }

        /// <summary>
        /// Only the children are removed; Visibility stays as it is until the next Render fills the
        /// canvas again.
        /// </summary>
        internal void HideCanvas()
        {
            canvas.Children.Clear();
        }

        #endregion

        #region Private Methods

        private static Brush CreateColorBrush(Color color)
        {
            SolidColorBrush brush;
            if (cachedColor.TryGetValue(color, out brush) == false)
            {
                brush = new SolidColorBrush(color);
                cachedColor.Add(color, brush);
            }
            
            return brush;
        }

        private void GetPoints(IWpfTextView view, int startLine, int startColumn, int endLine, int endColumn, out SnapshotPoint startPoint, out SnapshotPoint endPoint)
        {
            ITextSnapshotLine line = view.TextSnapshot.GetLineFromLineNumber(startLine);
            SnapshotPoint start = line.Start;
            startPoint = start.Add(startColumn);
            line = view.TextSnapshot.GetLineFromLineNumber(endLine);
            SnapshotPoint end = line.Start;
            endPoint = end.Add(endColumn);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposal releases nothing; the canvas and its rectangle stay as they are.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}

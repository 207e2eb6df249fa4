/*
 * Places an editor adornment for one documentation marker: a WPF canvas whose hint control is
 * positioned from the marker's current span in the text view. The constructor builds the hint
 * control for the item, sets a red icon color and sets the interval of a timer read from the
 * property service. Render turns the marker's line and column into snapshot points, stops early
 * when the span touches a collapsed outlining region, and moves the hint control to the span's
 * marker geometry. The timer tick clears the owning adornment's pending tag when it is still this
 * item. Brushes are cached in a static dictionary that all instances share, and Dispose stops and
 * frees the timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Formatting;
using Colors = System.Windows.Media.Colors;
using Brush = System.Windows.Media.Brush;
using Color = System.Windows.Media.Color;
using GeometryType = System.Windows.Media.Geometry;
using PolylineType = System.Windows.Shapes.Polyline;
using RectangleType = System.Windows.Shapes.Rectangle;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using System.Windows.Media;
using TalreLio.Core.ExceptionHandling;
using System.Collections.Generic;
using Microsoft.VisualStudio.Text.Outlining;
using System.Linq;

namespace DocumentationMaintenance
{
    internal class MisspellingAdornment : IDisposable
    {
        /// <summary>
        /// Alpha out of 255, so the icon color is almost fully opaque.
        /// </summary>
        private const int ICON_ALPHA = 250;
        private const int LINE_WIDTH = 1;
        private const string TOOLTIP_TEXT_FORMAT = "'{0}' is misspelled.";

        private IWpfTextView view;
        private System.Windows.Controls.Canvas wavyPanel;
        private System.Windows.Media.Color iconColor;
        private IOutliningManagerService outliningManager;

        private System.Windows.Forms.Timer timer;

        private DocumentationAdornment markerInfo;
        private HintBarUserControl textMarker;

        /// <summary>
        /// Shared by every instance and never cleared. Repeated requests for the same color reuse
        /// one brush instead of creating a new one each time.
        /// </summary>
        private static Dictionary<int, System.Windows.Media.SolidColorBrush> iconBrushDictionary = new Dictionary<int, System.Windows.Media.SolidColorBrush>();

        public DocumentationMarkerInfo Item { get; set; }

        internal MisspellingAdornment(IWpfTextView view, DocumentationMarkerInfo item, 
            IOutliningManagerService olManager, DocumentationAdornment markerInfo)
        {
            this.view = view;
            this.Item = item; 
            int itemLine = item.GetStartLine();
            int iColStart = item.GetStartIndex();
            int itemEndLineNumber = item.GetEndLine();
            int iColEnd = item.GetEndIndex();

            this.outliningManager = olManager;
            this.markerInfo  = markerInfo;

            wavyPanel = new System.Windows.Controls.Canvas();

            textMarker = new HintBarUserControl(item.Item);

            TalreLio.CodeObjectModel.Reflection.IPropertyService propertyService
                = (IPropertyService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IPropertyService));

            SetIconColor(view, System.Drawing.Color.FromArgb(ICON_ALPHA, System.Drawing.Color.Red));

            this.timer = new System.Windows.Forms.Timer();
            // Interval in milliseconds, with 10000 as the fallback passed to GetProperty. The
            // timer is not started here, so it ticks only after something enables it.
            timer.Interval = propertyService.GetProperty("SpellingSmartTagVisibilityInterval", 10000);
            timer.Tick += new EventHandler(Timer_Tick);
        }

        internal UIElement GetElement()
        {
            return wavyPanel;
        }

        void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The timer is stopped first, so each start gives a single tick.
                timer.Stop();
                // The pending tag is cleared only when it still refers to this item, so a tag set
                // for another item stays in place.
                if(markerInfo.GetPendingTag() == this.Item)
                {
                    markerInfo.SetPendingTag(null);
                }
            }
            
            catch(Exception exc)
            {
                // Exceptions are logged and not rethrown, because the handler runs from a UI timer
                // event.
                UnhandledExceptionManager.LogExceptionHandler("MarkerDocumentationMaintenanceItemInfo->Timer_Tick", exc);
            }
        }
        internal void Render(IWpfTextView view)
        {
           
            try
            {
                // The span is read again on each render, so the placement follows edits made since
                // construction.
                int itemLine = Item.GetStartLine();
                int iColStart = Item.GetStartIndex();

                int itemEndLineNumber = Item.GetEndLine();
                int itemEndCol = Item.GetEndIndex();

                SnapshotPoint start, end;
                GetSnapshotPointsFromLineAndColumn(itemLine, iColStart, itemEndLineNumber, itemEndCol, out start, out end);

                SnapshotSpan itemSpan = new SnapshotSpan(start, end);

                IOutliningManager outLiningManager = null;
                if(outliningManager != null)
                {
                    // First, check if the text range for the marker is outlined. If it is outlined, no need to 
                    // and we can safetly exit the method here
                    outLiningManager = outliningManager.GetOutliningManager(view);
                }
                // Any collapsed region that intersects the span ends the render, so nothing is
                // placed for hidden text.
                if(outLiningManager != null)
                {
                    IEnumerable<ICollapsed> eachuList = outLiningManager.GetCollapsedRegions(itemSpan);
                    if(eachuList != null)
                    {
                        if(eachuList.ToList().Count > 0)
                        {
                            return;
                        }
                    }
                }
                if(view.TextViewLines !=null)
                {
                    // Both the geometry and the view line must be non-null before placing
                    // anything. The start must also lie in the formatted lines before its line is
                    // looked up.
                    GeometryType geo = view.TextViewLines.GetMarkerGeometry(itemSpan);
                    IWpfTextViewLine viewLine = null;

                    if(view.TextViewLines.ContainsBufferPosition(itemSpan.Start))
                    {
                        viewLine = view.GetTextViewLineContainingBufferPosition(itemSpan.Start);
                    }
                    if(viewLine != null && geo != null)
                    {

                        int curIndex = wavyPanel.Children.IndexOf(textMarker);
                        UIElement curContainer = textMarker;

                        // Shifts the hint two pixels left of and above the span's bounds. For
                        // example, bounds at left 40 and top 100 give 38 and 98.
                        Canvas.SetLeft(curContainer, geo.Bounds.Left-2);

                        Canvas.SetTop(curContainer, geo.Bounds.Top-2);
                    }
                }
              
            }
            
            catch(Exception exc)
            {
                UnhandledExceptionManager.LogExceptionHandler("MarkerDocumentationMaintenanceItemInfo->Render", exc);
            }
        }

        internal void ClearChildren()
        {
            wavyPanel.Children.Clear();
        }

        private static Brush GetIconColor(Color clr)
        {
            // Brushes are keyed by the color's hash code.
            int hashcode = clr.GetHashCode();
           
            System.Windows.Media.SolidColorBrush brushToRet;
            if(!iconBrushDictionary.TryGetValue(hashcode, out brushToRet))
            {
                brushToRet = new System.Windows.Media.SolidColorBrush(clr);
                iconBrushDictionary[hashcode] = brushToRet;
            }
            return brushToRet;
        }

        void SetIconColor(IWpfTextView view, System.Drawing.Color clr)
        {
            // Copies each channel across from the System.Drawing color to the WPF color.
            iconColor = System.Windows.Media.Color.FromArgb(clr.A, clr.R, clr.G, clr.B);
        }

        void DrawErrorLine(IWpfTextView view, double xleft, double ybottom, double xRight, double yTop)
        {
            // Returns early when yTop is below ybottom, unless either of them is -1.
            if (yTop < ybottom && yTop != -1 && ybottom != -1)
            {
                return;
            }

            // The panel is hidden while its children are rebuilt, and the finally block shows it
            // again even when an exception is thrown.
            wavyPanel.Visibility = Visibility.Hidden;
            try
            {
                this.wavyPanel.Children.Clear();
                System.Windows.Shapes.Rectangle greyRect = new RectangleType();
                greyRect.Width = yTop - ybottom;
                greyRect.Height = xRight - xleft + 10;
                greyRect.Fill = GetIconColor(Colors.LightGray);

                Canvas.SetLeft(greyRect, xleft);
                Canvas.SetTop(greyRect, ybottom);

                PolylineType polyline = new PolylineType();

                polyline.Stroke = GetIconColor(iconColor);
                polyline.StrokeThickness = LINE_WIDTH;

                polyline.FillRule = FillRule.EvenOdd;
                polyline.StrokeDashOffset = 500;

                // The squiggle runs along a baseline 4 pixels below yTop.
                CreateSquiggle(polyline, new Point(xleft, yTop + 4), new Point(xRight, yTop + 4));

                Canvas.SetLeft(polyline, 0);
                Canvas.SetTop(polyline, 0);

                this.wavyPanel.Children.Add(polyline);
                // The rectangle is added after the polyline, so at equal z-order the canvas draws
                // it on top.
                this.wavyPanel.Children.Add(greyRect);             
            }
            finally
            {
                wavyPanel.Visibility=Visibility.Visible;
            }
        }

        /// <summary>
        /// Builds a zigzag that moves 3 pixels along x per point and alternates between start.Y-2.5
        /// and start.Y-5. For example, with start x 10, y 20 and end x 19, it adds (10,17.5),
        /// (13,15) and (16,17.5), then stops because 19 is not less than 19. No point is added when
        /// end.X &lt;= start.X.
        /// </summary>
        void CreateSquiggle(PolylineType polyline, Point start, Point end)
        {
            double offset = -2.5;
            double inc = 3.0;
            double yLoc = start.Y + offset;
            double xLoc = start.X;
            while (xLoc < start.X + (end.X - start.X))
            {
                polyline.Points.Add(new System.Windows.Point(xLoc, yLoc));
                yLoc += offset;
                offset = -1 * offset;
                xLoc += inc;
            }
        }

        /// <summary>
        /// Converts each line number to its line start and then adds the column.
        /// </summary>
        void GetSnapshotPointsFromLineAndColumn(int lineStart, int colStart, int lineEnd, int colEnd, out SnapshotPoint start, out SnapshotPoint end)
        {
            start = new SnapshotPoint();
            end = new SnapshotPoint();
            try
            {
                // Any exception, such as a line out of range or a column past the snapshot, is
                // swallowed. If start was already set, it keeps its value and end stays default.
                // If the first lookup fails, both stay default.
                ITextSnapshotLine line = this.view.TextSnapshot.GetLineFromLineNumber(lineStart);

                SnapshotPoint pnt = line.Start;
                start = pnt.Add(colStart);

                line = this.view.TextSnapshot.GetLineFromLineNumber(lineEnd);

                pnt = line.Start;
                end = pnt.Add(colEnd);
            }
            catch(Exception)
            {
                
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            // The timer is disabled before it is disposed, so no further tick is raised.
            timer.Enabled = false;
            timer.Dispose();
        }

        #endregion
    }
}

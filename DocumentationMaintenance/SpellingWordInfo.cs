/*
 * Draws a spelling-error squiggle for one misspelled word in a WPF text view, and opens a
 * suggestion drop-down when the pointer enters it. Each instance owns a Canvas. Render maps the
 * word's stored line and column positions to a snapshot span and skips words inside collapsed
 * outlining regions. It then passes the span's bounds to DrawWaves, which rebuilds the canvas with
 * a zigzag Polyline and a transparent hit-test Rectangle. MouseEnter reads that Rectangle back to
 * place the drop-down below the word, and marks this word active on the SpellingFileAdornment
 * passed in. A static brush cache is shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLio.Spelling;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using System.Windows.Controls;
using Microsoft.VisualStudio.Text.Formatting;
using System.Windows;
using System.Windows.Input;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.VisualStudio.Text.Outlining;

namespace DocumentationMaintenance
{
    internal class SpellingWordInfo : IDisposable
    {
        /// <summary>
        /// Alpha applied to the configured error color in the constructor, on the 0 to 255 scale,
        /// so the squiggle is drawn nearly opaque.
        /// </summary>
        private const int MaximumOpacity = 250;
        /// <summary>
        /// Used both as the stroke thickness of the squiggle and as the extra width added to the
        /// Polyline's Width in DrawWaves.
        /// </summary>
        private const int waveHeight = 1;
        private const string DefaultErrorDescriptionText = "'{0}' is misspelled.";

        private IWpfTextView view;
        private Canvas cnvsMain;
        private Color penColor;
        private IOutliningManagerService OutliningManagerService;
        private SpellingFileAdornment InfoProvider;
        private AdornmentEntry _Word;

        internal SpellingWordInfo(IWpfTextView view, AdornmentEntry _word,
            IOutliningManagerService olms, SpellingFileAdornment provider)
        {
            this.view = view;
            this.Word = _word;

            this.OutliningManagerService = olms;
            InfoProvider = provider;

            cnvsMain = new Canvas();
            // Reads the SpellingErrorColor setting, passing red as the default. The alpha of the
            // color that comes back is replaced by MaximumOpacity on the next line.
            System.Drawing.Color color = ((IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService))).GetProperty<System.Drawing.Color>("SpellingErrorColor", System.Drawing.Color.Red);
            SetPenColor(view, System.Drawing.Color.FromArgb(MaximumOpacity, color));

            // The canvas is filled by DrawWaves with a transparent Rectangle over the word, so
            // entering it is what opens the suggestion drop-down.
            cnvsMain.MouseEnter += new MouseEventHandler(VisualElement_MouseEnter);
            cnvsMain.MouseLeave += new MouseEventHandler(VisualElement_MouseLeave);
        }

        /// <summary>
        /// Brushes are keyed by Color.GetHashCode and shared by every instance, so a color used by
        /// many words is turned into a brush once and then reused.
        /// </summary>
        private static Dictionary<int, SolidColorBrush> Brushes = new Dictionary<int, SolidColorBrush>();

        public AdornmentEntry Word
        {
            get
            {
                return _Word;
            }
            set
            {
                _Word = value;
            }
        }

        /// <summary>
        /// Returns null when no entry is attached, rather than reading through a null Word.
        /// </summary>
        public WordElement GetWordElement()
        {
            if (Word != null)
            {
                return Word.WordElement;
            }
            return null;
        }

        internal UIElement GetVisualElement()
        {
            return cnvsMain;
        }

        #region Event
        /// <summary>
        /// Marks the mouse event handled so it goes no further. It then asks RuleService for the
        /// item with id 8222 and runs it only if it is a SmartTagDropMenuCommand. Exceptions are
        /// logged, not rethrown.
        /// </summary>
        private void StartTimer_Tick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            try
            {
                var svc = (RuleService)ServiceManager.Services.GetService(typeof(RuleService));
                if (svc != null)
                {
                    SmartTagDropMenuCommand cmd = svc.FindItem(8222) as SmartTagDropMenuCommand;
                    if (cmd != null)
                    {
                        cmd.HandleCommand(IntPtr.Zero, IntPtr.Zero);
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("SpellingWordInfo->StartTimer_Tick", ex);
            }
        }

        private void VisualElement_MouseLeave(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Marks this word active on the provider, then shows suggestions at the screen Y of the
        /// bottom edge of the transparent Rectangle.
        /// </summary>
        void VisualElement_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                InfoProvider.SetActiveEntry(Word);
                Point location = e.GetPosition(cnvsMain);
                double height = 0;
                // DrawWaves adds the Polyline first and the Rectangle second, so index 1 is the
                // Rectangle. If nothing has been drawn yet, the indexer throws and the catch below
                // logs it.
                Rectangle rect = cnvsMain.Children[1] as Rectangle;
                if (rect != null)
                {
                    Point location2 = rect.PointToScreen(new Point(0, 0));
                    // If the child at index 1 is not a Rectangle, height stays 0 and the drop-down
                    // receives a Y of 0.
                    height = location2.Y + rect.ActualHeight;
                }
                SuggestionDropDown.Instance().ShowSuggestions(Word, InfoProvider.GetVsTextView(), height);
            }
            catch (Exception ex)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("SpellingWordInfo->VisualElement_MouseEnter", ex);
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Clears the active entry only while it is still this word, so a different word
                // that became active in the meantime is left alone.
                if (InfoProvider.GetActiveEntry() == Word)
                {
                    InfoProvider.SetActiveEntry(null);
                }
            }
            catch (Exception ex)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("SpellingWordInfo->Timer_Tick", ex);
            }
        }
        #endregion

        /// <summary>
        /// Recomputes the squiggle for the current layout. Any failure is logged, for example a
        /// stored line number outside the snapshot.
        /// </summary>
        internal void Render(IWpfTextView view)
        {
            try
            {
                int lineStart = Word.GetStartLine();
                int columnStart = Word.GetStartIndex();
                int lineStop = Word.GetEndLine();
                int columnStop = Word.GetEndIndex();

                SnapshotPoint start;
                SnapshotPoint stop;
                GetLineAndColumn(lineStart, columnStart, lineStop, columnStop, out start, out stop);

                var word = new SnapshotSpan(start, stop);

                IOutliningManager olm = null;
                if (OutliningManagerService != null)
                {
                    olm = OutliningManagerService.GetOutliningManager(view);
                }

                if (olm != null)
                {
                    // If any part of the word lies in a collapsed region, the method returns
                    // without drawing and leaves whatever the canvas already holds.
                    IEnumerable<ICollapsed> collapsed = olm.GetCollapsedRegions(word);
                    if (collapsed != null)
                    {
                        if (collapsed.ToList().Count > 0)
                        {
                            return;
                        }
                    }
                }

                if (view.TextViewLines != null)
                {
                    // Left and Right come from the word's marker geometry, while Top and Bottom
                    // come from the view line that holds the word's start. Nothing is drawn when
                    // that start is not among the formatted lines, for example when it is scrolled
                    // out of view.
                    Geometry g = view.TextViewLines.GetMarkerGeometry(word);
                    IWpfTextViewLine _LineElement = null;
                    if (view.TextViewLines.ContainsBufferPosition(word.Start))
                    {
                        _LineElement = view.GetTextViewLineContainingBufferPosition(word.Start);
                    }

                    if (_LineElement != null && g != null)
                    {
                        DrawWaves(view, g.Bounds.Left, _LineElement.Top, g.Bounds.Right, _LineElement.Bottom);
                    }
                }
            }
            catch (Exception ex)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("SpellingWordInfo->Render", ex);
            }
        }

        /// <summary>
        /// Positions the canvas through the Canvas.Left and Canvas.Top attached properties, which
        /// only take effect when the parent panel is a Canvas.
        /// </summary>
        internal void MoveTo(Point location)
        {
            if (GetVisualElement() != null)
            {
                Canvas.SetLeft(GetVisualElement(), location.X);
                Canvas.SetTop(GetVisualElement(), location.Y);
            }
        }

        internal void ClearCanvas()
        {
            cnvsMain.Children.Clear();
        }

        /// <summary>
        /// Looks up the brush by the color's hash code, and creates and stores it on first use.
        /// </summary>
        private static Brush GetBrush(Color color)
        {
            int hashCode = color.GetHashCode();
            SolidColorBrush brush;

            if (!Brushes.TryGetValue(hashCode, out brush))
            {
                brush = new SolidColorBrush(color);
                Brushes.Add(hashCode, brush);
            }
            return brush;
        }

        /// <summary>
        /// Converts the System.Drawing color to a WPF Color, keeping all four channels. The view
        /// argument is not read.
        /// </summary>
        private void SetPenColor(IWpfTextView view, System.Drawing.Color color)
        {
            penColor = Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// start and end are x bounds in view coordinates, and currentY and lineBottom are the
        /// line's top and bottom. The method returns early only when the bottom is above the top
        /// and neither value is -1.
        /// </summary>
        private void DrawWaves(IWpfTextView view, double start, double currentY, double end, double lineBottom)
        {
            if (lineBottom < currentY
                && lineBottom != -1
                && currentY != -1)
            {
                return;
            }
            // Visibility is restored in the finally block, so the canvas becomes visible again
            // even if a step below throws.
            cnvsMain.Visibility = Visibility.Hidden;
            try
            {
                cnvsMain.Children.Clear();
                Rectangle rect = new Rectangle();
                rect.Height = lineBottom - currentY;
                // The extra 10 widens the hit area past the word's right edge. For example, bounds
                // of 100 and 140 give a Rectangle 50 wide.
                rect.Width = end - start + 10;
                // A Transparent fill, unlike no fill, still takes part in WPF hit testing, so the
                // pointer over the Rectangle raises the canvas MouseEnter.
                rect.Fill = GetBrush(Colors.Transparent);
                Canvas.SetLeft(rect, start);
                Canvas.SetTop(rect, currentY);
                Polyline waveLine = new Polyline();


                waveLine.Stroke = GetBrush(penColor);
                waveLine.StrokeThickness = waveHeight;
                waveLine.FillRule = FillRule.EvenOdd;
                // The Polyline sits at the canvas origin and uses view x positions directly, so
                // its Width must reach at least end. It is never narrower than 500.
                waveLine.Width = Math.Max(500, end + waveHeight);

                // The wave's baseline is placed 4 units below the line bottom.
                DrawWave(waveLine, new Point(start, lineBottom + 4), new Point(end, lineBottom + 4));
                Canvas.SetLeft(waveLine, 0);
                Canvas.SetTop(waveLine, 0);

                int index0 = cnvsMain.Children.Add(waveLine);
                int index1 = cnvsMain.Children.Add(rect);
            }
            finally
            {
                cnvsMain.Visibility = Visibility.Visible;
            }
        }


        /// <summary>
        /// Adds a zigzag point every 3 units from start.X while x is below end.X, alternating y
        /// between start.Y - 2.5 and start.Y - 5. For start.X 10 and end.X 20, it adds points at x
        /// 10, 13, 16 and 19 with y offsets -2.5, -5, -2.5 and -5. If end.X is not greater than
        /// start.X, no points are added.
        /// </summary>
        private void DrawWave(Polyline line, Point start, Point end)
        {
            double breadth = -2.5;
            double width = 3;

            double locY = start.Y + breadth;
            double locX = start.X;

            while (locX < (start.X + (end.X - start.X)))
            {
                line.Points.Add(new Point(locX, locY));

                locY += breadth;
                breadth = -1 * breadth;
                locX += width;
            }
        }

        /// <summary>
        /// Line numbers are zero-based snapshot line numbers, and columns are character offsets
        /// from each line's start. The snapshot calls throw for a line number outside the snapshot
        /// or an offset that runs past its end, and Render catches these.
        /// </summary>
        private void GetLineAndColumn(int lineStart, int columnStart,
            int lineStop, int columnStop, out SnapshotPoint start, out SnapshotPoint stop)
        {
            ITextSnapshotLine line = view.TextSnapshot.GetLineFromLineNumber(lineStart);
            SnapshotPoint point = line.Start;
            start = point.Add(columnStart);
            line = view.TextSnapshot.GetLineFromLineNumber(lineStop);
            point = line.Start;
            stop = point.Add(columnStop);
        }

        /// <summary>
        /// Removing handlers with new delegate instances works because delegates compare equal by
        /// target and method.
        /// </summary>
        public void Dispose()
        {
            cnvsMain.MouseEnter -= new MouseEventHandler(VisualElement_MouseEnter);
            cnvsMain.MouseLeave -= new MouseEventHandler(VisualElement_MouseLeave);
        }
    }
}

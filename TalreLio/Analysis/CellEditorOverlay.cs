/*
 * Shows a delayed tooltip form over one grid cell and keeps the cell and the form in step. A Show
 * call records the cell and grid, subscribes to the grid's events and starts hideTimer. When the
 * timer elapses, DisplayTooltip runs on the grid's thread and shows the form if the cursor is
 * still on that cell. Picking an entry in the form writes its index back into the cell's value.
 * Leaving the cell or the form, or clicking the cell, hides the form, and a close request on the
 * form is cancelled so one instance is reused.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Timers;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using Timer = System.Timers.Timer;
using TimerElapsedEventHandler = System.Timers.ElapsedEventHandler;

namespace Analysis
{
    internal sealed partial class CellEditorOverlay : Control
    {
        /// <summary>
        /// Delay in milliseconds between a Show call and the tooltip appearing; hideTimer uses it
        /// to show the form, not to hide it.
        /// </summary>
        private const double ShowTooltipInterval = 1000d;
        /// <summary>
        /// Win32 message sent to the host window in browser_Activated.
        /// </summary>
        private const int WM_NCACTIVATE = 0x86;
        /// <summary>
        /// Index passed to SetWindowLong in DisplayTooltip to set the tooltip form's owner window.
        /// </summary>
        private const int GWL_HWNDPARENT = -8;

        /// <summary>
        /// Fires once per Show because its handler stops it first; Elapsed runs on a thread-pool
        /// thread, not the UI thread.
        /// </summary>
        private Timer hideTimer;
        /// <summary>
        /// The cell the tooltip currently belongs to; SubscribeToUIEvents sets it, and hiding a
        /// visible tooltip or disposing clears it.
        /// </summary>
        private UltraGridCell cell;
        /// <summary>
        /// Grid whose MouseLeaveElement and Click events are subscribed; it is replaced on each
        /// Show.
        /// </summary>
        private UltraGrid cellControl;
        private ToolTipForm browser;
        /// <summary>
        /// Host application window handle from SetHostApplicationWnd; it is zero until a Show call.
        /// </summary>
        private IntPtr hwnd;

        #region interface

        public CellEditorOverlay()
        {
            // One form is created per overlay and reused for every tooltip.
            this.browser = new ToolTipForm();
            this.browser.ShowInTaskbar = false;

            this.browser.AddSelectionChanged(new EventHandler(browser_SelectionChanged));
            if (this.hideTimer != null) {
                this.hideTimer.Elapsed -= new TimerElapsedEventHandler(hideTimer_Elapsed);
            }
            this.hideTimer = new Timer();
            if (this.hideTimer != null) {
                this.hideTimer.Elapsed += new TimerElapsedEventHandler(hideTimer_Elapsed);
            }
            this.hideTimer.Interval = ShowTooltipInterval;
            // Hooks the form's Closing, Deactivate, Activated and MouseLeave events, which Dispose
            // removes again.
            InitControls();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                cell = null;
                if (this.hideTimer != null) {
                    this.hideTimer.Elapsed -= new TimerElapsedEventHandler(hideTimer_Elapsed);
                }
                if (this.browser != null) {

                    this.browser.Closing -= new CancelEventHandler(browser_Closing);
                    this.browser.Deactivate -= new EventHandler(browser_Deactivate);
                    this.browser.Activated -= new EventHandler(browser_Activated);
                    this.browser.MouseLeave -= new EventHandler(browser_MouseLeave);
                    this.browser.Dispose();
                }
                if (this.cellControl != null) {
                    this.cellControl.MouseLeaveElement -= new UIElementEventHandler(controlOrCell_MouseLeaveElement);
                    this.cellControl.Click -= new EventHandler(controlOrCell_Click);
                }
            }

            // Runs whether or not disposing is true, so the stored host handle is reset in both
            // paths.
            CleanupAmbienceInteropWrapper();

            base.Dispose(disposing);
        }

        void browser_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.cell != null)
                {
                    // The form's active index becomes the cell value; DisplayTooltip later casts
                    // cell.Value to int and passes it back to the form.
                    this.cell.Value = this.browser.GetActiveIndex();
                    // Marks the cell's child elements dirty so the grid redraws the new value.
                    this.cell.GetUIElement().DirtyChildElements(true);
                }
            }
            catch (Exception ex)
            {
                // Every handler in this class logs its exceptions through this service instead of
                // letting them escape into the grid or form events.
                IHandledExceptionService svc =
                    (IHandledExceptionService)ServiceManager.Services.GetService(
                        typeof(IHandledExceptionService));
                svc.LogExceptionHandler(ex);
            }
        }

        void hideTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Stopped first so the timer, which repeats by default, fires once per Start.
                this.hideTimer.Stop();
                if (cellControl != null) {
                    // Elapsed arrives off the UI thread, so DisplayTooltip is marshaled to the
                    // grid's thread; Invoke rethrows its exceptions here, where they are logged.
                    if (cellControl.InvokeRequired) {
                        cellControl.Invoke(new MethodInvoker(DisplayTooltip));
                    }
                    else
                    {
                        DisplayTooltip();
                    }
                }
            }
            catch (Exception ex)
            {
                IHandledExceptionService svc =
                       (IHandledExceptionService)ServiceManager.Services.GetService(
                           typeof(IHandledExceptionService));
                svc.LogExceptionHandler(ex);
            }
        }

        void browser_Closing(object sender, CancelEventArgs e)
        {
            // Closing is always cancelled so the form stays alive to be hidden and shown again;
            // Dispose still destroys it.
            e.Cancel = true;
        }

        void browser_Deactivate(object sender, EventArgs e)
        {
        }

        void browser_Activated(object sender, EventArgs e)
        {
            try
            {
                if (hwnd != IntPtr.Zero)
                {
                    // Sends WM_NCACTIVATE with wParam 1 so the host window keeps drawing its frame
                    // as active while the tooltip form holds activation.
                    NativeMethods.SendMessageA(hwnd.ToInt32(), WM_NCACTIVATE, 1, 0);
                }
            }
            catch (Exception ex)
            {
                IHandledExceptionService svc =
                    (IHandledExceptionService)ServiceManager.Services.GetService(
                        typeof(IHandledExceptionService));
                svc.LogExceptionHandler(ex);
            }
        }

        void browser_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (this.browser != null)
                {
                    Point screenLocation = Cursor.Position;
                    Point point = this.browser.PointToClient(screenLocation);
                    // Returns while the cursor is strictly inside the form's client-size bounds,
                    // for example (150, 80) in a 300 by 200 form, so a MouseLeave raised there
                    // does not hide it.
                    if (!point.IsEmpty && point.X > 0 && point.Y > 0
                        && point.X < this.browser.Width && point.Y < this.browser.Height)
                    {
                        return;
                    }
                    if (this.cellControl != null)
                    {
                        // The cursor is outside the form, so the form is hidden unless the cursor
                        // is back over the tracked cell, tested in grid client coordinates against
                        // the cell element's rectangle.
                        point = this.cellControl.PointToClient(screenLocation);
                        UIElement element = this.cell.GetUIElement();
                        if (element != null)
                        {
                            if (!element.Rect.Contains(point))
                            {
                                HideDropDown();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                IHandledExceptionService svc =
                    (IHandledExceptionService)ServiceManager.Services.GetService(
                        typeof(IHandledExceptionService));
                svc.LogExceptionHandler(ex);
            }
        }

        void controlOrCell_MouseLeaveElement(object sender, UIElementEventArgs e)
        {
            try
            {
                // Elements of other cells are ignored, so only leaving the tracked cell matters.
                UltraGridCell cell = e.Element.GetContext(typeof(UltraGridCell)) as UltraGridCell;
                if (cell == null || !cell.Equals(this.cell)) {
                    return;
                }
                if (this.browser != null)
                {
                    Point point = this.browser.PointToClient(Cursor.Position);
                    // The form is placed with its top-left corner at the cursor, so leaving the
                    // cell downward or to the right can enter the form; only a point left of or
                    // above the form's client origin, for example (-3, 12), hides it.
                    if (point.X < 0 || point.Y < 0)
                    {
                        HideDropDown();
                    }
                }
            }
            catch (Exception ex)
            {
                IHandledExceptionService svc =
                    (IHandledExceptionService)ServiceManager.Services.GetService(
                        typeof(IHandledExceptionService));
                svc.LogExceptionHandler(ex);
            }
        }

        void controlOrCell_Click(object sender, EventArgs e)
        {
            try
            {
                // Hit-tests the click position against the grid layout; a click on the tracked
                // cell closes the tooltip, and clicks elsewhere leave it open.
                Point point = Cursor.Position;
                point = this.cellControl.PointToClient(point);
                UIElement element = this.cellControl.DisplayLayout.UIElement.ElementFromPoint(point);
                if (element != null)
                {
                    UltraGridCell cell = element.GetContext(typeof(UltraGridCell)) as UltraGridCell;
                    if (cell != null)
                    {
                        if (cell.Equals(this.cell))
                        {
                            HideDropDown();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                IHandledExceptionService svc =
                    (IHandledExceptionService)ServiceManager.Services.GetService(
                        typeof(IHandledExceptionService));
                svc.LogExceptionHandler(ex);
            }
        }

        #endregion
    }
}

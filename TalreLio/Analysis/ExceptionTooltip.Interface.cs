/*
 * Holds the entry points and display logic of the cell tooltip. Show records the host
 * application's window handle and the target cell, sets the form's text and starts the delay
 * timer. DisplayTooltip then builds the severity choices from the cell's value list, positions the
 * form and shows it owned by the host window. HideDropDown stops any pending display and hides the
 * form. The form appears only while the host's active document reports the language held in
 * ExpectedLanguage.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using EnvDTE;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;

namespace Analysis
{
    internal sealed partial class CellEditorOverlay
    {
        /// <summary>
        /// Compared case-insensitively with the active document's Language in DisplayTooltip; any
        /// other language, or no active document, shows nothing.
        /// </summary>
        private const string ExpectedLanguage = "{485fbbbe-edfa-4775-94f3-79ed9d5ce70e}";

        #region interface

        /// <summary>
        /// The steps run in this order so the handle and cell are in place before the timer can
        /// elapse; a second Show replaces the tracked cell, grid and text.
        /// </summary>
        internal void Show(string text, UltraGrid control, UltraGridCell cell)
        {
            try
            {
                SetHostApplicationWnd(control);
                SubscribeToUIEvents(control, cell);
                this.browser.SetTitle(text);
                this.hideTimer.Start();
            }
            catch (Exception ex)
            {
                IHandledExceptionService svc =
                    (IHandledExceptionService)ServiceManager.Services.GetService(
                        typeof(IHandledExceptionService));
                svc.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Same sequence as the other overload, with body text as well; RuleGridBase is passed
        /// where an UltraGrid is expected.
        /// </summary>
        internal void Show(string text, RuleGridBase control, UltraGridCell cell, string body)
        {
            try
            {
                SetHostApplicationWnd(control);
                SubscribeToUIEvents(control, cell);
                this.browser.SetTitleAndBody(text, body);
                this.hideTimer.Start();
            }
            catch (Exception ex)
            {
                IHandledExceptionService svc =
                    (IHandledExceptionService)ServiceManager.Services.GetService(
                        typeof(IHandledExceptionService));
                svc.LogExceptionHandler(ex);
            }
        }

        public void HideDropDown()
        {
            try
            {
                // Stopping the timer cancels a display still pending from Show.
                this.hideTimer.Stop();
                if (this.browser != null)
                {
                    if (this.browser.Visible) {
                        this.browser.Hide();
                        // The cell is cleared only when a visible form was hidden; if the form had
                        // not yet been shown, the tracked cell stays set.
                        this.cell = null;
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

        private void SubscribeToUIEvents(UltraGrid elementControl, UltraGridCell elementCell)
        {
            // Detaches from the previous grid before attaching to the new one, so handlers are
            // never attached twice, even when the same grid is passed again; removal works with a
            // new delegate because delegates compare by target and method.
            if (this.cellControl != null)
            {
                this.cellControl.MouseLeaveElement -= new UIElementEventHandler(controlOrCell_MouseLeaveElement);
                this.cellControl.Click -= new EventHandler(controlOrCell_Click);
            }
            this.cell = elementCell;
            this.cellControl = elementControl;
            if (this.cellControl != null)
            {
                this.cellControl.MouseLeaveElement += new UIElementEventHandler(controlOrCell_MouseLeaveElement);
                this.cellControl.Click += new EventHandler(controlOrCell_Click);
            }
        }

        #endregion

        #region logic

        private void InitControls()
        {
            if (this.browser != null)
            {
                this.browser.Closing += new CancelEventHandler(browser_Closing);
                this.browser.Deactivate += new EventHandler(browser_Deactivate);
                this.browser.Activated += new EventHandler(browser_Activated);
                this.browser.MouseLeave += new EventHandler(browser_MouseLeave);
            }
        }

        private void SetHostApplicationWnd(UltraGrid control)
        {
            // Resets the previous handle before reading a new one.
            CleanupAmbienceInteropWrapper();

            IAmbienceAddInService svc =
                 (IAmbienceAddInService)ServiceManager.Services.GetService(
                     typeof(IAmbienceAddInService));
            WinWrapper win = new WinWrapper();
            win.applicationObject = svc.ApplicationObject;
            // The handle is read through WinWrapper from the add-in service's application object;
            // browser_Activated and DisplayTooltip use it.
            hwnd = win.GetHWnd();
        }

        private void CleanupAmbienceInteropWrapper()
        {
            if (hwnd != IntPtr.Zero)
            {
                // Only resets the field; nothing else is released here.
                hwnd = IntPtr.Zero;
            }
        }

        void DisplayTooltip()
        {
            // Runs on the grid's thread through hideTimer_Elapsed; the cursor position at this
            // moment, not at Show, decides whether and where the tooltip appears.
            Point screenPoint = Cursor.Position;

            Point point = this.cellControl.PointToClient(screenPoint);

            IAmbienceAddInService svc =
                (IAmbienceAddInService)ServiceManager.Services.GetService(
                    typeof(IAmbienceAddInService));

            Document doc = null;
            try
            {
                // Failures reading the active document or its language are swallowed and leave doc
                // null or language empty, so no tooltip is shown.
                doc = svc.ApplicationObject.ActiveDocument;
            }
            catch { }
            if (doc != null)
            {
                string language = string.Empty;
                try
                {
                    language = doc.Language;
                }
                catch (Exception) { }

                if (string.Compare(language, ExpectedLanguage, true, CultureInfo.CurrentCulture) == 0)
                {
                    UIElement elem = this.cellControl.DisplayLayout.UIElement.ElementFromPoint(point);

                    if (elem != null)
                    {
                        UltraGridCell cell = elem.GetContext(typeof(UltraGridCell)) as UltraGridCell;

                        if (cell != null)
                        {
                            // Shows the form only if the cursor is still over the cell passed to
                            // Show.
                            if (cell.Equals(this.cell))
                            {
                                IRule exceptionRule = cell.Column.Tag as IRule;

                                // Each value list item's display text becomes one severity choice,
                                // in list order; an empty list leaves severities null, so the loop
                                // does not run and ShowRuleTooltip is skipped, while the
                                // positioning below still runs.
                                ValueList l = cell.ValueList as ValueList;
                                if (l != null) {
                                    string[] severities = null;
                                    int count = l.ValueListItems.Count;
                                    if (count > 0) {
                                        severities = new string[count];
                                    }
                                    for (int i = 0; i < count; i++) {
                                        ValueListItem item = l.ValueListItems[i];
                                        severities[i] = item.DisplayText;
                                    }
                                    if (severities != null && exceptionRule != null) {
                                        // cell.Value must hold a boxed int; any other value throws
                                        // InvalidCastException, which reaches hideTimer_Elapsed
                                        // and is logged.
                                        this.browser.ShowRuleTooltip(exceptionRule, severities, (int)cell.Value);
                                    }
                                }
                                if (this.browser != null)
                                {
                                    // A form that is already visible keeps its position.
                                    if (!this.browser.Visible)
                                    {
                                        Rectangle scrnRect = Screen.PrimaryScreen.WorkingArea;
                                        // Keeps the right edge 5 pixels inside the primary
                                        // screen's working area: with Left 0, Width 1920, form
                                        // width 300 and cursor X 1700, 2000 > 1915, so Left
                                        // becomes 1615; otherwise the form's left edge sits at the
                                        // cursor.
                                        if ((screenPoint.X + this.browser.Width) > (scrnRect.Width + scrnRect.Left - 5))
                                        {
                                            this.browser.Left = scrnRect.Width + scrnRect.Left - 5 - this.browser.Width;
                                        }
                                        else
                                        {
                                            this.browser.Left = screenPoint.X;
                                        }
                                        this.browser.Top = screenPoint.Y;
                                        // Sets the host window as the form's owner before showing
                                        // it, so the form stays above that window.
                                        IntPtr previousOwner = NativeMethods.SetWindowLong(this.browser.Handle, GWL_HWNDPARENT, hwnd);
                                        this.browser.Show();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}

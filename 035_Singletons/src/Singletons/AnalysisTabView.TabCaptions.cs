/*
 * Keeps the captions and look of the analysis view's result tabs up to date. UpdateTabTitle builds
 * a caption from a base text and an optional filter. Only when the caption differs from the tab's
 * current text does it set the text, resize the tab to fit and refresh tab visibility. Helpers
 * that touch controls re-enter themselves on the UI thread through Invoke when called from another
 * thread. The styling methods get the theme service from the service manager and pick colours by
 * comparing a version constant against fixed values.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using TalreLio.Core.Services;

namespace Singletons
{
    internal sealed partial class AnalysisTabView : UserControl
    {
        #region Methods

        /// <summary>
        /// Updates the title of a result tab.
        /// </summary>
        /// <param name="type">The type of the tab to update</param>
        /// <param name="filter">A filter to show in the title of the tab</param>
        public void UpdateTabTitle(int type, string filter)
        {
            // tabToSelect stays null for any type outside 0 to 4, so such calls change nothing.
            Infragistics.Win.UltraWinTabControl.UltraTab tabToSelect = null;
            string tabName = string.Empty;
            switch (type)
            {
                case 0:
                    // With filter "Errors" the caption becomes the base text followed by "
                    // (Errors)", and an empty filter gives the bare text. The filter must not be
                    // null because its Length is read. Type 0 maps to the second tab of the main
                    // tab control, not to excludedTabs.
                    tabName = (filter.Length > 0 ? string.Format(CultureInfo.CurrentCulture, "{0} ({1})", ViolationsTabText, filter) : ViolationsTabText);
                    tabToSelect = mainTabControl.Tabs[1];
                    break;
                case 1:
                    tabName = (filter.Length > 0 ? string.Format(CultureInfo.CurrentCulture, "{0} ({1})", ExcludedViolationsTabText, filter) : ExcludedViolationsTabText);
                    // Types 1 to 4 map to excludedTabs indexes 0 to 3 through type - 1, so type 3
                    // selects excludedTabs.Tabs[2].
                    tabToSelect = excludedTabs.Tabs[type - 1];
                    break;
                case 2:
                    tabName = (filter.Length > 0 ? string.Format(CultureInfo.CurrentCulture, "{0} ({1})", ExcludedRulesTabText, filter) : ExcludedRulesTabText);
                    tabToSelect = excludedTabs.Tabs[type - 1];
                    break;
                case 3:
                    tabName = (filter.Length > 0 ? string.Format(CultureInfo.CurrentCulture, "{0} ({1})", ExcludedFilesTabText, filter) : ExcludedFilesTabText);
                    tabToSelect = excludedTabs.Tabs[type - 1];
                    break;
                case 4:
                    tabName = (filter.Length > 0 ? string.Format(CultureInfo.CurrentCulture, "{0} ({1})", ExcludedProjectsTabText, filter) : ExcludedProjectsTabText);
                    tabToSelect = excludedTabs.Tabs[type - 1];
                    break;
            }

            if (tabToSelect != null && tabName != null)
            {
                if (tabName.Length > 0)
                {
                    // Comparing with the current text skips the update, resize and visibility pass
                    // when the caption is unchanged.
                    if (!(tabToSelect.Text == tabName))
                    {
                        // The text must be set first, because AutoSizeTab measures tab.Text to
                        // size the tab.
                        SetTabTitle(tabToSelect, tabName);                        
                        AutoSizeTab(tabToSelect);
                        UpdateTabVisibility();
                    }
                }
            } 
        }

        /// <summary>
        /// Checks whether the code review service reports any items.
        /// </summary>
        /// <returns>True if the service reports at least one item.</returns>
        private bool HasExcludedItems()
        {
            // The service may be missing from the service manager, and a null service counts as
            // having no items.
            CodeReviewService svc = (CodeReviewService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(CodeReviewService));

            if (svc != null)
            {
                // A null list is treated the same as an empty one.
                if (svc.GetSelectedViolations() != null)
                {
                    if (svc.GetSelectedViolations().Count > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Shows the statistics tab if it is hidden.
        /// </summary>
        internal void RefreshTabCounts()
        {
            if (this.InvokeRequired)
            {
                // Invoke blocks until the UI thread has run the method again, and on that pass
                // InvokeRequired is false.
                this.Invoke(new MethodInvoker(this.RefreshTabCounts));
            }
            else
            {
                // Only a hidden tab leads to any change, so once the tab is shown, later calls
                // neither show it again nor move focus.
                if (!mainTabControl.Tabs[1].Visible)
                {
                    mainTabControl.Tabs[1].Visible = true;

                    statisticsView.Focus();
                }
            }
        }

        private void AutoSizeTab(Infragistics.Win.UltraWinTabControl.UltraTab tab)
        {
            if (this.InvokeRequired)
            {
                AutoSizeTabHandler mi = new AutoSizeTabHandler(AutoSizeTab);
                this.Invoke(mi, tab);
            }
            else
            {
                // The Graphics object is disposed in the finally block even if measuring throws.
                Graphics g = this.CreateGraphics();
                try
                {
                    Font font = new Font(this.Font, FontStyle.Bold);

                    // The width is the caption measured in a bold copy of the control's font, plus
                    // a fixed 35 pixels. For example, text measuring 80 pixels gives a FixedWidth
                    // of 115.
                    tab.FixedWidth = g.MeasureString(tab.Text, font).ToSize().Width + 35;
                }
                finally
                {
                    g.Dispose();
                }
            }
        }

        private void SetTabTitle(Infragistics.Win.UltraWinTabControl.UltraTab tab, string item)
        {
            if (this.InvokeRequired)
            {
                SetTabTitleHandler mi = new SetTabTitleHandler(SetTabTitle);

                this.Invoke(mi, tab, item);
            }
            else
            {
                // The reset and the new text are applied between suspended layout and
                // BeginUpdate/EndUpdate, so the control is updated in one batch.
                mainTabControl.SuspendLayout();
                mainTabControl.BeginUpdate();
                tab.ResetText();
                tab.Text = item;

                mainTabControl.EndUpdate(true);
                mainTabControl.ResumeLayout(false);
            }
        }

        private void ShowProgressDialog()
        {
            // The dialog is kept in the progressDialog field and shown modelessly, so it stays
            // open until other code closes it.
            progressDialog = new SplashForm("Preparing Report...");

            progressDialog.StartPosition = FormStartPosition.Manual;

            Point pt = this.PointToScreen(new Point(this.Left, this.Top));

            // This centres the dialog over the control. For example, a width of 600 and a dialog
            // width of 200 place the dialog 200 pixels right of the computed screen point.
            progressDialog.Location = new Point(pt.X + ((this.Width - progressDialog.Width) / 2), pt.Y + ((this.Height - progressDialog.Height) / 2));

            progressDialog.Show();

            // DoEvents processes pending messages so the dialog can paint before the caller goes
            // on.
            Application.DoEvents();
        }

        private void InitializeRefreshTimer()
        {
            // This is a Windows Forms timer, so Tick runs on the UI thread every 1000 ms. It
            // starts as soon as Enabled is set.
            refreshTimer = new Timer();

            refreshTimer.Tick += new EventHandler(OnRefreshTick);
            refreshTimer.Interval = 1000;
            refreshTimer.Enabled = true;
        }

        private void OnRefreshTimerTick(object sender, EventArgs e)
        {
            // Each tick reloads the style library and reapplies the theme.
            ApplyTheme();
        }

        private void ApplyTheme()
        {
            IThemeService2 stsvc = (IThemeService2)ServiceManager.Services.GetService(typeof(IThemeService2));

            // The style library is loaded from Styles\TalreLio.isl under the install path. It must
            // be loaded before the colour scheme is applied and before the toolbars refer to it by
            // name.
            Infragistics.Win.AppStyling.StyleManager.Load(System.IO.Path.Combine(System.IO.Path.Combine(TalreLio.Core.Services.FileUtilityService.InstalledAppPath, "Styles"), "TalreLio.isl"), true, "TalreLio");

            ApplyColorScheme("TalreLio", stsvc.CurrentTheme);

            toolbarsManager.StyleLibraryName = "TalreLio";

            // The dock area gets the themed equivalent of the system control colour, not the raw
            // system colour.
            toolbarsManager.DockAreaAppearance.BackColor = stsvc.GetThemedSysColor(SystemColors.Control);
        }

        private void ApplyHyperlinkStyle(Infragistics.Win.UltraWinTabControl.UltraTab tab)
        {
            IThemeService2 stsvc = (IThemeService2)ServiceManager.Services.GetService(typeof(IThemeService2));

            // Underline is cleared here but set to True in both branches below. Only the fore
            // colour depends on the version.
            tab.Appearance.FontData.Underline = Infragistics.Win.DefaultableBoolean.False;

            // The hot-track colour is the hyperlink colour whatever the version.
            tab.HotTrackAppearance.ForeColor = stsvc.GetHyperlinkColor();

            if (TalreLio.Core.Constants.Version.Equals("11.0")||
            TalreLio.Core.Constants.Version.Equals("12.0") ||
            TalreLio.Core.Constants.Version.Equals("14.0") ||
            TalreLio.Core.Constants.Version.Equals("15.0"))
            {
                // For the listed versions the tab takes the main tab control's fore colour. Every
                // other version uses the hyperlink colour.
                tab.Appearance.ForeColor = mainTabControl.Appearance.ForeColor;

                tab.Appearance.FontData.Underline = Infragistics.Win.DefaultableBoolean.True;
            }
            else
            {
                tab.Appearance.ForeColor = stsvc.GetHyperlinkColor();

                tab.Appearance.FontData.Underline = Infragistics.Win.DefaultableBoolean.True;
            }
        }

        #region Colors

        private void ApplyPlainTextStyle(Infragistics.Win.UltraWinTabControl.UltraTab tab, bool apply)
        {
            // When apply is false, the tab is left exactly as it was.
            if (apply)
            {
                IThemeService2 stsvc = (IThemeService2)ServiceManager.Services.GetService(typeof(IThemeService2));

                tab.HotTrackAppearance.ForeColor = stsvc.GetPlainTextForeColor();

                tab.Appearance.ForeColor = stsvc.GetPlainTextForeColor();

                tab.Appearance.FontData.Underline = Infragistics.Win.DefaultableBoolean.False;

                // The listed versions replace the plain fore colour with the main tab control's.
                // Version "10.0" also sets the hot-track colour to the plain back colour. Any
                // other version keeps the plain fore colour set above.
                if (TalreLio.Core.Constants.Version.Equals("11.0") ||
                  TalreLio.Core.Constants.Version.Equals("12.0") ||
                  TalreLio.Core.Constants.Version.Equals("14.0") ||
                    TalreLio.Core.Constants.Version.Equals("15.0"))
                {
                    tab.Appearance.ForeColor = mainTabControl.Appearance.ForeColor;
                }
                else
                {
                    if (TalreLio.Core.Constants.Version.Equals("10.0"))
                    {
                        Color bgc = stsvc.GetPlainTextBackColor();
                        Color fc = stsvc.GetPlainTextForeColor();

                        tab.HotTrackAppearance.ForeColor = bgc;
                        tab.Appearance.ForeColor = fc;
                    }
                }
            }
        }

        #endregion

        #endregion
    }
}

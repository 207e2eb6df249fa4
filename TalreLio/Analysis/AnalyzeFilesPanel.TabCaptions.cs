/*
 * Keeps the panel's tab strip and progress feedback on the UI thread. The tab methods re-run
 * themselves through Invoke when called from another thread. They select the second tab and focus
 * its page, widen a tab to fit its bold caption, and swap a caption in one batched update. A
 * splash form is centred over the panel, and a one-second timer is started.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;

namespace Analysis
{
    internal sealed partial class AnalyzeFilesPanel : UserControl
    {
        internal void RefreshTabLayout()
        {
            if (InvokeRequired)
            {
                // The return stops the off-thread call from touching the tabs after the marshalled
                // call has run.
                Invoke(new MethodInvoker(RefreshTabLayout));
                return;
            }

            // Selection and focus change only when the second tab isn't already selected, so
            // repeated calls leave focus where it is.
            if (!mainTabs.Tabs[1].Selected)
            {
                mainTabs.Tabs[1].Selected = true;
                pageState.Focus();
            }
        }

        private void SizeTabToText(UltraTab sender)
        {
            if (InvokeRequired)
            {
                Invoke(new TabAction(SizeTabToText), new object[] { sender });
            }
            else
            {
                using (var graphics = CreateGraphics())
                {
                    var font = new Font(Font, FontStyle.Bold);
                    // The width is the bold caption's measured width plus 35 pixels, so a caption
                    // measuring 80 pixels gives a tab 115 pixels wide.
                    sender.Settings.TabWidth = graphics.MeasureString(sender.Text, font).ToSize().Width + 35;
                }
            }
        }

        private void SetTabCaption(UltraTab sender, string text)
        {
            if (InvokeRequired)
            {
                Invoke(new TabCaptionCallback(SetTabCaption), new object[] { sender, text });
            }
            else
            {
                // Updates and layout are held so the strip redraws once, after the old text is
                // reset and the new text is set.
                mainTabs.BeginUpdate();
                mainTabs.SuspendLayout();

                sender.ResetText();
                sender.Text = text;

                mainTabs.ResumeLayout(true);
                mainTabs.EndUpdate(false);
            }
        }

        private void ShowProgressForm2()
        {
            analysisController = new SplashForm("Preparing Report...");

            Point p = PointToScreen(new Point(Left, Top));

            analysisController.StartPosition = FormStartPosition.Manual;
            // A panel 600 wide and a splash 200 wide put the splash 200 pixels right of p.X.
            analysisController.Left = p.X + (Width - analysisController.Width) / 2;
            analysisController.Top = p.Y + (Height - analysisController.Height) / 2;
            analysisController.Show();
            
            // DoEvents lets the splash paint before this thread carries on.
            Application.DoEvents();
        }

        private void StartRefreshTimer()
        {
            refreshTimer = new Timer();
            refreshTimer.Tick += new EventHandler(OnFormLoadedOnce);
            refreshTimer.Interval = 1000;
            refreshTimer.Enabled = true;
        }

        private void OnRefreshTimerTick(object sender, EventArgs e)
        {
            ApplyTheme();
        }
    }
}

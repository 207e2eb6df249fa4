/*
 * Holds the state for one part of a partial grid panel derived from ExportableGrid: an HTML
 * message template, three timers, a required flag, a tick counter, a highlight color, Infragistics
 * and HyperLabel controls, a data source and a helper.
 */
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;

namespace Singletons
{
    internal sealed partial class AnalysisRequiredPanel : ExportableGrid
    {
        /// <summary>
        /// The only format placeholder, {0}, fills the font color attribute; the link's HREF is the
        /// literal text exec::RunAnalysis.
        /// </summary>
        private const string AnalysisRequiredHtml = "<html><body><font color='{0}' face='tahoma' size='3'><b>Analysis required - <A HREF='exec::RunAnalysis'>Run now...</A></b></font></body></html>";

        private UltraGridCell gridCell;
        /// <summary>
        /// Through these using directives, Timer means System.Windows.Forms.Timer, whose ticks run
        /// on the UI thread.
        /// </summary>
        private Timer blinkTimer;
        private Timer pulseTimer;
        private Timer refreshTimer;
        private bool isAnalysisRequired;
        private int tickCount;
        private Color highlightColor;

        private Infragistics.Win.Misc.UltraButton runButton;
        private Infragistics.Win.Misc.UltraButton cancelButton;
        private Infragistics.Win.Misc.UltraButton dismissButton;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor doNotShowAgainCheck;
        private TalreLio.WinForms.Controls.HyperLabel runAnalysisLink;
        private Infragistics.Win.Misc.UltraLabel messageLabel;
        private Infragistics.Win.UltraWinEditors.UltraComboEditor analysisTypeCombo;
        private TalreLio.WinForms.Controls.HyperLabel messageLink;

        private Infragistics.Win.UltraWinDataSource.UltraDataSource dataSource;
        private VisibilityChangedHandler analysisHelper;
    }
}

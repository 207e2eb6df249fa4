/*
 * Declares the state of one part of a partial grid panel: its buttons, check box, labels, combo
 * editor, data source, three form timers and a few scalar values.
 */
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinDataSource;
using TalreLio.WinForms.Controls;

namespace Analysis
{
    internal sealed partial class AnalysisGridPanel : RuleGridBase
    {
        private UltraButton applyAllButton;
        private CheckBox batchCorrectionCheckBox;
        private HyperLabel analysisLabel;
        private Label captionLabel;
        private Infragistics.Win.UltraWinEditors.UltraComboEditor categoryEditor;
        private HyperLabel messageLabel;
        private VisibilityChangedHandler analysisState;

        private Infragistics.Win.UltraWinGrid.UltraGridCell gridCell;
        /// <summary>
        /// The single {0} placeholder takes a font color through string.Format; the text has no
        /// other braces, so no escaping is needed. The anchor carries an exec:: command, not a web
        /// address.
        /// </summary>
        private const string AnalysisRequiredHtmlFormat = "<html><body><font color='{0}' face='tahoma' size='3'><b>Analysis required - <A HREF='exec::RunAnalysis'>Run now...</A></b></font></body></html>";
        private UltraButton addButton;
        private UltraButton clearAllButton;
        private UltraDataSource analysisData;

        /// <summary>
        /// These are Windows Forms timers, so their Tick handlers run on the UI thread and may
        /// update the controls above directly.
        /// </summary>
        private System.Windows.Forms.Timer animationTimer;
        private System.Windows.Forms.Timer refreshTimer;
        private System.Windows.Forms.Timer debounceTimer;
        private bool isActive;
        private int blinkStep;
        private Color highlightColor;
    }
}

/*
 * Tracks a batch of automatic rule corrections in a dialog and turns the outcome into an XML
 * report. The caller first calls PrepareCorrection, then StartCorrection to bind one report row
 * per selected IRule row, then for each item calls UpdateProgress followed by RecordResult, and
 * ends with FinishCorrection. The position of the grid's currency manager is the shared cursor:
 * UpdateProgress moves it forward, and RecordResult stamps the item it points at. The total,
 * success, error and skipped counters live in fields, and the report writer reads them later.
 * While Stop is enabled, closing is vetoed, and DialogResult carries Cancel or Ignore back to the
 * caller. Once the run has finished, the rows can be written as XML with a stylesheet instruction,
 * to a temporary file that is opened or to a file the user picks.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinGrid;
using ResourceManager = System.Resources.ResourceManager;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace Analysis
{
    /// <summary>
    /// Progress dialog for a batch of automatic corrections. Row 0 of the grid is always a
    /// "Preparing" placeholder, and rows 1..n are the rules being corrected.
    /// </summary>
    internal sealed class CorrectionReportForm : Form
    {
        /// <summary>
        /// The Stop button and the closing handler ask this same question, with CaptionText as the
        /// title.
        /// </summary>
        private const string StopQuestionText = "Are you sure want to stop the correction process?";
        private Label DetailsLabel;
        private CorrectionReportForm.BorderPanel ProgressPanel;
        private Label SkippedLabel;
        private Label SkippedInfoLabel;
        private Label ErrorLabel;
        private Label ErrorInfoLabel;
        private Label TotalLabel;
        private Label SuccessInfoLabel;
        private Label TotalInfoLabel;
        private Label SuccessLabel;
        private UltraButton StopButton;
        private UltraButton UndoButton;
        private ReportGrid ReportDataGrid;
        private UltraButton CloseButton;
        private Label RemainingInfoLabel;
        private Label RemainingLabel;
        private Label CorrectionReportTopLabel;
        private Label CorrectionReportBodyLabel;
        private Label TopLineLabel;
        private Label BottonLineLabel;
        private ProgressBar ReportProgressBar;
        private Label ProcessLabel;
        private Label ElapsedTimeLabel;
        private Label ElapsedTimeInfoLabel;
        private Label EstimatedTotalInfoLabel;
        private Label EstimatedTotalLabel;
        private PictureBox CompletePictureBox;
        private ImageList HeaderImageList;
        private ImageList ReportImageList;
        private Label CompleteLabel;
        private UltraButton ReportButton;
        private UltraButton SaveAsButton;
        private Label MemoryLabel;
        private Label MemoryInfoLabel;
        /// <summary>
        /// Field initializers run before the constructor body, so this is already true when
        /// InitializeComponent runs and creates the memory labels. Every later use of those labels
        /// checks this flag first.
        /// </summary>
        private bool DevMode = true;
        private IContainer components;
        private string CaptionText;
        /// <summary>
        /// Holds DateTime.Now.Ticks (100-nanosecond units) from StartCorrection. UpdateProgress
        /// subtracts it to get the elapsed time.
        /// </summary>
        private long ExecutionStart;
        /// <summary>
        /// This is the drag origin, in the coordinates of whichever control got the press.
        /// Form_MouseMove compares against that same control's coordinates, so the offset stays
        /// consistent.
        /// </summary>
        private int _startX;
        private int _startY;
        /// <summary>
        /// Set to the number of selected rows in StartCorrection. It drives the Remaining count and
        /// is written into the report totals.
        /// </summary>
        private int TotalCounter;
        private int SuccessCounter;
        private int ErrorCounter;
        private int SkippedCounter;
        /// <summary>
        /// False during a run and set by FinishCorrection. It blocks a second finish and decides
        /// whether the Close button closes or only hides.
        /// </summary>
        private bool Completed;
        /// <summary>
        /// Stays 0 when no editor pane is found in PrepareCorrection, and that 0 is what
        /// ExecuteUndo then passes on.
        /// </summary>
        private int UndoUnitCount;

        /// <summary>
        /// The caption must be stored before any close question can be asked, and the icon is
        /// applied after the designer code so it is not overwritten.
        /// </summary>
        public CorrectionReportForm(string caption, Icon icon)
        {
            this.CaptionText = caption;
            this.InitializeComponent();
            // The grid can only take the row image list after InitializeComponent has created both
            // objects.
            this.ReportDataGrid.SetImageList(this.ReportImageList);
            this.Icon = icon;
            // The Load handler is also called here directly, so the memory label is placed before
            // the form is first shown.
            this.CorrectionReportForm_Load(this, EventArgs.Empty);
        }

        public bool IsCancelled
        {
            // The form is shown modeless while the batch runs; the result is Cancel once the user
            // confirmed Stop (or the closing question).
            get { return this.DialogResult == DialogResult.Cancel; }
        }

        /// <summary>
        /// The components container owns the two image lists, so disposing it releases them
        /// together with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the dialog layout. Nearly every label, the panel and the form itself are wired to
        /// Form_MouseDown and Form_MouseMove so the window can be dragged from them, while buttons
        /// and the grid are not. The memory labels exist only when DevMode is set. BeginInit and
        /// EndInit on the grid bracket its setup.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ResourceManager manager = new ResourceManager(typeof (CorrectionReportForm));
            this.DetailsLabel = new Label();
            this.ProgressPanel = new CorrectionReportForm.BorderPanel();
            this.EstimatedTotalInfoLabel = new Label();
            this.EstimatedTotalLabel = new Label();
            this.ElapsedTimeInfoLabel = new Label();
            this.ElapsedTimeLabel = new Label();
            this.ProcessLabel = new Label();
            this.ReportProgressBar = new ProgressBar();
            this.SkippedLabel = new Label();
            this.SkippedInfoLabel = new Label();
            this.ErrorLabel = new Label();
            this.ErrorInfoLabel = new Label();
            this.TotalLabel = new Label();
            this.SuccessInfoLabel = new Label();
            this.TotalInfoLabel = new Label();
            this.RemainingInfoLabel = new Label();
            this.RemainingLabel = new Label();
            this.SuccessLabel = new Label();
            this.CompletePictureBox = new PictureBox();
            this.ReportButton = new UltraButton();
            this.SaveAsButton = new UltraButton();
            this.StopButton = new UltraButton();
            this.UndoButton = new UltraButton();
            this.ReportDataGrid = new ReportGrid();
            this.CloseButton = new UltraButton();
            this.CorrectionReportTopLabel = new Label();
            this.CorrectionReportBodyLabel = new Label();
            this.TopLineLabel = new Label();
            this.BottonLineLabel = new Label();
            this.ReportImageList = new ImageList(this.components);
            this.HeaderImageList = new ImageList(this.components);
            this.CompleteLabel = new Label();
            if (this.DevMode)
            {
                this.MemoryLabel = new Label();
                this.MemoryInfoLabel = new Label();
            }
            ((ISupportInitialize)this.ReportDataGrid).BeginInit();
            this.SuspendLayout();
            // DetailsLabel
            this.DetailsLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            this.DetailsLabel.AutoSize = true;
            this.DetailsLabel.Location = new Point(8, 156);
            this.DetailsLabel.Name = "DetailsLabel";
            this.DetailsLabel.Size = new Size(42, 17);
            this.DetailsLabel.TabIndex = 19;
            this.DetailsLabel.Text = "&Details:";
            this.DetailsLabel.MouseMove += new MouseEventHandler(this.Form_MouseMove);
            this.DetailsLabel.MouseDown += new MouseEventHandler(this.Form_MouseDown);
            // ProgressPanel
            this.ProgressPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.ProgressPanel.BackColor = SystemColors.Control;
            this.ProgressPanel.Location = new Point(8, 78);
            this.ProgressPanel.Name = "ProgressPanel";
            this.ProgressPanel.Size = new Size(620, 73);
            this.ProgressPanel.TabIndex = 4;
            this.ProgressPanel.Controls.AddRange(new Control[]
            {
                this.EstimatedTotalInfoLabel,
                this.EstimatedTotalLabel,
                this.ElapsedTimeInfoLabel,
                this.ElapsedTimeLabel,
                this.ProcessLabel,
                this.ReportProgressBar,
                this.SkippedLabel,
                this.SkippedInfoLabel,
                this.ErrorLabel,
                this.ErrorInfoLabel,
                this.TotalLabel,
                this.SuccessInfoLabel,
                this.TotalInfoLabel,
                this.RemainingInfoLabel,
                this.RemainingLabel,
                this.SuccessLabel,
                this.CompletePictureBox,
                this.CompleteLabel
            });
            this.ProgressPanel.MouseMove += new MouseEventHandler(this.Form_MouseMove);
            this.ProgressPanel.MouseDown += new MouseEventHandler(this.Form_MouseDown);
            // EstimatedTotalInfoLabel
            this.EstimatedTotalInfoLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.EstimatedTotalInfoLabel.Location = new Point(268, 48);
            this.EstimatedTotalInfoLabel.Name = "EstimatedTotalInfoLabel";
            this.EstimatedTotalInfoLabel.Size = new Size(55, 21);
            this.EstimatedTotalInfoLabel.TabIndex = 10;
            this.EstimatedTotalInfoLabel.Text = "0:00:00";
            this.EstimatedTotalInfoLabel.MouseMove += new MouseEventHandler(this.Form_MouseMove);
            this.EstimatedTotalInfoLabel.MouseDown += new MouseEventHandler(this.Form_MouseDown);
            // EstimatedTotalLabel
            this.EstimatedTotalLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.EstimatedTotalLabel.AutoSize = true;
            this.EstimatedTotalLabel.Location = new Point(178, 48);
            this.EstimatedTotalLabel.Name = "EstimatedTotalLabel";
            this.EstimatedTotalLabel.Size = new Size(86, 21);
            this.EstimatedTotalLabel.TabIndex = 9;
            this.EstimatedTotalLabel.Text = "Estimated Total:";
            this.EstimatedTotalLabel.MouseMove += new MouseEventHandler(this.Form_MouseMove);
            this.EstimatedTotalLabel.MouseDown += new MouseEventHandler(this.Form_MouseDown);
            // ElapsedTimeInfoLabel
            this.ElapsedTimeInfoLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            this.ElapsedTimeInfoLabel.Location = new Point(92, 48);
            this.ElapsedTimeInfoLabel.Name = "ElapsedTimeInfoLabel";
            this.ElapsedTimeInfoLabel.Size = new Size(55, 21);
            this.ElapsedTimeInfoLabel.TabIndex = 8;
            this.ElapsedTimeInfoLabel.Text = "0:00:00";
            this.ElapsedTimeInfoLabel.MouseMove += new MouseEventHandler(this.Form_MouseMove);
            this.ElapsedTimeInfoLabel.MouseDown += new MouseEventHandler(this.Form_MouseDown);
            // ElapsedTimeLabel
            this.ElapsedTimeLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            this.ElapsedTimeLabel.AutoSize = true;
            this.ElapsedTimeLabel.Location = new Point(8, 48);
            this.ElapsedTimeLabel.Name = "ElapsedTimeLabel";
            this.ElapsedTimeLabel.Size = new Size(75, 21);
            this.ElapsedTimeLabel.TabIndex = 7;
            this.ElapsedTimeLabel.Text = "Elapsed Time:";
            this.ElapsedTimeLabel.MouseMove += new MouseEventHandler(this.Form_MouseMove);
            this.ElapsedTimeLabel.MouseDown += new MouseEventHandler(this.Form_MouseDown);
            // ProcessLabel
            this.ProcessLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            this.ProcessLabel.Location = new Point(8, 5);
            this.ProcessLabel.Name = "ProcessLabel";
            this.ProcessLabel.Size = new Size(392, 21);
            this.ProcessLabel.TabIndex = 5;
            this.ProcessLabel.Text = "Processing...";
            this.ProcessLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.ProcessLabel.MouseMove += new MouseEventHandler(this.Form_MouseMove);
            this.ProcessLabel.MouseDown += new MouseEventHandler(this.Form_MouseDown);
            // CompleteLabel
            this.CompleteLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.CompleteLabel.Location = new Point(45, 20);
            this.CompleteLabel.Font = new Font("Tahoma", 10f, FontStyle.Bold, GraphicsUnit.Point, 204);
            this.CompleteLabel.Name = "CompleteLabel";
            this.CompleteLabel.Size = new Size(372, 21);
            this.CompleteLabel.TabIndex = 5;
            this.CompleteLabel.Text = "Correcting violations complete";
            this.CompleteLabel.MouseMove += new MouseEventHandler(this.Form_MouseMove);
            this.CompleteLabel.MouseDown += new MouseEventHandler(this.Form_MouseDown);
            this.CompleteLabel.Visible = false;
            // ReportProgressBar
            this.ReportProgressBar.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            this.ReportProgressBar.Location = new Point(8, 28);
            this.ReportProgressBar.Name = "ReportProgressBar";
            this.ReportProgressBar.Size = new Size(302, 16);
            this.ReportProgressBar.TabIndex = 6;
            this.ReportProgressBar.Value = 35;
            this.ReportProgressBar.MouseMove += new MouseEventHandler(this.Form_MouseMove);
            this.ReportProgressBar.MouseDown += new MouseEventHandler(this.Form_MouseDown);
            // ErrorLabel
            this.ErrorLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.ErrorLabel.Location = new Point(566, 16);
            this.ErrorLabel.AutoSize = true;
            this.ErrorLabel.Name = "ErrorLabel";
            this.ErrorLabel.Size = new Size(48, 21);
            this.ErrorLabel.TabIndex = 14;
            this.ErrorLabel.Text = "Error";
            this.ErrorLabel.MouseMove += new MouseEventHandler(this.Form_MouseMove);
            this.ErrorLabel.MouseDown += new MouseEventHandler(this.Form_MouseDown);
            // ErrorInfoLabel
            this.ErrorInfoLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.ErrorInfoLabel.Location = new Point(516, 16);
            this.ErrorInfoLabel.Name = "ErrorInfoLabel";
            this.ErrorInfoLabel.Size = new Size(40, 21);
            this.ErrorInfoLabel.TabIndex = 13;
            this.ErrorInfoLabel.Text = "0";
            this.ErrorInfoLabel.TextAlign = ContentAlignment.TopRight;
            this.ErrorInfoLabel.MouseMove += new MouseEventHandler(this.Form_MouseMove);
            this.ErrorInfoLabel.MouseDown += new MouseEventHandler(this.Form_MouseDown);
            // SkippedLabel
            this.SkippedLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.SkippedLabel.Location = new Point(566, 38);
            this.SkippedLabel.AutoSize = true;
            this.SkippedLabel.Name = "SkippedLabel";
            this.SkippedLabel.Size = new Size(55, 21);
            this.SkippedLabel.TabIndex = 14;
            this.SkippedLabel.Text = "Skipped";
            this.SkippedLabel.MouseMove += new MouseEventHandler(this.Form_MouseMove);
            this.SkippedLabel.MouseDown += new MouseEventHandler(this.Form_MouseDown);
            // SkippedInfoLabel
            this.SkippedInfoLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.SkippedInfoLabel.Location = new Point(516, 38);
            this.SkippedInfoLabel.Name = "SkippedInfoLabel";
            this.SkippedInfoLabel.Size = new Size(40, 21);
            this.SkippedInfoLabel.TabIndex = 13;
            this.SkippedInfoLabel.Text = "0";
            this.SkippedInfoLabel.TextAlign = ContentAlignment.TopRight;
            this.SkippedInfoLabel.MouseMove += new MouseEventHandler(this.Form_MouseMove);
            this.SkippedInfoLabel.MouseDown += new MouseEventHandler(this.Form_MouseDown);
            // TotalLabel
            this.TotalLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.TotalLabel.Location = new Point(466, 16);
            this.TotalLabel.AutoSize = true;
            this.TotalLabel.Name = "TotalLabel";
            this.TotalLabel.Size = new Size(48, 21);
            this.TotalLabel.TabIndex = 18;
            this.TotalLabel.Text = "Total";
            this.TotalLabel.MouseMove += new MouseEventHandler(this.Form_MouseMove);
            this.TotalLabel.MouseDown += new MouseEventHandler(this.Form_MouseDown);
            // SuccessInfoLabel
            this.SuccessInfoLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.SuccessInfoLabel.Location = new Point(416, 38);
            this.SuccessInfoLabel.Name = "SuccessInfoLabel";
            this.SuccessInfoLabel.Size = new Size(40, 21);
            this.SuccessInfoLabel.TabIndex = 15;
            this.SuccessInfoLabel.Text = "0";
            this.SuccessInfoLabel.TextAlign = ContentAlignment.TopRight;
            this.SuccessInfoLabel.MouseMove += new MouseEventHandler(this.Form_MouseMove);
            this.SuccessInfoLabel.MouseDown += new MouseEventHandler(this.Form_MouseDown);
            // TotalInfoLabel
            this.TotalInfoLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.TotalInfoLabel.Location = new Point(416, 16);
            this.TotalInfoLabel.Name = "TotalInfoLabel";
            this.TotalInfoLabel.Size = new Size(40, 21);
            this.TotalInfoLabel.TabIndex = 17;
            this.TotalInfoLabel.Text = "0";
            this.TotalInfoLabel.TextAlign = ContentAlignment.TopRight;
            this.TotalInfoLabel.MouseMove += new MouseEventHandler(this.Form_MouseMove);
            this.TotalInfoLabel.MouseDown += new MouseEventHandler(this.Form_MouseDown);
            // RemainingInfoLabel
            this.RemainingInfoLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.RemainingInfoLabel.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 204);
            this.RemainingInfoLabel.Location = new Point(312, 28);
            this.RemainingInfoLabel.Name = "RemainingInfoLabel";
            this.RemainingInfoLabel.Size = new Size(40, 21);
            this.RemainingInfoLabel.TabIndex = 11;
            this.RemainingInfoLabel.Text = "0";
            this.RemainingInfoLabel.TextAlign = ContentAlignment.TopRight;
            this.RemainingInfoLabel.MouseMove += new MouseEventHandler(this.Form_MouseMove);
            this.RemainingInfoLabel.MouseDown += new MouseEventHandler(this.Form_MouseDown);
            // RemainingLabel
            this.RemainingLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.RemainingLabel.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 204);
            this.RemainingLabel.AutoSize = true;
            this.RemainingLabel.Location = new Point(352, 28);
            this.RemainingLabel.Name = "RemainingLabel";
            this.RemainingLabel.Size = new Size(85, 21);
            this.RemainingLabel.TabIndex = 12;
            this.RemainingLabel.Text = "Remaining";
            this.RemainingLabel.MouseMove += new MouseEventHandler(this.Form_MouseMove);
            this.RemainingLabel.MouseDown += new MouseEventHandler(this.Form_MouseDown);
            // SuccessLabel
            this.SuccessLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.SuccessLabel.Location = new Point(466, 38);
            this.SuccessLabel.AutoSize = true;
            this.SuccessLabel.Name = "SuccessLabel";
            this.SuccessLabel.Size = new Size(55, 21);
            this.SuccessLabel.TabIndex = 16;
            this.SuccessLabel.Text = "Success";
            this.SuccessLabel.MouseMove += new MouseEventHandler(this.Form_MouseMove);
            this.SuccessLabel.MouseDown += new MouseEventHandler(this.Form_MouseDown);
            // CompletePictureBox
            this.CompletePictureBox.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            this.CompletePictureBox.Location = new Point(8, 10);
            this.CompletePictureBox.Name = "CompletePictureBox";
            this.CompletePictureBox.Size = new Size(26, 26);
            this.CompletePictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            this.CompletePictureBox.Image = (Image)manager.GetObject("CompletePictureBox.Image");
            this.CompletePictureBox.TabIndex = 26;
            this.CompletePictureBox.TabStop = false;
            this.CompletePictureBox.Visible = false;
            this.CompletePictureBox.MouseMove += new MouseEventHandler(this.Form_MouseMove);
            this.CompletePictureBox.MouseDown += new MouseEventHandler(this.Form_MouseDown);
            if (this.DevMode)
            {
                // MemoryLabel
                this.MemoryLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                this.MemoryLabel.Location = new Point(9, 448);
                this.MemoryLabel.Name = "MemoryLabel";
                this.MemoryLabel.AutoSize = true;
                this.MemoryLabel.Size = new Size(100, 15);
                this.MemoryLabel.TabIndex = 1;
                this.MemoryLabel.Text = "Memory:";
                // MemoryInfoLabel
                this.MemoryInfoLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                this.MemoryInfoLabel.Location = new Point(16, 448);
                this.MemoryInfoLabel.Name = "MemoryInfoLabel";
                this.MemoryInfoLabel.AutoSize = true;
                this.MemoryInfoLabel.Size = new Size(100, 15);
                this.MemoryInfoLabel.TabIndex = 1;
                this.MemoryInfoLabel.Text = "";
            }
            // ReportButton
            this.ReportButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.ReportButton.BackColor = Color.Transparent;
            this.ReportButton.Location = new Point(438, 394);
            this.ReportButton.Name = "ReportButton";
            this.ReportButton.Size = new Size(90, 25);
            this.ReportButton.TabIndex = 23;
            this.ReportButton.Text = "&Report";
            this.ReportButton.Click += new EventHandler(this.ReportButton_Click);
            // SaveAsButton
            this.SaveAsButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.SaveAsButton.BackColor = Color.Transparent;
            this.SaveAsButton.Location = new Point(538, 394);
            this.SaveAsButton.Name = "SaveAsButton";
            this.SaveAsButton.Size = new Size(90, 25);
            this.SaveAsButton.TabIndex = 23;
            this.SaveAsButton.Text = "&Save As...";
            this.SaveAsButton.Click += new EventHandler(this.SaveAsButton_Click);
            // UndoButton
            this.UndoButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.UndoButton.BackColor = Color.Transparent;
            this.UndoButton.Location = new Point(238, 394);
            this.UndoButton.Name = "UndoButton";
            this.UndoButton.Size = new Size(90, 25);
            this.UndoButton.TabIndex = 22;
            this.UndoButton.Text = "&Undo";
            this.UndoButton.Click += new EventHandler(this.ExecuteUndo);
            // StopButton
            this.StopButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.StopButton.BackColor = Color.Transparent;
            this.StopButton.Location = new Point(338, 394);
            this.StopButton.Name = "StopButton";
            this.StopButton.Size = new Size(90, 25);
            this.StopButton.TabIndex = 23;
            this.StopButton.Text = "&Stop";
            this.StopButton.Click += new EventHandler(this.ExecuteStop);
            // ReportDataGrid
            this.ReportDataGrid.InitializeGridLayout();
            this.ReportDataGrid.Enabled = true;
            this.ReportDataGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.ReportDataGrid.Enabled = true;
            this.ReportDataGrid.Location = new Point(8, 176);
            this.ReportDataGrid.Name = "ReportDataGrid";
            this.ReportDataGrid.Size = new Size(620, 208);
            this.ReportDataGrid.TabIndex = 24;
            // CloseButton
            this.CloseButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.CloseButton.DialogResult = DialogResult.Cancel;
            this.CloseButton.BackColor = Color.Transparent;
            this.CloseButton.Location = new Point(538, 440);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new Size(90, 25);
            this.CloseButton.TabIndex = 25;
            this.CloseButton.Text = "&Close";
            this.CloseButton.Click += new EventHandler(this.PrepareCloseForm);
            // CorrectionReportTopLabel
            this.CorrectionReportTopLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            this.CorrectionReportTopLabel.Font = new Font("Tahoma", 11.25f, FontStyle.Bold, GraphicsUnit.Point, 204);
            this.CorrectionReportTopLabel.Location = new Point(12, 12);
            this.CorrectionReportTopLabel.Name = "CorrectionReportTopLabel";
            this.CorrectionReportTopLabel.Size = new Size(244, 25);
            this.CorrectionReportTopLabel.TabIndex = 1;
            this.CorrectionReportTopLabel.Text = "Correcting Violations...";
            this.CorrectionReportTopLabel.MouseMove += new MouseEventHandler(this.Form_MouseMove);
            this.CorrectionReportTopLabel.MouseDown += new MouseEventHandler(this.Form_MouseDown);
            // CorrectionReportBodyLabel
            this.CorrectionReportBodyLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            this.CorrectionReportBodyLabel.Location = new Point(32, 34);
            this.CorrectionReportBodyLabel.Name = "CorrectionReportBodyLabel";
            this.CorrectionReportBodyLabel.Size = new Size(224, 16);
            this.CorrectionReportBodyLabel.TabIndex = 2;
            this.CorrectionReportBodyLabel.Text = "Click Stop to interrupt the process.";
            this.CorrectionReportBodyLabel.MouseMove += new MouseEventHandler(this.Form_MouseMove);
            this.CorrectionReportBodyLabel.MouseDown += new MouseEventHandler(this.Form_MouseDown);
            // TopLineLabel
            this.TopLineLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.TopLineLabel.BorderStyle = BorderStyle.Fixed3D;
            this.TopLineLabel.Location = new Point(0, 66);
            this.TopLineLabel.Name = "TopLineLabel";
            this.TopLineLabel.Size = new Size(637, 1);
            this.TopLineLabel.TabIndex = 3;
            this.TopLineLabel.MouseMove += new MouseEventHandler(this.Form_MouseMove);
            this.TopLineLabel.MouseDown += new MouseEventHandler(this.Form_MouseDown);
            // BottonLineLabel
            this.BottonLineLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.BottonLineLabel.BorderStyle = BorderStyle.Fixed3D;
            this.BottonLineLabel.Location = new Point(0, 428);
            this.BottonLineLabel.Name = "BottonLineLabel";
            this.BottonLineLabel.Size = new Size(637, 1);
            this.BottonLineLabel.TabIndex = 24;
            this.BottonLineLabel.MouseMove += new MouseEventHandler(this.Form_MouseMove);
            this.BottonLineLabel.MouseDown += new MouseEventHandler(this.Form_MouseDown);
            // ReportImageList
            this.ReportImageList.ImageSize = new Size(16, 16);
            this.ReportImageList.ImageStream = (ImageListStreamer) manager.GetObject("ReportImageList.ImageStream");
            this.ReportImageList.TransparentColor = Color.Transparent;
            // HeaderImageList
            this.HeaderImageList.ImageSize = new Size(32, 32);
            this.HeaderImageList.ImageStream = (ImageListStreamer) manager.GetObject("HeaderImageList.ImageStream");
            this.HeaderImageList.TransparentColor = Color.Magenta;
            // CorrectionReportForm
            this.AcceptButton = this.StopButton;
            this.AutoScaleBaseSize = new Size(5, 14);
            this.BackColor = SystemColors.Window;
            this.CancelButton = this.StopButton;
            this.ClientSize = new Size(637, 476);
            this.Controls.Add(this.BottonLineLabel);
            this.Controls.Add(this.TopLineLabel);
            this.Controls.Add(this.CorrectionReportBodyLabel);
            this.Controls.Add(this.CorrectionReportTopLabel);
            this.Controls.Add(this.DetailsLabel);
            this.Controls.Add(this.ProgressPanel);
            this.Controls.Add(this.ReportButton);
            this.Controls.Add(this.SaveAsButton);
            this.Controls.Add(this.StopButton);
            this.Controls.Add(this.UndoButton);
            this.Controls.Add(this.ReportDataGrid);
            this.Controls.Add(this.CloseButton);
            if (this.DevMode)
            {
                this.Controls.Add(this.MemoryLabel);
                this.Controls.Add(this.MemoryInfoLabel);
            }
            this.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.ForeColor = SystemColors.ControlText;
            this.MinimumSize = new Size(645, 465);
            this.MinimizeBox = false;
            this.Name = "CorrectionReportForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Correcting Violations";
            this.Load += new EventHandler(this.CorrectionReportForm_Load);
            this.FormClosing += new FormClosingEventHandler(this.CorrectionReportForm_Closing);
            this.MouseDown += new MouseEventHandler(this.Form_MouseDown);
            this.MouseMove += new MouseEventHandler(this.Form_MouseMove);
            ((ISupportInitialize)this.ReportDataGrid).EndInit();
            this.ResumeLayout(false);
        }

        public void PrepareCorrection()
        {
            // The editor pane is reached by walking four Parent levels up from the solution view
            // control.
            ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
            CrdataEditorPane editorPane = (CrdataEditorPane)gridService.SolutionView().Parent.Parent.Parent.Parent;
            // The editor's undo-unit count is recorded before any correction runs. ExecuteUndo
            // later passes this same number back to the editor pane.
            if (editorPane != null)
                this.UndoUnitCount = editorPane.GetUndoUnitCount();
            // Enabling Stop here also makes CorrectionReportForm_Closing veto any close from this
            // point on.
            this.StopButton.Enabled = true;
            this.ReportButton.Enabled = false;
            this.SaveAsButton.Enabled = false;
            // Header clicks select instead of sorting during a run, so the grid order keeps
            // matching the currency position.
            this.ReportDataGrid.DisplayLayout.Bands[0].Override.HeaderClickAction = HeaderClickAction.Select;
            // While Completed is false the button reads Hide, and PrepareCloseForm hides the
            // dialog instead of closing it.
            this.CloseButton.Text = "&Hide";
            this.ShowDetails("Preparing correct violations...");
            // A single placeholder row keeps the grid bound and gives the currency manager a
            // current item before the real rows exist.
            ReportItem[] reportItems = new ReportItem[1] { new ReportItem("Preparing correct violations...") };
            this.ReportDataGrid.BindData(reportItems);
            // Position 0 points at the placeholder, so the first UpdateProgress moves to row 1.
            CurrencyManager currencyManager = (CurrencyManager) this.BindingContext[this.ReportDataGrid.DataSource];
            currencyManager.Position = 0;
            this.ReportDataGrid.RestoreGroupState();
            // Resetting the flag lets FinishCorrection run again for this batch.
            this.Completed = false;
        }

        /// <summary>
        /// A null array returns without touching the dialog. An empty array binds only the
        /// placeholder and sets the bar maximum and TotalCounter to 0.
        /// </summary>
        public void StartCorrection(UltraGridRow[] selectedRows)
        {
            if (selectedRows == null)
                return;
            int length = selectedRows.Length;
            this.ExecutionStart = DateTime.Now.Ticks;
            // The chained assignment zeroes the bar minimum, the bar value and all three result
            // counters in one statement.
            this.ReportProgressBar.Minimum = this.ReportProgressBar.Value = this.SuccessCounter = this.ErrorCounter = this.SkippedCounter = 0;
            // The bar maximum equals the row count, so after the last UpdateProgress the bar value
            // reaches its maximum.
            this.ReportProgressBar.Maximum = this.TotalCounter = length;
            this.TotalInfoLabel.Text = length.ToString();
            this.StopButton.Enabled = true;
            this.ReportButton.Enabled = false;
            this.SaveAsButton.Enabled = false;
            // Undo stays disabled until FinishCorrection turns it back on.
            this.UndoButton.Enabled = false;
            this.ReportDataGrid.DisplayLayout.Bands[0].Override.HeaderClickAction = HeaderClickAction.Select;
            this.CloseButton.Text = "&Hide";
            // The data source is kept as an ArrayList, because GeneratePrivateReportAs reads
            // DataSource back as an ArrayList and writes nothing otherwise.
            ArrayList arrayList = new ArrayList();
            // This placeholder occupies index 0. Every rule row therefore sits one position after
            // its index in selectedRows, and the report writer drops index 0.
            arrayList.Add(new ReportItem("Preparing correct violations..."));
            for (int index = 0; index < length; ++index)
            {
                IRule rule = selectedRows[index].ListObject as IRule;
                // Rows whose object is not an IRule are left out of the list but still count in
                // TotalCounter, so the totals can exceed the listed rows.
                if (rule != null)
                {
                    string file = rule.File;
                    string itemName = rule.ItemName;
                    string str = string.Empty;
                    // The text of the chosen correction is looked up with SelectedCorrectionIndex.
                    // A rule with no options keeps an empty third part.
                    string[] correctionOptions = rule.AutoCorrectionOptions;
                    if (correctionOptions != null && correctionOptions.Length > 0)
                        str = correctionOptions[rule.SelectedCorrectionIndex];
                    // The row text joins file, item name and option text with " -> " separators,
                    // formatted with the invariant culture.
                    arrayList.Add(new ReportItem(string.Format(CultureInfo.InvariantCulture, "{0} -> {1} -> {2}", file, itemName, str), rule));
                }
            }
            this.ReportDataGrid.BindData(arrayList);
            this.ReportDataGrid.RestoreGroupState();
            CurrencyManager currencyManager = (CurrencyManager) this.BindingContext[this.ReportDataGrid.DataSource];
            currencyManager.Position = 0;
            // This marks the placeholder row as Success. RecordResult does not count it because
            // Position is 0.
            this.RecordResult(ServiceKind.None);
            // The placeholder row is refreshed so it shows its Success status straight away.
            UltraGridRow ultraGridRow = this.ReportDataGrid.Rows[currencyManager.Position];
            if (ultraGridRow != null)
                ultraGridRow.Refresh(RefreshRow.FireInitializeRow);
            this.Completed = false;
        }

        public void UpdateProgress()
        {
            // The empty string reaches ShowDetails, which replaces blank text with
            // "Processing...". Only a null argument leaves the label unchanged.
            this.UpdateProgress(string.Empty);
        }

        /// <summary>
        /// Called once per item, before RecordResult for that item, so that RecordResult stamps the
        /// row this call moved to.
        /// </summary>
        public void UpdateProgress(string currentProcess)
        {
            try
            {
                // Grid layout is suspended for the whole update. The finally block resumes it even
                // if a step throws.
                this.ReportDataGrid.SuspendLayout();
                CurrencyManager currencyManager = (CurrencyManager) this.BindingContext[this.ReportDataGrid.DataSource];
                // The position advances before the work item is reported. After k calls it equals
                // k, the number of rows reached, and the matching result is then recorded against
                // that row.
                currencyManager.Position = currencyManager.Position + 1;
                int position = currencyManager.Position;
                // DoEvents lets the dialog repaint and react to Stop/Hide during a long correction
                // loop that runs on the UI thread.
                Application.DoEvents();
                try
                {
                    // Clearing the selection can throw while the grid is rebinding. The failure is
                    // ignored so the new row can still be selected.
                    this.ReportDataGrid.Selected.Rows.Clear();
                }
                catch (Exception)
                {
                }
                // The grid row index equals the currency position only because sorting is off
                // during the run.
                this.ReportDataGrid.Selected.Rows.Add(this.ReportDataGrid.Rows[position]);
                // The bar value follows the position. For example, with TotalCounter 40 the bar
                // reads 10 of 40 after ten calls.
                this.ReportProgressBar.Value = position;
                if (currentProcess != null)
                    this.ShowDetails(currentProcess);
                // For example, 40 total at position 10 leaves 30 remaining.
                int remaining = this.TotalCounter - position;
                // Once no rows remain the count is blanked instead of showing 0 or a negative
                // number.
                this.RemainingInfoLabel.Text = remaining <= 0 ? string.Empty : remaining.ToString();
                long ticks = DateTime.Now.Ticks - this.ExecutionStart;
                this.UpdateElapsedTime(CorrectionReportForm.FormatDuration(new TimeSpan(ticks)));
                // This guard prevents division by zero before any row is processed or when the
                // batch is empty.
                if (position != 0 && this.ReportProgressBar.Maximum != 0)
                {
                    // Starting from the elapsed ticks means a failed division still leaves a
                    // sensible estimate to show.
                    long estimatedTicks = ticks;
                    try
                    {
                        // The total is projected linearly from progress. For example, 30 s elapsed
                        // at row 10 of 40 is 25% done, which gives an estimate of 120 s.
                        estimatedTicks = (long)(ticks / ((double)position / this.ReportProgressBar.Maximum));
                    }
                    catch (Exception)
                    {
                    }
                    this.UpdateEstimatedTotal(CorrectionReportForm.FormatDuration(new TimeSpan(estimatedTicks)));
                }
            }
            finally
            {
                // Passing false resumes layout without forcing an immediate layout pass.
                this.ReportDataGrid.ResumeLayout(false);
            }
        }

        private static string FormatDuration(TimeSpan timeSpan)
        {
            // The output is H:MM:SS with only the Hours component. For example, 1 h 5 min 7 s
            // gives "1:05:07". Whole days are not shown, so 25 h appears as "1:00:00".
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}", timeSpan.Hours, timeSpan.Minutes.ToString().PadLeft(2, '0'), timeSpan.Seconds.ToString().PadLeft(2, '0'));
        }

        /// <summary>
        /// Passes an empty message, which is stored only when the status is an error.
        /// </summary>
        public void RecordResult(ServiceKind status)
        {
            this.RecordResult(status, string.Empty);
        }

        /// <summary>
        /// Stamps the ReportItem under the current position, which UpdateProgress has just
        /// advanced, and updates the matching counter label.
        /// </summary>
        public void RecordResult(ServiceKind status, string message)
        {
            CurrencyManager currencyManager = (CurrencyManager) this.BindingContext[this.ReportDataGrid.DataSource];
            ReportItem reportItem = (ReportItem) currencyManager.Current;
            // The default enum value means success. First means error and Second means skipped.
            // Any other value only refreshes the row.
            if (status == default(ServiceKind))
            {
                reportItem.Status = "Success";
                // The placeholder row at position 0 is marked Success but not counted.
                if (currencyManager.Position > 0)
                    ++this.SuccessCounter;
                this.SuccessInfoLabel.Text = this.SuccessCounter.ToString();
            }
            else if (status == ServiceKind.First)
            {
                // For an error, the caller's message is stored so the row and the report show why
                // the correction failed.
                reportItem.Status = "Error";
                ++this.ErrorCounter;
                this.ErrorInfoLabel.Text = this.ErrorCounter.ToString();
                reportItem.Message = message;
            }
            else if (status == ServiceKind.Second)
            {
                reportItem.Status = "Skipped";
                ++this.SkippedCounter;
                // A skipped item always gets this fixed message; the message argument is ignored
                // here.
                reportItem.Message = "Re-run the correction operation. Code element context has changed";
                this.SkippedInfoLabel.Text = this.SkippedCounter.ToString();
            }
            // The row is refreshed so InitializeRow runs again and the grid shows the new status
            // and message.
            UltraGridRow ultraGridRow = this.ReportDataGrid.Rows[currencyManager.Position];
            if (ultraGridRow != null)
                ultraGridRow.Refresh(RefreshRow.FireInitializeRow);
            if (this.DevMode)
            {
                // Passing false reads the managed heap size without forcing a garbage collection
                // first.
                long totalMemory = GC.GetTotalMemory(false);
                // Bytes are divided by 1048576 (1024 × 1024) to give whole megabytes, truncated.
                long num = totalMemory / 1048576L;
                this.MemoryInfoLabel.Text = num.ToString() + " Mb";
            }
        }

        /// <summary>
        /// Lets the code running the batch close the dialog programmatically, even while a run is
        /// still active.
        /// </summary>
        public void RequestClose()
        {
            // The closing handler is detached first. Otherwise it would veto this close while Stop
            // is still enabled.
            this.FormClosing -= new FormClosingEventHandler(this.CorrectionReportForm_Closing);
            this.Close();
        }

        /// <summary>
        /// The stopped flag chooses the final caption and header image. Everything else switches
        /// the dialog into its finished layout.
        /// </summary>
        public void FinishCorrection(bool stopped)
        {
            // This guard makes the method idempotent. A second call, for example after Stop and
            // then the normal end, changes nothing.
            if (this.Completed)
                return;
            this.Completed = true;
            this.SuspendLayout();
            try
            {
                this.ReportProgressBar.Minimum = 0;
                // The bar is filled to its maximum even when the run was stopped early.
                this.ReportProgressBar.Value = this.ReportProgressBar.Maximum;
                this.StopButton.Enabled = false;
                this.ReportButton.Enabled = true;
                this.SaveAsButton.Enabled = true;
                this.UndoButton.Enabled = true;
                // After the run, header clicks sort by a single column.
                this.ReportDataGrid.DisplayLayout.Bands[0].Override.HeaderClickAction = HeaderClickAction.SortSingle;
                // Sorting and grouping by Status are enabled only after the run, because the
                // position-driven progress relies on the original row order.
                this.ReportDataGrid.DisplayLayout.Bands[0].Columns["Status"].AllowGroupBy = Infragistics.Win.DefaultableBoolean.True;
                this.ProcessLabel.Visible = false;
                this.ReportProgressBar.Visible = false;
                this.RemainingLabel.Visible = false;
                this.RemainingInfoLabel.Visible = false;
                this.CloseButton.Text = "&Close";
                if (stopped)
                    this.CompleteLabel.Text = "Correcting violations process was stopped";
                else
                    this.CompleteLabel.Text = "Correcting violations complete";
                // HeaderImageList index 1 is the stopped image and index 0 is the completed image.
                this.CompletePictureBox.Image = this.HeaderImageList.Images[stopped ? 1 : 0];
                this.CompletePictureBox.Visible = true;
                this.CompleteLabel.Visible = true;
                // At the end, Elapsed shows the last estimated total. At full progress the
                // estimate equals the elapsed time measured at the last update.
                this.ElapsedTimeInfoLabel.Text = this.EstimatedTotalInfoLabel.Text;
                this.EstimatedTotalLabel.Text = "Total:";
                // The Load handler runs again to realign the memory value label after the layout
                // changes.
                this.CorrectionReportForm_Load(this, EventArgs.Empty);
            }
            finally
            {
                this.ResumeLayout(false);
            }
            // Group state is restored after layout resumes, so the grid keeps its grouping after
            // the sort settings change.
            this.ReportDataGrid.RestoreGroupState();
        }

        private void CorrectionReportForm_Closing(object sender, FormClosingEventArgs e)
        {
            // While a run is active, closing is always vetoed. The user's answer only sets
            // DialogResult, which the caller of ShowDialog reads. Cancel means stop.
            if (this.StopButton.Enabled)
            {
                // Any DialogResult already set by a button is cleared first, so only a confirmed
                // answer leaves Cancel. If no message service is available it stays None.
                this.DialogResult = DialogResult.None;
                IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
                if (messageService != null)
                {
                    if (messageService.AskQuestion(this, StopQuestionText, this.CaptionText))
                        this.DialogResult = DialogResult.Cancel;
                    else
                        this.DialogResult = DialogResult.None;
                }
                e.Cancel = true;
            }
        }

        private void ReportButton_Click(object sender, EventArgs ea)
        {
            // The Report button is enabled only after FinishCorrection, so the report reflects a
            // finished or stopped run.
            this.GenerateReport();
        }

        private void SaveAsButton_Click(object sender, EventArgs ea)
        {
            // Like Report, Save As becomes available only once the run has finished.
            this.GenerateReportAs();
        }

        private void CorrectionReportForm_Load(object sender, EventArgs e)
        {
            // The memory labels exist only in DevMode, so the offset is applied only then.
            if (this.DevMode)
            {
                // The value label is placed just after the auto-sized caption label, overlapping
                // it by 2 pixels.
                this.MemoryInfoLabel.Left = this.MemoryLabel.Left + this.MemoryLabel.Width - 2;
            }
        }

        /// <summary>
        /// The press point in client coordinates is stored as the drag origin for moving the
        /// window.
        /// </summary>
        private void Form_MouseDown(object sender, MouseEventArgs ea)
        {
            this._startX = ea.X;
            this._startY = ea.Y;
        }

        /// <summary>
        /// For example, a press at (50,10) followed by a move to (60,12) shifts the form 10 pixels
        /// right and 2 pixels down.
        /// </summary>
        private void Form_MouseMove(object sender, MouseEventArgs ea)
        {
            // Only a left-button drag moves the form. Plain hovering does nothing.
            if (ea.Button != MouseButtons.Left)
                return;
            // The form moves by the mouse offset from the press point, so any labelled area can
            // drag the borderless-looking dialog.
            this.Left -= this._startX - ea.X;
            this.Top -= this._startY - ea.Y;
        }

        private void PrepareCloseForm(object sender, EventArgs ea)
        {
            // After completion, Close really closes. During a run the button reads Hide and only
            // hides the dialog, returning Ignore so the caller keeps correcting.
            if (this.Completed)
            {
                this.Close();
                return;
            }
            // Ignore tells the caller the dialog was hidden rather than stopped, so IsCancelled
            // stays false.
            this.DialogResult = DialogResult.Ignore;
            this.Hide();
        }

        private void ExecuteUndo(object sender, EventArgs ea)
        {
            // The editor pane is found the same way as in PrepareCorrection, four Parent levels
            // above the solution view.
            ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
            CrdataEditorPane editorPane = (CrdataEditorPane)gridService.SolutionView().Parent.Parent.Parent.Parent;
            if (editorPane != null)
                editorPane.UndoUnits(this.UndoUnitCount);
            // Pending messages are processed so the editor can apply the undo before the dialog
            // closes.
            Application.DoEvents();
            // Once FinishCorrection has disabled Stop, this Close is not vetoed by the closing
            // handler.
            this.Close();
        }

        /// <summary>
        /// Stop is also the dialog's AcceptButton and CancelButton, so Enter and Escape ask the
        /// same question. Without a message service the click does nothing.
        /// </summary>
        private void ExecuteStop(object sender, EventArgs ea)
        {
            IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
            if (messageService != null)
            {
                if (messageService.AskQuestion(this, StopQuestionText, this.CaptionText))
                {
                    // Setting DialogResult ends the modal loop. A declined question leaves the
                    // dialog open.
                    this.DialogResult = DialogResult.Cancel;
                    return;
                }
                // Clearing the result keeps any earlier button result from ending the dialog after
                // the user declines.
                this.DialogResult = DialogResult.None;
            }
        }

        /// <summary>
        /// Sets the status line and pumps messages so it is visible during long synchronous work.
        /// </summary>
        private void ShowDetails(string details)
        {
            // Identical text is skipped to avoid a needless repaint and message pump on every
            // item.
            if (string.Compare(this.ProcessLabel.Text, details, false, CultureInfo.InvariantCulture) == 0)
                return;
            // Null or blank details fall back to the generic text.
            if (details == null || details.Trim().Length == 0)
                this.ProcessLabel.Text = "Processing...";
            else
                this.ProcessLabel.Text = details;
            try
            {
                // Update forces an immediate repaint of the label. A failure there is ignored,
                // because the text is already set.
                this.ProcessLabel.Update();
            }
            catch (Exception)
            {
            }
            Application.DoEvents();
        }

        /// <summary>
        /// Follows the same pattern as ShowDetails without the equality check: set the text, force
        /// a repaint, then pump messages.
        /// </summary>
        private void UpdateElapsedTime(string currentValue)
        {
            this.ElapsedTimeInfoLabel.Text = currentValue;
            try
            {
                this.ElapsedTimeInfoLabel.Update();
            }
            catch (Exception)
            {
            }
            Application.DoEvents();
        }

        /// <summary>
        /// Shares the set, repaint and pump pattern of UpdateElapsedTime, for the estimated-total
        /// label.
        /// </summary>
        private void UpdateEstimatedTotal(string currentValue)
        {
            this.EstimatedTotalInfoLabel.Text = currentValue;
            try
            {
                this.EstimatedTotalInfoLabel.Update();
            }
            catch (Exception)
            {
            }
            Application.DoEvents();
        }

        /// <summary>
        /// Writes the report to a new temporary .xml file and opens it, showing a wait cursor until
        /// the write and launch return.
        /// </summary>
        private void GenerateReport()
        {
            this.Cursor = Cursors.WaitCursor;
            try
            {
                // GetTempFileName creates an empty .tmp file. Copying it gives an .xml file with
                // the same base name, for example abc.tmp becomes abc.xml, overwriting any earlier
                // one.
                string tempFile = Path.GetTempFileName();
                // The temporary file is re-created with an .xml extension so the shell opens it
                // with the XML handler. The original .tmp file is then removed on a best-effort
                // basis.
                string file = Path.Combine(Path.GetDirectoryName(tempFile), Path.GetFileNameWithoutExtension(tempFile) + ".xml");
                File.Copy(tempFile, file, true);
                try
                {
                    File.Delete(tempFile);
                }
                catch (Exception)
                {
                }
                // True makes the writer open the file through the shell after writing it.
                this.GeneratePrivateReportAs(file, true);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Lets the user pick the report file, then writes it without opening it.
        /// </summary>
        private void GenerateReportAs()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            try
            {
                IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                // The default name is the solution name plus a suffix, for example MySolution
                // gives MySolution_CorrectionReport.xml.
                string defaultFileName = projectService.CurrentOpenSolution.Name + "_CorrectionReport.xml";
                saveFileDialog.AddExtension = true;
                saveFileDialog.Filter = "Xml Files (*.xml) | *.xml";
                // No overwrite prompt is shown. An existing file is truncated when the report is
                // written.
                saveFileDialog.OverwritePrompt = false;
                saveFileDialog.FileName = defaultFileName;
                // An initial folder is offered only when the solution's folder exists.
                if (projectService.CurrentOpenSolution != null)
                {
                    if (projectService.CurrentOpenSolution.Location != null && Directory.Exists(Path.GetDirectoryName(projectService.CurrentOpenSolution.Location)))
                        saveFileDialog.InitialDirectory = Path.GetDirectoryName(projectService.CurrentOpenSolution.Location);
                }
                saveFileDialog.RestoreDirectory = true;
                // The host application object is wrapped so it can act as the owner window of the
                // save dialog.
                WinWrapper winWrapper = new WinWrapper();
                IAmbienceAddInService ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                winWrapper.applicationObject = ambienceService.ApplicationObject;
                // Cancelling the dialog returns without writing anything. The finally block still
                // disposes the dialog.
                if (saveFileDialog.ShowDialog(winWrapper) != DialogResult.OK)
                    return;
                string filename = saveFileDialog.FileName;
                this.GeneratePrivateReportAs(filename, false);
            }
            finally
            {
                if (saveFileDialog != null)
                    saveFileDialog.Dispose();
            }
        }

        /// <summary>
        /// Serializes every rule row together with the four counters into XML, headed by a
        /// stylesheet instruction, and opens the file afterwards when isAutoOpen is set.
        /// </summary>
        private void GeneratePrivateReportAs(string file, bool isAutoOpen)
        {
            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            string solutionName = projectService.CurrentOpenSolution.Name;
            ArrayList dataSource = this.ReportDataGrid.DataSource as ArrayList;
            if (dataSource == null)
                return;
            // This skips the placeholder at index 0. The data source always holds at least that
            // row once a run was prepared.
            ReportItem[] ReportItems = new ReportItem[dataSource.Count - 1];
            dataSource.CopyTo(1, ReportItems, 0, dataSource.Count - 1);
            // The counters are passed as strings, so the report totals match the labels shown in
            // the dialog.
            ReportItemsWrapper wrapper = new ReportItemsWrapper(solutionName, ReportItems, this.TotalCounter.ToString(), this.ErrorCounter.ToString(), this.SuccessCounter.ToString(), this.SkippedCounter.ToString());
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace keeps the serializer from adding the
            // xsi/xsd namespace declarations to the root.
            namespaces.Add(string.Empty, string.Empty);
            // An empty default namespace keeps the elements unqualified.
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(ReportItemsWrapper), string.Empty);
            // OpenOrCreate followed by SetLength(0) replaces any earlier content of a reused file.
            FileStream fileStream = new FileStream(file, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Write);
            try
            {
                fileStream.SetLength(0L);
                StreamWriter output = new StreamWriter(fileStream);
                try
                {
                    string xslFilePath = Path.Combine(Path.Combine(FileUtilityService.InstalledAppPath, "Xsl"), "CodeItRightCorrectionReport.xsl");
                    xslFilePath = xslFilePath.Replace("\\", "/");
                    xslFilePath = "file:///" + xslFilePath;
                    XmlTextWriter xmlTextWriter = new XmlTextWriter(output);
                    // The processing instruction is written before the serializer starts the root
                    // element, so viewers apply the stylesheet to the whole document.
                    xmlTextWriter.WriteProcessingInstruction("xml-stylesheet", "type=\"text/xsl\" href=\"" + xslFilePath + "\"");
                    xmlSerializer.Serialize(xmlTextWriter, wrapper, namespaces);
                    xmlTextWriter.Close();
                }
                finally
                {
                    if (output != null)
                        output.Dispose();
                }
            }
            finally
            {
                if (fileStream != null)
                    fileStream.Dispose();
            }
            // Save As stops here. Only the temporary-file path continues on to open the report.
            if (!isAutoOpen)
                return;
            try
            {
                // The XML file is started through the shell, which opens it in the registered
                // viewer. A failure is logged instead of shown to the user.
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.CreateNoWindow = true;
                startInfo.FileName = file;
                startInfo.WindowStyle = ProcessWindowStyle.Normal;
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exceptionService.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// A panel that paints a one-pixel solid border in the button-shadow colour. It uses double
        /// buffering and repaints on resize to avoid flicker.
        /// </summary>
        private sealed class BorderPanel : Panel
        {
            /// <summary>
            /// The border colour and pen width are read from the system colours once, when the
            /// panel is created.
            /// </summary>
            private Color LineColor = SystemColors.ButtonShadow;
            private int LineWidth = (int)SystemPens.ButtonShadow.Width;

            /// <summary>
            /// Turning off the standard border leaves the custom one-pixel border drawn in OnPaint
            /// as the only border.
            /// </summary>
            public BorderPanel()
            {
                BorderStyle = BorderStyle.None;
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                SetStyle(ControlStyles.ResizeRedraw, true);
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            }

            /// <summary>
            /// Reports the width of the system button-shadow pen captured at construction.
            /// </summary>
            public int BorderWidth
            {
                get { return this.LineWidth; }
            }

            /// <summary>
            /// The base paint runs first, then the border is drawn on top, around the full client
            /// rectangle.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, this.LineColor, ButtonBorderStyle.Solid);
            }
        }
    }
}

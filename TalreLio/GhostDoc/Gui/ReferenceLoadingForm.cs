/*
 * Shows a modal dialog whose two progress bars track a status bar service, the first for the
 * current step (Total and Value) and the second for the overall run (TotalTotal and TotalValue).
 * The constructor resolves the service, builds the controls, subscribes six handlers and seeds
 * both bars and the caption from the service's current state. Each handler first moves itself to
 * the UI thread, then reads fresh values from the service rather than from its event arguments.
 * Closing the form removes the same six handlers, and the dialog result tells completion (OK)
 * apart from Hide (Cancel).
 */
using System;
using System.Drawing;
using System.Windows.Forms;


using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.GhostDoc.Gui
{
	/// <summary>
	/// Modal dialog that mirrors the status bar service's two progress channels. It closes itself
	/// with OK when the overall channel finishes, or with Cancel when Hide is pressed.
	/// </summary>
	public sealed class ReferenceLoadingForm : Form
	{
		#region Constructors

		public ReferenceLoadingForm()
		{
			// This must be resolved before anything below subscribes to it or reads from it.
			this.statusBarService = 
				(IStatusBarService)ServiceManager.Services.GetService(
					typeof(IStatusBarService));

			this.InitializeComponent();

			this.pictureBox.Image = SystemIcons.Information.ToBitmap();

			// Each of these six subscriptions has a matching removal in OnClosing, so a handler
			// added here must also be removed there.
			this.statusBarService.StartProgress += OnStartProgress;
			this.statusBarService.Progress += OnProgress;
			this.statusBarService.FinishProgress += OnFinishProgress;
			this.statusBarService.TotalStartProgress += OnTotalStartProgress;
			this.statusBarService.TotalProgress += OnTotalProgress;
			this.statusBarService.TotalFinishProgress += OnTotalFinishProgress;

			// Start from the service's current state, so opening mid-parse shows progress already
			// made.
			this.progressBar.Minimum = 0;
			// If the service reports a Total of zero, the bar keeps Maximum at zero and OnProgress
			// fills in the real total on its first tick.
			this.progressBar.Maximum = this.statusBarService.Total;
			this.progressBar.Value = this.statusBarService.Value;

			this.progressBar2.Minimum = 0;
			this.progressBar2.Maximum = this.statusBarService.TotalTotal;
			this.progressBar2.Value = this.statusBarService.TotalValue;

			this.SetCaption(this.statusBarService.Message);
		}

		#endregion

		#region Methods

		private void InitializeComponent()
		{
			this.pictureBox = new PictureBox();
			this.progressLabel = new Label();
			this.progressPanel = new Panel();
			this.progressPanel2 = new Panel();
			this.progressBar = new CustomProgressBar();
			this.progressBar2 = new CustomProgressBar();
			this.headerLabel = new Label();
			this.hideButton = new Button();
			this.progressPanel.SuspendLayout();
			this.progressPanel2.SuspendLayout();
			this.SuspendLayout();

			this.pictureBox.Location = new System.Drawing.Point(14, 14);
			this.pictureBox.Name = "pictureBox1";
			this.pictureBox.Size = new System.Drawing.Size(32, 32);
			this.pictureBox.TabIndex = 0;
			this.pictureBox.TabStop = false;
			this.progressLabel.Location = new System.Drawing.Point(61, 62);
			this.progressLabel.Name = "ProgressLabel";
			this.progressLabel.Size = new System.Drawing.Size(332, 21);
			this.progressLabel.TabIndex = 1;
			this.progressPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.progressBar
			});
			this.progressPanel.Location = new System.Drawing.Point(61, 84);
			this.progressPanel.Name = "panel1";
			this.progressPanel.Size = new System.Drawing.Size(329, 25);
			this.progressPanel.TabIndex = 2;
			this.progressPanel2.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.progressBar2
			});
			this.progressPanel2.Location = new System.Drawing.Point(61, 112);
			this.progressPanel2.Name = "panel1";
			this.progressPanel2.Size = new System.Drawing.Size(329, 25);
			this.progressPanel2.TabIndex = 2;
			this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.progressBar.Maximum = 0;
			this.progressBar.Minimum = 0;
			this.progressBar.Name = "progressBar1";
			this.progressBar.Size = new System.Drawing.Size(325, 19);
			this.progressBar.TabIndex = 0;
			this.progressBar.Value = 0;
			this.progressBar2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.progressBar2.Maximum = 0;
			this.progressBar2.Minimum = 0;
			this.progressBar2.Name = "progressBar2";
			this.progressBar2.Size = new System.Drawing.Size(325, 19);
			this.progressBar2.TabIndex = 0;
			this.progressBar2.Value = 0;

			this.headerLabel.Location = new System.Drawing.Point(61, 16);
			this.headerLabel.Name = "HeaderLabel";
			this.headerLabel.Size = new System.Drawing.Size(332, 44);
			this.headerLabel.TabIndex = 3;
			this.headerLabel.Text = "The command you requested will be available when " +
				Platform.GhostDoc.VersionIndependentName + " finishes parsing projects.";

			this.hideButton.Location = new System.Drawing.Point(312, 142);
			this.hideButton.Name = "HideButton";
			this.hideButton.Size = new System.Drawing.Size(74, 22);
			this.hideButton.TabIndex = 4;
			this.hideButton.Text = "&Hide";
			this.hideButton.Click += new System.EventHandler(OnHideButtonClick);

			this.AcceptButton = this.hideButton;
			this.CancelButton = this.hideButton;
			this.ClientSize = new System.Drawing.Size(398, 175);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.hideButton,
				this.headerLabel,
				this.progressPanel,
				this.progressPanel2,
				this.progressLabel,
				this.pictureBox});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ReferenceLoadingForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.FormClosing += new FormClosingEventHandler(OnClosing);
			this.AutoScaleDimensions = new SizeF(12F, 27F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.progressPanel.ResumeLayout(false);
			this.progressPanel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Detach from the service so it stops calling into a closed form and no longer holds a
		/// reference to it.
		/// </summary>
		private void OnClosing(object sender, FormClosingEventArgs e)
		{
			this.statusBarService.StartProgress -= OnStartProgress;
			this.statusBarService.Progress -= OnProgress;
			this.statusBarService.FinishProgress -= OnFinishProgress;
			this.statusBarService.TotalStartProgress -= OnTotalStartProgress;
			this.statusBarService.TotalProgress -= OnTotalProgress;
			this.statusBarService.TotalFinishProgress -= OnTotalFinishProgress;
		}

		/// <summary>
		/// Hide only closes the dialog; the service keeps running, and OnClosing still detaches the
		/// handlers.
		/// </summary>
		private void OnHideButtonClick(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void OnStartProgress(object sender, EventArgs e)
		{
			// Service events can arrive on a worker thread. Re-run on the UI thread, then return
			// so the body runs only once.
			if (this.InvokeRequired)
			{
				// Invoke is synchronous, so the calling worker thread waits until the UI thread
				// has finished updating the bar.
				this.Invoke(
					new EventHandler(OnStartProgress), 
					new object[] { sender, e });

				return;
			}

			// A new step restarts only the first bar at zero with that step's total; the overall
			// bar is left as it is.
			this.progressBar.Minimum = 0;
			this.progressBar.Maximum = this.statusBarService.Total;
			this.progressBar.Value = 0;

			this.SetCaption(this.statusBarService.Message);
		}

		private void OnProgress(object sender, EventArgs e)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(
					new EventHandler(OnProgress), 
					new object[] { sender, e });

				return;
			}

			// A bar still at zero maximum (total unknown when the form opened) picks up the total
			// on the first tick.
			if (this.progressBar.Maximum == 0)
			{
				this.progressBar.Maximum = this.statusBarService.Total;
			}

			// The event arguments are ignored; the value and caption always come from the
			// service's current properties.
			this.progressBar.Value = this.statusBarService.Value;

			// The overall bar is refreshed here too, so it moves with every step tick, not only on
			// TotalProgress.
			if (this.progressBar2.Maximum == 0)
			{
				this.progressBar2.Maximum = this.statusBarService.TotalTotal;
			}

			this.progressBar2.Value = this.statusBarService.TotalValue;

			this.SetCaption(this.statusBarService.Message);
		}

		private void OnFinishProgress(object sender, EventArgs e)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(
					new EventHandler(OnFinishProgress), 
					new object[] { sender, e });

				return;
			}

			// Pump messages so the full bar paints, then hold it for half a second. The UI thread
			// is blocked during the pause.
			this.progressBar.Value = this.progressBar.Maximum;
			Application.DoEvents();

			System.Threading.Thread.Sleep(500);

			Application.DoEvents();

			// The empty caption marks the step as done until the next OnStartProgress or
			// OnProgress sets new text.
			this.SetCaption(string.Empty);
		}

		private void OnTotalStartProgress(object sender, EventArgs e)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(
					new EventHandler(OnTotalStartProgress), 
					new object[] { sender, e });

				return;
			}

			// Unlike OnStartProgress, this restarts only the overall bar and leaves the caption
			// unchanged.
			this.progressBar2.Minimum = 0;
			this.progressBar2.Maximum = this.statusBarService.TotalTotal;
			this.progressBar2.Value = 0;
		}

		private void OnTotalProgress(object sender, EventArgs e)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(
					new EventHandler(OnTotalProgress), 
					new object[] { sender, e });

				return;
			}

			if (this.progressBar2.Maximum == 0)
			{
				this.progressBar2.Maximum = this.statusBarService.TotalTotal;
			}

			this.progressBar2.Value = this.statusBarService.TotalValue;
		}

		private void OnTotalFinishProgress(object sender, EventArgs e)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(
					new EventHandler(OnTotalFinishProgress), 
					new object[] { sender, e });

				return;
			}

			// The overall bar is shown full for the same half-second pause before the dialog
			// closes, and closing fires FormClosing, which runs OnClosing.
			this.progressBar2.Value = this.progressBar2.Maximum;
			Application.DoEvents();

			System.Threading.Thread.Sleep(500);

			Application.DoEvents();

			// OK means parsing finished; the Hide button yields Cancel.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void SetCaption(string value)
		{
			// Case-sensitive comparison; the label is assigned only when the text actually
			// differs.
			if (string.Compare(
				this.progressLabel.Text,
				value,
				false,
				System.Globalization.CultureInfo.InvariantCulture) != 0)
			{
				this.progressLabel.Text = value;
			}
		}

		#endregion

		#region Fields

		private Label progressLabel;
		private Label headerLabel;
		private Button hideButton;
		private PictureBox pictureBox;
		private Panel progressPanel;
		private Panel progressPanel2;
		/// <summary>
		/// progressBar follows the step channel (Total, Value) and progressBar2 follows the overall
		/// channel (TotalTotal, TotalValue).
		/// </summary>
		private CustomProgressBar progressBar;
		private CustomProgressBar progressBar2;
		/// <summary>
		/// Resolved once in the constructor and read by every handler, so the service must already
		/// be registered when the form is created.
		/// </summary>
		private IStatusBarService statusBarService;

		#endregion

		private delegate void SetCaptionHandler(string value);
	}
}

/*
 * Reports template validation failures from either one exception or a collection of compiler
 * errors. The Details button flips its own caption, and ResizeDialog reads that caption to grow or
 * shrink the form and show or hide the details box and navigation buttons. The constructors and
 * the Prev/Next handlers share errors and errorIndex, and every entry is rendered through
 * FormatError. OK is both the accept and cancel button, so Enter and Esc close the form.
 */
using System;
using System.Windows.Forms;
using System.CodeDom.Compiler;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DocumentationMaintenance
{
	internal class TemplateErrorDialog : Form
	{
		/// <summary>
		/// Position of the error shown in detailsTextBox; Prev and Next are enabled only when a
		/// neighbouring entry exists.
		/// </summary>
		private int errorIndex;
		private CompilerErrorCollection errors;
		private Button okButton;
		private Button showDetailsButton;
		private Button prevButton;
		private Button nextButton;
		private PictureBox infoPictureBox;
		private Label warningLabel;
		private TextBox detailsTextBox;
		private ImageList imageList;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Win32 call that stops painting of the given window; passing IntPtr.Zero releases it.
		/// </summary>
		[DllImport("User32.dll")]
		private static extern bool LockWindowUpdate(IntPtr hWndLock);

		public TemplateErrorDialog(Exception e)
		{
			InitializeComponent();

			infoPictureBox.Image = imageList.Images[3];

			string text = "One or more errors occurred during the template validation.";
			text += Environment.NewLine;
			if (Environment.TickCount <= 96)
			{
				text += Environment.NewLine;
			}
			text += "Click Details for more information.";
			warningLabel.Text = text;

			// Details is disabled when there is no message text to show.
			if (e == null || e.Message == null || e.Message.Length == 0)
			{
				showDetailsButton.Enabled = false;
			}
			if (e != null)
			{
				detailsTextBox.Text = e.Message;
			}

			prevButton.Enabled = false;
			nextButton.Enabled = false;
		}

		public TemplateErrorDialog(CompilerErrorCollection errors)
		{
			this.errors = errors;

			InitializeComponent();

			infoPictureBox.Image = imageList.Images[3];

			string text = "One or more errors occurred during the template validation.";
			text += Environment.NewLine;
			if (Environment.TickCount <= 96)
			{
				text += Environment.NewLine;
			}
			text += "Click Details for more information.";
			warningLabel.Text = text;

			if (errors == null || errors.Count == 0)
			{
				showDetailsButton.Enabled = false;
			}
			else
			{
				// The first error is loaded up front, so opening Details shows it straight away.
				detailsTextBox.Text = FormatError(errors[0]);
			}
			errorIndex = 0;

			prevButton.Enabled = false;
			nextButton.Enabled = false;

			// Next is offered only when a second error exists; with one error both navigation
			// buttons stay disabled.
			if (errors != null && errors.Count > 1)
			{
				nextButton.Enabled = true;
			}
		}

		/// <summary>
		/// Arguments follow FormatError's order, so {3}, the error number, appears on the Code line
		/// ahead of {2}, the text.
		/// </summary>
		private static readonly string errorMessageFormat =
			"Line:\t{0}" + Environment.NewLine +
			"Column:\t{1}" + Environment.NewLine +
			"Code:\t{3}" + Environment.NewLine +
			"Error:\t{2}";

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources =
				new System.Resources.ResourceManager(typeof(TemplateErrorDialog));
			this.okButton = new System.Windows.Forms.Button();
			this.showDetailsButton = new System.Windows.Forms.Button();
			this.prevButton = new System.Windows.Forms.Button();
			this.nextButton = new System.Windows.Forms.Button();
			this.infoPictureBox = new System.Windows.Forms.PictureBox();
			this.warningLabel = new System.Windows.Forms.Label();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.detailsTextBox = new System.Windows.Forms.TextBox();

			this.SuspendLayout();

			// infoPictureBox
			this.infoPictureBox.Location =
				new System.Drawing.Point(10, 12);
			this.infoPictureBox.Name = "InfoPictureBox";
			this.infoPictureBox.Size = new System.Drawing.Size(36, 30);
			this.infoPictureBox.SizeMode =
				System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.infoPictureBox.TabIndex = 1;
			this.infoPictureBox.TabStop = false;

			// warningLabel
			this.warningLabel.Location =
				new System.Drawing.Point(58, 14);
			this.warningLabel.Name = "WarningLabel";
			this.warningLabel.Size = new System.Drawing.Size(322, 63);
			this.warningLabel.TabIndex = 2;

			// imageList
			this.imageList.ImageSize =
				new System.Drawing.Size(32, 32);
			this.imageList.ImageStream =
				((System.Windows.Forms.ImageListStreamer)(resources.GetObject("InfoImageList.ImageStream")));
			this.imageList.TransparentColor =
				System.Drawing.Color.Transparent;

			// okButton
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location =
				new System.Drawing.Point(220, 79);
			this.okButton.Name = "OkButton";
			this.okButton.Size = new System.Drawing.Size(74, 25);
			this.okButton.TabIndex = 3;
			this.okButton.Text = "OK";

			// showDetailsButton
			this.showDetailsButton.Location =
				new System.Drawing.Point(298, 79);
			this.showDetailsButton.Name = "ShowDetailsButton";
			this.showDetailsButton.Size = new System.Drawing.Size(82, 25);
			this.showDetailsButton.TabIndex = 4;
			this.showDetailsButton.Text = "&Details >>";
			this.showDetailsButton.Click +=
				new System.EventHandler(this.ShowDetailsButtonClick);

			// detailsTextBox
			this.detailsTextBox.Location =
				new System.Drawing.Point(8, 113);
			this.detailsTextBox.AcceptsReturn = true;
			this.detailsTextBox.Multiline = true;
			this.detailsTextBox.Name = "DetailsTextBox";
			this.detailsTextBox.ReadOnly = true;
			this.detailsTextBox.ScrollBars =
				System.Windows.Forms.ScrollBars.Vertical;
			this.detailsTextBox.Size = new System.Drawing.Size(371, 130);
			this.detailsTextBox.TabIndex = 6;
			this.detailsTextBox.Text = "";
			this.detailsTextBox.Visible = false;

			// prevButton
			this.prevButton.Location =
				new System.Drawing.Point(228, 252);
			this.prevButton.Name = "PrevButton";
			this.prevButton.Size = new System.Drawing.Size(74, 25);
			this.prevButton.TabIndex = 7;
			this.prevButton.Text = "&Prev";
			this.prevButton.Visible = false;
			this.prevButton.Click +=
				new System.EventHandler(this.PrevButtonClick);

			// nextButton
			this.nextButton.Location =
				new System.Drawing.Point(306, 252);
			this.nextButton.Name = "NextButton";
			this.nextButton.Size = new System.Drawing.Size(74, 25);
			this.nextButton.TabIndex = 8;
			this.nextButton.Text = "&Next";
			this.nextButton.Visible = false;
			this.nextButton.Enabled = false;
			this.nextButton.Click +=
				new System.EventHandler(this.NextButtonClick);

			// TemplateErrorDialog
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.AutoScale = true;
			this.AcceptButton = this.okButton;
			this.CancelButton = this.okButton;
			this.ClientSize = new System.Drawing.Size(390, 114);
			this.Controls.Add(this.infoPictureBox);
			this.Controls.Add(this.warningLabel);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.showDetailsButton);
			this.Controls.Add(this.detailsTextBox);
			this.Controls.Add(this.prevButton);
			this.Controls.Add(this.nextButton);
			this.ControlBox = false;
			this.Font = new System.Drawing.Font(
				"Tahoma", 8.25F);
			this.FormBorderStyle =
				System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "T4ErrorMessageBox";
			this.ShowInTaskbar = false;
			this.StartPosition =
				System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = resources.GetString("$this.Text");

			this.ResumeLayout(false);
		}

		/// <summary>
		/// The caption is the expanded/collapsed state that ResizeDialog tests, so both must use
		/// the same literal.
		/// </summary>
		private void ShowDetailsButtonClick(object sender, EventArgs e)
		{
			if (showDetailsButton.Text == "&Details >>")
			{
				showDetailsButton.Text = "&Details <<";
			}
			else
			{
				showDetailsButton.Text = "&Details >>";
			}
			ResizeDialog();
		}

		private void PrevButtonClick(object sender, EventArgs e)
		{
			if (errors != null)
			{
				// Prev is enabled only while errorIndex > 0, which keeps errorIndex - 1 in range.
				detailsTextBox.Text = FormatError(errors[errorIndex - 1]);
				errorIndex--;
			}

			prevButton.Enabled = (errorIndex > 0);
			nextButton.Enabled = (errorIndex < errors.Count - 1);
		}

		private void NextButtonClick(object sender, EventArgs e)
		{
			if (errors != null)
			{
				detailsTextBox.Text = FormatError(errors[errorIndex + 1]);
				errorIndex++;
			}

			prevButton.Enabled = (errorIndex > 0);
			nextButton.Enabled = (errorIndex < errors.Count - 1);
		}

		private void ResizeDialog()
		{
			try
			{
				// Painting stays frozen while the height and visibility change, and finally
				// releases it even on an exception.
				LockWindowUpdate(Handle);

				if (showDetailsButton.Text == "&Details >>")
				{
					// Collapsing divides by the factor used to expand: a 315-pixel form becomes
					// 140, and the int cast drops any fraction.
					Height = (int) (Height / 2.25);
					detailsTextBox.Visible = false;
					prevButton.Visible = false;
					nextButton.Visible = false;
				}
				else
				{
					Height = (int) (Height * 2.25);
					detailsTextBox.Visible = true;
					prevButton.Visible = true;
					nextButton.Visible = true;
				}
			}
			finally
			{
				LockWindowUpdate(IntPtr.Zero);
			}
		}

		/// <summary>
		/// Null text or number become empty strings, and invariant culture fixes number formatting
		/// regardless of locale.
		/// </summary>
		private string FormatError(CompilerError error)
		{
			return String.Format(System.Globalization.CultureInfo.InvariantCulture,
				errorMessageFormat, error.Line, error.Column,
				error.ErrorText != null ? error.ErrorText : String.Empty,
				error.ErrorNumber != null ? error.ErrorNumber : String.Empty);
		}
	}
}

/*
 * A fixed dialog that explains what an error report collects and shows the application name passed
 * in. It keeps the exception type and message only to pass them to the technical-details dialog
 * opened from the "click here" link. InitializeComponent builds the controls at design-time
 * positions, and the Shown handler then realigns the separators and the link using the measured
 * label widths.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TalreLio.Core;

namespace ErrorReporting
{
	/// <summary>
	/// Explains what an error report contains.
	/// </summary>
	internal sealed class ReportingDetailsForm : Form
	{
		Label label3;
		Label label6;
		Label label1;
		Label label2;
		Label label5;
		Label label8;
		Label label9;
		Label label10;
		Label label11;
		Button closeButton;
		LinkLabel label7;
		Label errorSignatureLabel;
		string exceptionType = string.Empty;
		string exceptionMessage = string.Empty;

		/// <summary>
		/// Initialises a new instance of the <see cref="ReportingDetailsForm"/> class.
		/// </summary>
		/// <param name="applicationName">Name of the application.</param>
		/// <param name="exceptionType">Type of the exception.</param>
		/// <param name="exceptionMessage">The exception message.</param>
		public ReportingDetailsForm(string applicationName, string exceptionType,
		                            string exceptionMessage)
		{
			// Controls must exist before errorSignatureLabel's text can be set.
			InitializeComponent();
			errorSignatureLabel.Text = applicationName;
			this.exceptionType = exceptionType;
			this.exceptionMessage = exceptionMessage;
		}

		private void InitializeComponent()
		{
			closeButton = new Button();
			label3 = new Label();
			label6 = new Label();
			label7 = new LinkLabel();
			label1 = new Label();
			label2 = new Label();
			errorSignatureLabel = new Label();
			label5 = new Label();
			label8 = new Label();
			label9 = new Label();
			label10 = new Label();
			label11 = new Label();
			SuspendLayout();
			// 
			// closeButton
			// 
			closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			closeButton.DialogResult = DialogResult.Ignore;
			closeButton.Location = new Point(468, 355);
			closeButton.Name = "CloseButton";
			closeButton.Size = new Size(74, 25);
			closeButton.TabIndex = 3;
			closeButton.Text = "&Close";
			closeButton.Click += new EventHandler(this.closeButton_Click);
			// 
			// label3
			// 
			label3.BorderStyle = BorderStyle.Fixed3D;
			label3.Dock = DockStyle.Top;
			label3.Name = "label3";
			label3.Size = new Size(552, 2);
			label3.TabIndex = 10;
			// 
			// label6
			// 
			label6.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			label6.AutoSize = true;
			label6.Location = new Point(14, 361);
			label6.Name = "label6";
			label6.Size = new Size(263, 13);
			label6.TabIndex = 13;
			label6.Text = "To view technical information about the error report,";
			// 
			// label7
			// 
			label7.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			label7.AutoSize = true;
			label7.Location = new Point(312, 361);
			label7.Name = "label7";
			label7.Size = new Size(52, 13);
			label7.TabIndex = 14;
			label7.TabStop = true;
			label7.Text = "click here";
			label7.LinkClicked += new LinkLabelLinkClickedEventHandler(this.label7_Click);
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Location = new Point(14, 14);
			label1.Name = "label1";
			label1.Size = new Size(79, 13);
			label1.TabIndex = 15;
			label1.Text = "Error signature";
			// 
			// label2
			// 
			label2.BorderStyle = BorderStyle.Fixed3D;
			label2.Location = new Point(104, 22);
			label2.Name = "label2";
			label2.Size = new Size(440, 2);
			label2.TabIndex = 16;
			// 
			// errorSignatureLabel
			// 
			errorSignatureLabel.Location = new Point(28, 36);
			errorSignatureLabel.Name = "ErrorSignatureLabel";
			errorSignatureLabel.Size = new Size(512, 38);
			errorSignatureLabel.TabIndex = 17;
			errorSignatureLabel.Text = "<error message>";
			// 
			// label5
			// 
			label5.AutoSize = true;
			label5.Location = new Point(14, 80);
			label5.Name = "label5";
			label5.Size = new Size(89, 13);
			label5.TabIndex = 18;
			label5.Text = "Reporting details";
			// 
			// label8
			// 
			label8.BorderStyle = BorderStyle.Fixed3D;
			label8.Location = new Point(116, 87);
			label8.Name = "label8";
			label8.Size = new Size(428, 2);
			label8.TabIndex = 19;
			// 
			// label9
			// 
			label9.Location = new Point(28, 100);
			label9.Name = "label9";
			label9.Size = new Size(528, 75);
			label9.TabIndex = 20;
			label9.Text = "This error report includes: information regarding the condition of the " +
			              Constants.ApplicationName + " when the problem occurred; the operating system version " +
			              "and computer hardware in use; your Digital Product ID, which could be used to identify your license; and " +
			              "the Internet Protocol (IP) address of your computer.";
			// 
			// label10
			// 
			label10.Location = new Point(28, 179);
			label10.Name = "label10";
			label10.Size = new Size(528, 90);
			label10.TabIndex = 21;
			label10.Text = "We do not intentionally collect your files, name, address, email address or any" +
				" other form of personally identifiable information. However, the error report " +
				"could contain customer specific information such as data from open files. While" +
				" this information could potentially be used to determine your identity, if " +
				"present, it will not be used.";
			// 
			// label11
			// 
			label11.Location = new Point(28, 273);
			label11.Name = "label11";
			label11.Size = new Size(528, 78);
			label11.TabIndex = 22;
			label11.Text = "The data that we collect will only be used to fix the problem. If more information" +
				" is available, we will tell you when you report the problem. This error report" +
				" will be sent to a database with limited access and will not be used for " +
				"marketing purposes.";
			// 
			// ReportingDetailsForm
			// 
			AcceptButton = closeButton;
			AutoScaleBaseSize = new Size(5, 13);
			ClientSize = new Size(552, 389);
			ControlBox = false;
			Controls.AddRange(new Control[] {
				label11,
				label10,
				label9,
				label8,
				label5,
				label1,
				label7,
				label6,
				errorSignatureLabel,
				label2,
				label3,
				closeButton});
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ReportingDetailsForm";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = Constants.ApplicationName;
			Shown += new EventHandler(this.ReportingDetailsForm_Shown);
			ResumeLayout(false);
		}

		private void ReportingDetailsForm_Shown(object sender,
		                                        EventArgs e)
		{
			// Auto-sized headings have real widths by now; with label1 at left 14 and width 79,
			// label2 starts at 98 and stretches to 8 pixels short of the form's outer width.
			label2.Left = label1.Left + label1.Width + 5;
			label2.Width = Width - label2.Left - 8;
			label8.Left = label5.Left + label5.Width + 5;
			label8.Width = Width - label8.Left - 8;
			// Puts the link directly after the sentence that precedes it.
			label7.Left = label6.Left + label6.Width;
		}

		private void closeButton_Click(object sender,
		                               EventArgs e)
		{
			// The dialog returns Cancel rather than the button's Ignore.
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void label7_Click(object sender,
		                          LinkLabelLinkClickedEventArgs e)
		{
			// Opens the technical details modally over this form and disposes of them on close.
			using (ErrorReportForm2 form =
			       new ErrorReportForm2(exceptionType, exceptionMessage))
			{
				System.Windows.Forms.DialogResult res = form.ShowDialog(this);
			}
		}
	}
}

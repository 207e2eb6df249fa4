using System;
using TalreLio.Core;

namespace ErrorReporting
{
	internal sealed partial class ErrorReportForm2
	{
		System.Windows.Forms.Label _label1;
		System.Windows.Forms.TextBox _reportDetailsTextBox;
		System.Windows.Forms.Button _buttonCopy;
		System.Windows.Forms.Button _buttonCancel;

		/// <summary>
		/// The Close button sets Ignore, but its click handler overrides it with Cancel.
		/// </summary>
		void InitializeComponent()
		{
			_buttonCancel = new System.Windows.Forms.Button();
			_label1 = new System.Windows.Forms.Label();
			_reportDetailsTextBox = new System.Windows.Forms.TextBox();
			_buttonCopy = new System.Windows.Forms.Button();
			SuspendLayout();
			
			_buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)
				(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			_buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Ignore;
			_buttonCancel.Location = new System.Drawing.Point(470, 427);
			_buttonCancel.Name = "CloseButton";
			_buttonCancel.Size = new System.Drawing.Size(74, 25);
			_buttonCancel.TabIndex = 0;
			_buttonCancel.Text = "&Close";
			_buttonCancel.Click += new System.EventHandler(OnCancelButtonClick);
			
			_label1.AutoSize = true;
			_label1.Location = new System.Drawing.Point(14, 14);
			_label1.Name = "label1";
			_label1.Size = new System.Drawing.Size(312, 13);
			_label1.TabIndex = 1;
			_label1.Text = "The following information about your process will be reported:";
			
			_reportDetailsTextBox.Location = new System.Drawing.Point(14, 39);
			_reportDetailsTextBox.Multiline = true;
			_reportDetailsTextBox.Name = "reportDetailsTextBox";
			_reportDetailsTextBox.ReadOnly = true;
			_reportDetailsTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			_reportDetailsTextBox.Size = new System.Drawing.Size(530, 377);
			_reportDetailsTextBox.TabIndex = 2;
			_reportDetailsTextBox.Text = "";
			
			_buttonCopy.Location = new System.Drawing.Point(14, 427);
			_buttonCopy.Name = "buttonCopy";
			_buttonCopy.Size = new System.Drawing.Size(132, 25);
			_buttonCopy.TabIndex = 6;
			_buttonCopy.Text = "Co&py to Clipboard";
			_buttonCopy.Click += new System.EventHandler(OnButtonCopyClick);
			
			AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			CancelButton = _buttonCancel;
			ClientSize = new System.Drawing.Size(558, 461);
			ControlBox = false;
			Controls.AddRange(new System.Windows.Forms.Control[] {
				_buttonCopy,
				_label1,
				_reportDetailsTextBox,
				_buttonCancel
			});
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ErrorReportContentForm";
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = Constants.ApplicationName;
			TopMost = false;
		}
	}
}

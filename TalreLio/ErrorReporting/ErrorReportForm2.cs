/*
 * Dialog that shows error report text in a read-only box and lets the user copy it or close the
 * dialog. Copying hands the text to a separate STA worker thread, because the clipboard API
 * requires that apartment, and waits for it to finish. Any failure disables the copy button
 * instead of surfacing an error.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using TalreLio.Core.Workspace.Controls;

namespace ErrorReporting
{
	internal sealed partial class ErrorReportForm2 : XPStyleForm
	{
		string _clipboardText = string.Empty;

		public ErrorReportForm2(string text, string label)
		{
			InitializeComponent();

			_reportDetailsTextBox.Text = text;
		}

		void OnCancelButtonClick(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;

			Close();
		}

		[STAThread]
		protected void CopyTextToClipboard()
		{
			var data = new DataObject();
			data.SetData(DataFormats.Text, _clipboardText);
			// Passing true keeps the data on the clipboard after this process exits.
			Clipboard.SetDataObject(data, true);
		}

		void OnButtonCopyClick(object sender, EventArgs e)
		{
			try
			{
				_clipboardText = _reportDetailsTextBox.Text;

				Exception copyError = null;
				var thread = new Thread(
					new ThreadStart(() => { try { CopyTextToClipboard(); } catch(Exception ex) { copyError = ex; } }));
				thread.SetApartmentState(ApartmentState.STA);
				thread.Start();
				thread.Join();
				if(copyError != null)
					throw copyError;
			}
			catch(Exception)
			{
				_buttonCopy.Enabled = false;
			}
		}
	}
}

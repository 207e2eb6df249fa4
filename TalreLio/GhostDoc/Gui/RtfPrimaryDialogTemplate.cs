using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
namespace TalreLio.GhostDoc.Gui
{
	/// <summary>
	/// Description:
	///		A blank application dialog with embedded context-sensitive help and rich-text body.
	/// </summary>
	public class RtfPrimaryDialogTemplate : EmptyPrimaryDialogTemplate
	{
		#region - Declarations -

		/// <summary>
		/// Default RTF to present if no RTFResourceName was set.
		/// </summary>
		private const string cstrEmptyRTF = @"{\rtf1\ansi\ansicpg1252\deff0\deflang1033{\fonttbl{\f0\fswiss\fcharset0 Arial;}}{\*\generator Msftedit 5.41.15.1503;}\viewkind4\uc1\pard\lang1031\b\f0\fs20 (no RTF resource specified)\b0\par}";

		/// <summary>
		/// Default RTF to present if the designer is active.
		/// </summary>
		private const string cstrInDesignerRTF = @"{\rtf1\ansi\ansicpg1252\deff0\deflang1033{\fonttbl{\f0\fswiss\fcharset0 Arial;}}{\*\generator Msftedit 5.41.15.1503;}\viewkind4\uc1\pard\lang1031\b\f0\fs20 (Running in design mode)\b0\par}";

		/// <summary>
		/// Flagged when OnLoad() returns.  This ensures that Designer won't die randomly when it starts
		/// and creates this dialog.
		/// </summary>
		private bool _isOnLoadCalled;

		/// <summary>
		/// Filename of the embedded RTF resource.
		/// </summary>
		private string _rtfResourceName;

		private ReadOnlyRichTextBox c_rtfText;
		private System.ComponentModel.IContainer components;
		#endregion

		#region - Constructors -

		public RtfPrimaryDialogTemplate()
		{
			InitializeComponent();

			// Gives the body the form's background so the text reads as part of the dialog rather
			// than as a text box.
			c_rtfText.BackColor = BackColor;
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		#region - Overrides/Events -

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			
			_isOnLoadCalled = true;
			LoadRTF();
		}

		#endregion

		#region - Methods -

		private void LoadRTF()
		{
			// A null name shows the placeholder body, and any other value is given to the text box
			// as RTF content.
			if (_rtfResourceName != null)
				c_rtfText.Rtf = _rtfResourceName ?? cstrInDesignerRTF;
			else
				c_rtfText.Rtf = cstrEmptyRTF;
		}

		#endregion

		#region - Properties -

		/// <summary>
		/// Gets or sets the filename (including extension) of the embedded RTF file.
		/// </summary>
		[System.ComponentModel.Description("Filename (including extension) of the embedded RTF file.")]
		public string RtfResourceName
		{
			get { return _rtfResourceName; }
			set
			{
				_rtfResourceName = value;

				// Before OnLoad the value is only stored, and OnLoad applies it.
				if (_isOnLoadCalled)
					LoadRTF();
			}
		}

		#endregion
		#region - Public Methods -

		/// <summary>
		/// Sets the RTF within the normal textbox.
		/// </summary>
		/// <param name="richText">The rich text.</param>
		public void SetRtf(string richText)
		{
			// Bypasses RtfResourceName, so setting that property after load replaces this text.
			c_rtfText.Rtf = richText;
		}
		#endregion
		#region Windows Form Designer Generated Code

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RtfPrimaryDialogTemplate));
			this.c_rtfText = new ReadOnlyRichTextBox();
			this.WorkspacePanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// ButtonPanel
			// 
			this.ButtonPanel.DockPadding.Bottom = 6;
			this.ButtonPanel.DockPadding.Left = 6;
			this.ButtonPanel.DockPadding.Right = 6;
			this.ButtonPanel.DockPadding.Top = 6;
			this.ButtonPanel.Name = "ButtonPanel";
			// 
			// WorkspacePanel
			// 
			this.WorkspacePanel.Controls.Add(this.c_rtfText);
			this.WorkspacePanel.DockPadding.Bottom = 12;
			this.WorkspacePanel.DockPadding.Left = 12;
			this.WorkspacePanel.DockPadding.Right = 12;
			this.WorkspacePanel.DockPadding.Top = 12;
			this.WorkspacePanel.Name = "WorkspacePanel";
			// 
			// c_rtfText
			// 
			this.c_rtfText.BackColor = System.Drawing.SystemColors.Window;
			this.c_rtfText.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.c_rtfText.Cursor = System.Windows.Forms.Cursors.Default;
			this.c_rtfText.Dock = System.Windows.Forms.DockStyle.Fill;
			this.c_rtfText.Location = new System.Drawing.Point(12, 12);
			this.c_rtfText.Name = "c_rtfText";
			this.c_rtfText.Size = new System.Drawing.Size(440, 175);
			this.c_rtfText.TabIndex = 0;
			this.c_rtfText.Text = "";
			// 
			// RtfPrimaryDialogTemplate
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(464, 273);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "RtfPrimaryDialogTemplate";
			this.WorkspacePanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}

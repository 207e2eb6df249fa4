using System;
using System.Windows.Forms;
namespace DocumentationMaintenance
{
	internal class RtfHelpPage : UserControl
	{
		#region Windows Forms Designer generated code
		public RtfHelpPage() : base()
		{
			//This call is required by the Windows Form Designer.
			InitializeComponent();
		}
		//UserControl overrides dispose to clean up the component list.
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if ((components != null)) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		//Required by the Windows Form Designer

		private System.ComponentModel.Container components = null;
		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.  
		//Do not modify it using the code editor.
		protected Panel WorkspacePanel;
		private Panel panel1;
		private TalreLio.GhostDoc.Gui.ReadOnlyRichTextBox c_rtfHelp;
		private void InitializeComponent()
		{
			this.WorkspacePanel = new System.Windows.Forms.Panel();
			this.c_rtfHelp = new TalreLio.GhostDoc.Gui.ReadOnlyRichTextBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			//
			//WorkspacePanel
			//
			this.WorkspacePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.WorkspacePanel.DockPadding.Left = 8;
			this.WorkspacePanel.DockPadding.Right = 6;
			this.WorkspacePanel.Location = new System.Drawing.Point(248, 6);
			this.WorkspacePanel.Name = "WorkspacePanel";
			this.WorkspacePanel.Size = new System.Drawing.Size(300, 336);
			this.WorkspacePanel.TabIndex = 1;
			this.WorkspacePanel.Visible = true;
			//
			//c_rtfHelp
			//
			this.c_rtfHelp.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.c_rtfHelp.ContextMenuStrip = PopupManager.CtxMenuBrowserHelp;
			this.c_rtfHelp.Dock = System.Windows.Forms.DockStyle.Fill;
			this.c_rtfHelp.Location = new System.Drawing.Point(0, 18);
			this.c_rtfHelp.Name = "c_rtfHelp";
			this.c_rtfHelp.Size = new System.Drawing.Size(246, 318);
			this.c_rtfHelp.TabIndex = 0;
			this.c_rtfHelp.Text = "";
			//
			//panel1
			//
			this.panel1.Controls.Add(this.c_rtfHelp);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel1.DockPadding.Top = 18;
			this.panel1.Location = new System.Drawing.Point(2, 6);
			this.panel1.Name = "c_pnlHelp";
			this.panel1.Size = new System.Drawing.Size(246, 336);
			this.panel1.TabIndex = 2;
			//
			//RtfHelpPage
			//
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.WorkspacePanel);
			this.Controls.Add(this.panel1);
			this.DockPadding.Bottom = 8;
			this.DockPadding.Left = 2;
			this.DockPadding.Right = 2;
			this.DockPadding.Top = 6;
			this.Name = "ConfigurationEditPage";
			this.Size = new System.Drawing.Size(550, 350);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
		private const string _defaultDocumentText = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1033{\\fonttbl{\\f0\\fswiss\\fcharset0 Arial;}}{\\*\\generator Msftedit 5.41.15.1503;}\\viewkind4\\uc1\\pard\\lang1031\\b\\f0\\fs20 (no RTF resource specified)\\b0\\par}";
		private bool _initialized;
		private string _rtfResource;
		/// <summary>
		/// Caused when the content of the page gets changed.
		/// </summary>
		public event EventHandler ContentChanged;
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Set before loading so that later RtfFileName changes reload the help panel at once.
			_initialized = true;
			this.LoadHelpDocument();
		}
		/// <summary>
		/// Raises the <see cref="ContentChanged"/> event.
		/// </summary>
		/// <param name="a">The arguments.</param>
		protected virtual void OnContentChanged(EventArgs a)
		{
			// With no subscribers the event is null, and invoking it would throw.
			if ((this.ContentChanged != null)) {
				this.ContentChanged(this, a);
			}
		}
		/// <summary>
		/// Loads the help document.
		/// </summary>
		private void LoadHelpDocument()
		{
			if (_rtfResource != null) {
				this.c_rtfHelp.Rtf = _rtfResource;
			} else {
				// A null file name clears the help text.
				this.c_rtfHelp.Rtf = string.Empty;
			}
		}
		/// <summary>
		/// Called when the page gets activated.
		/// </summary>
		protected virtual void OnActivate()
		{
		}
		/// <summary>
		/// Called when the page gets deactivated.
		/// </summary>
		protected virtual void OnDeactivate()
		{
		}
		/// <summary>
		/// Overwrite to validate the content of the page.
		/// </summary>
		protected virtual ValidationResult OnValidate()
		{
			return ValidationResult.Valid;
		}
		/// <summary>
		/// Filename (including extension) of the embedded RTF file.
		/// </summary>
		[System.ComponentModel.Description("Filename (including extension) of the embedded RTF file.")]
		public string RtfFileName {
			get { return _rtfResource; }
			set {
				_rtfResource = value;
				// Before OnLoad the value is only stored; OnLoad loads it once, so a value set at
				// design time or before the page is shown still appears.
				if (_initialized) {
					this.LoadHelpDocument();
				}
			}
		}
		public void Activate()
		{
			OnActivate();
		}
		public void Deactivate()
		{
			OnDeactivate();
		}
		/// <summary>
		/// 'new' hides ContainerControl.Validate(), so a call through a base-typed reference
		/// reaches the base method, not OnValidate.
		/// </summary>
		public new ValidationResult Validate()
		{
			return OnValidate();
		}
	}
	internal class ValidationResult
	{
		private bool _isValid;
		private string _message;
		public ValidationResult(bool isValid, string message)
		{
			_isValid = isValid;
			_message = message;
		}
		/// <summary>
		/// One shared instance is enough because the fields are only set in the constructor.
		/// </summary>
		public static readonly ValidationResult Valid = new ValidationResult(true, string.Empty);
		public bool IsValid()
		{
			return _isValid;
		}
		public string Message()
		{
			return _message;
		}
	}
}

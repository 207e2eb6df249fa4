namespace TalreLio.CodeItRight.Gui
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using Infragistics.Win;
    using Infragistics.Win.Misc;
    using Infragistics.Win.UltraWinGrid;
    using Infragistics.Win.UltraWinEditors;


	/// <summary>
	/// This provider is what both LicenseManager.Validate calls in this class consult, so swapping
	/// it changes how the evaluation period is computed and checked.
	/// </summary>
	[System.ComponentModel.LicenseProvider(typeof(TalreLio.CodeItRight.Gui.Licensing.CIRLicenseProvider))]
	public sealed class EvalForm : Form
	{
		//  Constructor
		//
		public EvalForm()
		{
			InitializeComponent();

			//  Set the version
			string Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
			this.lblVersion.Text = "Version " +
				Version.Substring(0, Version.IndexOf("."));

			try
			{
				//  Validate the license so the provider
				//  will initialize and tell the user how long they have
				//  to use their eval copy
				System.ComponentModel.LicenseManager.Validate(typeof(
					EvalForm));
				// RestEvalPeriod is read only after Validate returned, so the provider has run
				// first; the number is formatted with the current culture.
				labelStatus.Text = String.Format(System.Globalization.
					CultureInfo.CurrentCulture, "You can use this functionally complete " +
					"evaluation version for {0} more days.", TalreLio.CodeItRight.Gui.Licensing.CIRLicenseProvider.RestEvalPeriod.ToString(System.Globalization.CultureInfo.CurrentCulture));
			}
			catch (System.IO.FileNotFoundException) //  couldn't locate license file on disk
			{
				// In this branch the status keeps its default wording; it is shifted and bolded to
				// stand out.
				labelStatus.Location = new Point(12, 24);
				labelStatus.Font = new Font(labelStatus.Font.Name, labelStatus.Font.Size,
					FontStyle.Bold);
			}
			catch (Exception ex)
			{
				TalreLio.CodeObjectModel.Reflection.IHandledExceptionService handlerService =
					(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
					TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(
						TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));

				// The dialog still opens after this, showing the default status text.
				handlerService.HandledExceptionHandler(ex);
			}
		}
        
		#region Initialize Controls
		//  private field used to initialize and manage control objects
		private System.Windows.Forms.Label lblProductName;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Label lblCopyright;
		private System.Windows.Forms.Label lblWebsite;
		private System.Windows.Forms.Label lblSupport;
		private System.Windows.Forms.LinkLabel linkWeb;
		private System.Windows.Forms.LinkLabel linkSupport;
		private System.Windows.Forms.Label labelLine;
		private System.Windows.Forms.GroupBox groupThankYou;
		private System.Windows.Forms.Label labelDownload;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// buttonOK is the form's AcceptButton and carries DialogResult.OK, so Enter triggers it;
		/// its click handler also calls Close.
		/// </summary>
		private Infragistics.Win.Misc.UltraButton buttonOK;
		private Infragistics.Win.Misc.UltraButton buttonOrder;
		private System.Windows.Forms.Label labelStatus;
		private Infragistics.Win.Misc.UltraButton buttonRegister;
			
		//  Initialize the controls and container for this dialog
		//
		private void InitializeComponent()
		{
			//  Allocate namespace objects
			System.Resources.ResourceManager resources =
				new System.Resources.ResourceManager(
				typeof(AboutForm));

			//  Allocate controls
			this.components = new System.ComponentModel.Container();
			this.buttonOK = new Infragistics.Win.Misc.UltraButton();
			this.lblProductName = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.lblCopyright = new System.Windows.Forms.Label();
			this.lblWebsite = new System.Windows.Forms.Label();
			this.lblSupport = new System.Windows.Forms.Label();
			this.linkWeb = new System.Windows.Forms.LinkLabel();
			this.linkSupport = new System.Windows.Forms.LinkLabel();
			toolTip1 = new System.Windows.Forms.ToolTip(components);
			this.buttonOrder = new Infragistics.Win.Misc.UltraButton();
			//  Group boxes
			this.labelLine = new System.Windows.Forms.Label();
			this.groupThankYou = new System.Windows.Forms.GroupBox();
			//  Labels
			this.labelDownload = new System.Windows.Forms.Label();
			this.labelStatus = new System.Windows.Forms.Label();
			//  Graphics
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			//  Buttons
			this.buttonRegister = new Infragistics.Win.Misc.UltraButton();

			//  Suspend layout for the initialization code
			this.groupThankYou.SuspendLayout();
			this.SuspendLayout();
            
			//
			//  EvalForm
			//

			//  buttonOK
			//
			this.buttonOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(364, 260);
			this.buttonOK.Size = new System.Drawing.Size(74, 25);
			this.buttonOK.TabIndex = 3;
			this.buttonOK.Text = "E&xit";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            
			//  lblProductName
			//
			this.lblProductName.AutoSize = true;
			this.lblProductName.Location = new System.Drawing.Point(108, 12);
			this.lblProductName.Size = new System.Drawing.Size(163, 17);
			this.lblProductName.TabIndex = 6;
			this.lblProductName.Text = TalreLio.CodeItRight.Gui.Utils.RefactorDialogUtility.GetOfficialName();
            
			//  lblVersion
			//
			this.lblVersion.AutoSize = true;
			this.lblVersion.Location = new System.Drawing.Point(108, 29);
			this.lblVersion.Size = new System.Drawing.Size(201, 17);
			this.lblVersion.TabIndex = 7;
            
			//  lblCopyright
			//
			this.lblCopyright.AutoSize = true;
			this.lblCopyright.Location = new System.Drawing.Point(108, 46);
			this.lblCopyright.Size = new System.Drawing.Size(259, 17);
			this.lblCopyright.TabIndex = 8;
            
			//  We'll set the text dynamically
			object[] objArr = Attribute.GetCustomAttributes(System.Reflection.Assembly.GetExecutingAssembly(),
				typeof(System.Reflection.AssemblyCopyrightAttribute), false);
			this.lblCopyright.Text = ((System.Reflection.AssemblyCopyrightAttribute)objArr[0]).Copyright;
            
			//  lblWebsite
			//
			this.lblWebsite.AutoSize = true;
			this.lblWebsite.Location = new System.Drawing.Point(108, 85);
			this.lblWebsite.Size = new System.Drawing.Size(60, 17);
			this.lblWebsite.TabIndex = 9;
			this.lblWebsite.Text = "Website:";
            
			//  lblSupport
			//
			this.lblSupport.AutoSize = true;
			this.lblSupport.Location = new System.Drawing.Point(108, 102);
			this.lblSupport.Size = new System.Drawing.Size(59, 17);
			this.lblSupport.TabIndex = 10;
			this.lblSupport.Text = "Support:";
            
			//  linkWeb
			//
			this.linkWeb.AutoSize = true;
			this.linkWeb.Location = new System.Drawing.Point(166, 85);
			this.linkWeb.Size = new System.Drawing.Size(179, 17);
			this.linkWeb.TabIndex = 4;
			this.linkWeb.TabStop = true;
			this.linkWeb.Text = "http://vendor.example";
			this.toolTip1.SetToolTip(this.linkWeb, "http://vendor.example");
			this.linkWeb.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkWeb_LinkClicked);
            
			//  linkSupport
			//
			this.linkSupport.AutoSize = true;
			this.linkSupport.Location = new System.Drawing.Point(166, 102);
			this.linkSupport.Size = new System.Drawing.Size(162, 17);
			this.linkSupport.TabIndex = 5;
			this.linkSupport.TabStop = true;
			this.linkSupport.Text = "support@vendor.example";
			this.toolTip1.SetToolTip(this.linkSupport, "mailto:support@vendor.example");
			this.linkSupport.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkSupport_LinkClicked);
            
			//  labelLine
			//
			this.labelLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelLine.Location = new System.Drawing.Point(6, 247);
			this.labelLine.Size = new System.Drawing.Size(432, 2);
			this.labelLine.TabIndex = 18;
            
			//  groupThankYou
			//
			this.groupThankYou.Controls.AddRange(new System.Windows.Forms.Control[] { this.labelDownload, this.labelStatus });
			this.groupThankYou.Location = new System.Drawing.Point(108, 130);
			this.groupThankYou.Size = new System.Drawing.Size(331, 108);
			this.groupThankYou.TabIndex = 21;
			this.groupThankYou.TabStop = false;
			this.groupThankYou.Text = "Thank you for trying CodeIt.Right";
            
			//  labelDownload
			//
			this.labelDownload.Location = new System.Drawing.Point(12, 54);
			this.labelDownload.Size = new System.Drawing.Size(296, 52);
			this.labelDownload.TabIndex = 24;
			this.labelDownload.Text = "<html><body>Please visit <a href='http://vendor.example'>http://vendor.example</a> to " +
				"download the release version.</body></html>";
            
			//  labelStatus
			//
			this.labelStatus.Location = new System.Drawing.Point(12, 20);
			this.labelStatus.Size = new System.Drawing.Size(296, 32);
			this.labelStatus.TabIndex = 23;
			this.labelStatus.Text = "You can use this fully functional software for a limited time.";
            
			//  pictureBox1
			//
			this.pictureBox1.Image = (System.Drawing.Bitmap)resources.GetObject("pictureBox1.Image");
			this.pictureBox1.Location = new System.Drawing.Point(6, 6);
			this.pictureBox1.Size = new System.Drawing.Size(95, 232);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pictureBox1.TabIndex = 5;
			this.pictureBox1.TabStop = false;

			//  buttonOrder
			//
			this.buttonOrder.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.buttonOrder.Location = new System.Drawing.Point(6, 260);
			this.buttonOrder.Size = new System.Drawing.Size(104, 25);
			this.buttonOrder.TabIndex = 1;
			this.buttonOrder.Tag = "http://vendor.example/order.aspx";
			this.buttonOrder.Text = "&Order Online...";
			this.buttonOrder.Click += new System.EventHandler(this.buttonOrder_Click);
            
			//  buttonRegister
			//
			this.buttonRegister.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.buttonRegister.Location = new System.Drawing.Point(118, 260);
			this.buttonRegister.Size = new System.Drawing.Size(86, 25);
			this.buttonRegister.TabIndex = 2;
			this.buttonRegister.Text = "&Register...";
			this.buttonRegister.Click += new System.EventHandler(this.buttonRegister_Click);

			//
			//  Resume layout for the initialization code
			//
			this.AcceptButton = this.buttonOK;
			this.ClientSize = new System.Drawing.Size(445, 292);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.buttonRegister, this.buttonOrder, this.groupThankYou, this.linkSupport, this.linkWeb, this.lblCopyright, this.lblVersion, this.lblProductName, this.lblSupport, this.lblWebsite, this.labelLine, this.pictureBox1, this.buttonOK });
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = TalreLio.CodeItRight.Gui.Utils.RefactorDialogUtility.GetOfficialName();

			//  Resume layout after initialization code
			this.groupThankYou.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		//  Form Event Handlers
		//  

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			//  Close the form
			this.Close();

		}

		private void linkWeb_LinkClicked(object sender,
			System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();

				psi.UseShellExecute = true;
				// The link's visible text is itself the target, so editing linkWeb.Text changes
				// where the browser goes; UseShellExecute lets the shell pick the default handler.
				psi.FileName = ((LinkLabel)sender).Text;
				psi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;

				System.Diagnostics.Process p = System.Diagnostics.Process.Start(psi);
			}
			catch ( Exception ex)
			{
				TalreLio.CodeObjectModel.Reflection.IHandledExceptionService handlerService =
					(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
					TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(
						TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));

				// Failures from the three shell-launch handlers are only logged, not passed to
				// HandledExceptionHandler, so the dialog stays usable.
				handlerService.LogExceptionHandler(ex);
			}

		}
		private void linkSupport_LinkClicked(object sender,
			System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();

				psi.UseShellExecute = true;
				// The label shows the bare address, so "mailto:" is prepended to make the shell
				// open the default mail client.
				psi.FileName = "mailto:" + ((LinkLabel)sender).Text;
				psi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;

				System.Diagnostics.Process p = System.Diagnostics.Process.Start(psi);
			}
			catch ( Exception ex)
			{
				TalreLio.CodeObjectModel.Reflection.IHandledExceptionService handlerService =
					(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(
						TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));

				handlerService.LogExceptionHandler(ex);
			}

		}

		//  Create an instance of the ordering website in whatever browser
		//  the host computer is configured for
		//
		private void buttonOrder_Click(object sender, System.EventArgs e)
		{
			try
			{
				System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();

				psi.UseShellExecute = true;
				// The order address comes from the button's Tag, not its text; a null Tag would
				// throw here and land in the catch below.
				psi.FileName = ((Control)sender).Tag.ToString();
				psi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;

				System.Diagnostics.Process p = System.Diagnostics.Process.Start(psi);
			}
			catch ( Exception ex)
			{
				TalreLio.CodeObjectModel.Reflection.IHandledExceptionService handlerService =
					(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(
						TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));

				handlerService.LogExceptionHandler(ex);
			}

		}

		private void buttonRegister_Click(object sender, System.EventArgs e)
		{
			EnterRegistrationCodeForm registerMe = new EnterRegistrationCodeForm();

			try
			{
				// The result is not checked; the revalidation below alone decides whether a valid
				// code was entered.
				DialogResult dr = registerMe.ShowDialog(this);

				//  If the key is valid, shut this dialog down and reload
				//  the provider to remove any evaluation code
				try
				{
					// If validation still fails with LicenseException, the empty catch leaves the
					// form open so the user can try again or exit.
					System.ComponentModel.LicenseManager.Validate(typeof(
						EvalForm));

					this.Close();
				}
				catch (System.ComponentModel.LicenseException)
				{
				}
				catch (Exception ex)
				{
					TalreLio.CodeObjectModel.Reflection.IHandledExceptionService handlerService =
					(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(
						TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));

					handlerService.HandledExceptionHandler(ex);
				}
			}
			finally
			{
				// Runs even if ShowDialog throws, so the registration form's resources are always
				// released.
				registerMe.Dispose();
				registerMe = null;
			}
		}

		#endregion
        
	} // End class EvalForm
}

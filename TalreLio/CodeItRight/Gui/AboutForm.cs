using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.CodeItRight.Gui.Licensing;
using Infragistics.Win;
using Infragistics.Win.Misc;
using System.Reflection;
using TalreLio.CodeItRight.Gui.Utils;
using System.Globalization;
using TalreLio.Core.Utils;
using TalreLio.WinForms.Controls;

namespace TalreLio.CodeItRight.Gui
{
	/// <summary>
	/// LicenseManager.Validate(typeof(AboutForm)) relies on this attribute to route validation to
	/// CIRLicenseProvider.
	/// </summary>
	[LicenseProvider(typeof(CIRLicenseProvider))]
	public sealed class AboutForm : Form
	{
		private Label productNameLabel;
		private Label productVersionLabel;
		private Label versionLabel;
		private Label copyrightLabel;
		private Label websiteLabel;
		private Label supportLabel;
		private LinkLabel linkLabelWebsite;
		private LinkLabel linkLabelSupport;
		private Label footerLabel;
		private GroupBox groupBoxRegistration;
		private Label labelLicensedTo;
		private Label labelEvalMsg;
		private Label labelLicenseType;
		private PictureBox pictureBoxSmallIcon;
		private ToolTip toolTip;
		private IContainer components;
		private UltraButton btnOk;
		private UltraButton btnRegister;
		private Label labelSerialNumber;
		private Label lblSerialNumber;
		private Label lblLicenseType;
		private HyperLabel labelCustLicInfo;
		/// <summary>
		/// Starts as Expired because that enum member is 0. It changes only when validation
		/// succeeds.
		/// </summary>
		private LicenseState licenseValue;

		public AboutForm()
		{
			InitializeComponent();

			// set product name labels
			productNameLabel.Text = RefactorDialogUtility.GetOfficialName();

			// set version label
			Assembly assembly = Assembly.GetExecutingAssembly();
			string version = assembly.GetName().Version.ToString();
			productVersionLabel.Text = "Version " + version.Substring(0, version.LastIndexOf("."));

			// The SDK assembly is loaded by name, so it must be resolvable when the form is
			// constructed.
			Assembly sdkAssembly = Assembly.Load("TalreLio.CodeItRight.Sdk");
			string sdkVersion = sdkAssembly.GetName().Version.ToString();

			versionLabel.Text = "SDK Version " +
				sdkVersion.Substring(0, sdkVersion.LastIndexOf("."));

			// Set label - license status
			try
			{
				// A LicenseException leaves licenseValue at Expired. Any other exception is
				// reported and also leaves it at Expired.
				Type type = typeof(AboutForm);
				LicenseManager.Validate(type);
				if (CIRLicenseProvider.IsEval)
				{
					licenseValue = LicenseState.Evaluation;
				}
				else
				{
					licenseValue = LicenseState.Registered;
				}
			}
			catch (LicenseException)
			{
				// eval has expired.
			}
			catch (Exception ex)
			{
				IHandledExceptionService svc = 
					(IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				svc.HandledExceptionHandler(ex);
			}

			// Display license type and serial number info.
			switch (licenseValue)
			{
				case LicenseState.Expired:
				case LicenseState.Evaluation:
					groupBoxRegistration.Text = "Thank you for trying CodeIt.Right";

					labelLicensedTo.Visible = false;
					labelLicenseType.Visible = true;
					btnRegister.Visible = true;
					lblSerialNumber.Visible = false;
					labelSerialNumber.Visible = false;
					lblLicenseType.Visible = false;
					labelCustLicInfo.Visible = false;

					// Evaluation shows the remaining days from the provider. Expired keeps the
					// label's existing text and only makes it bold.
					if (licenseValue == LicenseState.Evaluation)
					{
						int RestDays = CIRLicenseProvider.RestEvalPeriod;

						labelEvalMsg.Text = string.Format(CultureInfo.CurrentCulture, 
							"You can use this functionally complete evaluation version for {0} more days.",
							RestDays.ToString(CultureInfo.CurrentCulture));
					}
					else
					{
						labelEvalMsg.Font = new Font(labelEvalMsg.Font.FontFamily, labelEvalMsg.Font.Size, FontStyle.Bold);
					}
					break;
				case LicenseState.Registered:
					labelLicensedTo.Visible = true;

					groupBoxRegistration.Text = "License Information:";

					lblSerialNumber.Visible = true;
					labelSerialNumber.Visible = true;
					lblLicenseType.Visible = true;
					labelCustLicInfo.Visible = true;
					labelLicenseType.Visible = false;

					// An absent registry value comes back as the empty default, so the length
					// checks below never see null.
					string RegisteredUser = RegistryAccess.GetStringRegistryValue("RegisteredUser", string.Empty);
					string SerialNumber = RegistryAccess.GetStringRegistryValue("SerialNumber", string.Empty);

					// Keys longer than 29 characters keep only the text after the first hyphen. If
					// there is no hyphen, IndexOf returns -1, which gives Substring(0) and leaves
					// the key unchanged.
					if (SerialNumber.Length > 29)
					{
						SerialNumber = SerialNumber.Substring(SerialNumber.IndexOf("-") + 1);
					}

					// Both values must be non-empty before any label is replaced. Otherwise the
					// key label keeps its designer text "Unknown".
					if (RegisteredUser.Length > 0)
					{
						if (SerialNumber.Length > 0)
						{
							labelLicensedTo.Text = RegisteredUser;
							labelSerialNumber.Text = SerialNumber;
							labelCustLicInfo.Html = "<html><body>" + CIRLicenseProvider.NumberCopiesRegistered + "</body></html>";
						}
					}

					btnRegister.Visible = false;

					break;
			}
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AboutForm));
			this.btnOk = new Infragistics.Win.Misc.UltraButton();
			this.productNameLabel = new System.Windows.Forms.Label();
			this.productVersionLabel = new System.Windows.Forms.Label();
			this.versionLabel = new System.Windows.Forms.Label();
			this.copyrightLabel = new System.Windows.Forms.Label();
			this.websiteLabel = new System.Windows.Forms.Label();
			this.supportLabel = new System.Windows.Forms.Label();
			this.linkLabelWebsite = new System.Windows.Forms.LinkLabel();
			this.linkLabelSupport = new System.Windows.Forms.LinkLabel();
			this.footerLabel = new System.Windows.Forms.Label();
			this.groupBoxRegistration = new System.Windows.Forms.GroupBox();
			this.labelCustLicInfo = new HyperLabel();
			this.lblLicenseType = new System.Windows.Forms.Label();
			this.labelLicenseType = new System.Windows.Forms.Label();
			this.labelSerialNumber = new System.Windows.Forms.Label();
			this.lblSerialNumber = new System.Windows.Forms.Label();
			this.labelLicensedTo = new System.Windows.Forms.Label();
			this.labelEvalMsg = new System.Windows.Forms.Label();
			this.pictureBoxSmallIcon = new System.Windows.Forms.PictureBox();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.btnRegister = new Infragistics.Win.Misc.UltraButton();
			this.groupBoxRegistration.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnOk
			// 
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(386, 257);
			this.btnOk.Size = new System.Drawing.Size(74, 25);
			this.btnOk.TabIndex = 1;
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.BtnOkClick);
			// 
			// productNameLabel
			// 
			this.productNameLabel.AutoSize = true;
			this.productNameLabel.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.productNameLabel.Location = new System.Drawing.Point(108, 12);
			this.productNameLabel.Size = new System.Drawing.Size(66, 17);
			this.productNameLabel.TabIndex = 6;
			// 
			// productVersionLabel
			// 
			this.productVersionLabel.AutoSize = true;
			this.productVersionLabel.Location = new System.Drawing.Point(108, 29);
			this.productVersionLabel.Size = new System.Drawing.Size(161, 17);
			this.productVersionLabel.TabIndex = 7;
			// 
			// versionLabel
			// 
			this.versionLabel.AutoSize = true;
			this.versionLabel.Location = new System.Drawing.Point(108, 46);
			this.versionLabel.Name = "VersionLabel";
			this.versionLabel.Size = new System.Drawing.Size(161, 17);
			this.versionLabel.TabIndex = 7;
			// 
			// copyrightLabel
			// 
			this.copyrightLabel.AutoSize = true;
			this.copyrightLabel.Location = new System.Drawing.Point(108, 63);
			this.copyrightLabel.Size = new System.Drawing.Size(334, 17);
			this.copyrightLabel.TabIndex = 8;
			object[] copyrightAttribs = Attribute.GetCustomAttributes(Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute), false);
			this.copyrightLabel.Text = ((AssemblyCopyrightAttribute)(copyrightAttribs[0])).Copyright;
			// 
			// websiteLabel
			// 
			this.websiteLabel.AutoSize = true;
			this.websiteLabel.Location = new System.Drawing.Point(108, 93);
			this.websiteLabel.Size = new System.Drawing.Size(48, 17);
			this.websiteLabel.TabIndex = 9;
			this.websiteLabel.Text = "Website:";
			// 
			// supportLabel
			// 
			this.supportLabel.AutoSize = true;
			this.supportLabel.Location = new System.Drawing.Point(108, 110);
			this.supportLabel.Size = new System.Drawing.Size(47, 17);
			this.supportLabel.TabIndex = 10;
			this.supportLabel.Text = "Support:";
			// 
			// linkLabelWebsite
			// 
			this.linkLabelWebsite.AutoSize = true;
			this.linkLabelWebsite.Location = new System.Drawing.Point(166, 93);
			this.linkLabelWebsite.Size = new System.Drawing.Size(132, 17);
			this.linkLabelWebsite.TabIndex = 12;
			this.linkLabelWebsite.TabStop = true;
			this.linkLabelWebsite.Text = "http://www.vendor.example";
			this.toolTip.SetToolTip(this.linkLabelWebsite, "http://www.vendor.example");
			this.linkLabelWebsite.LinkClicked += new LinkLabelLinkClickedEventHandler(this.LinkLabelWebsite_LinkClicked);
			// 
			// linkLabelSupport
			// 
			this.linkLabelSupport.AutoSize = true;
			this.linkLabelSupport.Location = new System.Drawing.Point(166, 110);
			this.linkLabelSupport.Size = new System.Drawing.Size(119, 17);
			this.linkLabelSupport.TabIndex = 13;
			this.linkLabelSupport.TabStop = true;
			this.linkLabelSupport.Text = "support@vendor.example";
			this.toolTip.SetToolTip(this.linkLabelSupport, "support@vendor.example");
			this.linkLabelSupport.LinkClicked += new LinkLabelLinkClickedEventHandler(this.LinkLabelSupport_LinkClicked);
			// 
			// footerLabel
			// 
			this.footerLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.footerLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.footerLabel.Location = new System.Drawing.Point(6, 247);
			this.footerLabel.Size = new System.Drawing.Size(454, 2);
			this.footerLabel.TabIndex = 18;
			// 
			// groupBoxRegistration
			// 
			this.groupBoxRegistration.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxRegistration.Controls.Add(this.labelCustLicInfo);
			this.groupBoxRegistration.Controls.Add(this.lblLicenseType);
			this.groupBoxRegistration.Controls.Add(this.labelLicenseType);
			this.groupBoxRegistration.Controls.Add(this.labelSerialNumber);
			this.groupBoxRegistration.Controls.Add(this.lblSerialNumber);
			this.groupBoxRegistration.Controls.Add(this.labelLicensedTo);
			this.groupBoxRegistration.Controls.Add(this.labelEvalMsg);
			this.groupBoxRegistration.Location = new System.Drawing.Point(108, 143);
			this.groupBoxRegistration.Size = new System.Drawing.Size(352, 96);
			this.groupBoxRegistration.TabIndex = 21;
			this.groupBoxRegistration.TabStop = false;
			// 
			// labelCustLicInfo
			// 
			this.labelCustLicInfo.BackColor = System.Drawing.Color.Transparent;
			this.labelCustLicInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.labelCustLicInfo.DefaultFontName = "Arial";
			this.labelCustLicInfo.DefaultFontSize = 8.25F;
			this.labelCustLicInfo.EnableAnchors = true;
			this.labelCustLicInfo.EnableScroll = false;
			this.labelCustLicInfo.EnableTooltips = true;
			this.labelCustLicInfo.Html = null;
			this.labelCustLicInfo.Location = new System.Drawing.Point(118, 60);
			this.labelCustLicInfo.Size = new System.Drawing.Size(230, 30);
			this.labelCustLicInfo.TabIndex = 26;
			this.labelCustLicInfo.UseGdiPlus = false;
			// 
			// lblLicenseType
			// 
			this.lblLicenseType.AutoSize = true;
			this.lblLicenseType.Location = new System.Drawing.Point(8, 64);
			this.lblLicenseType.Size = new System.Drawing.Size(70, 17);
			this.lblLicenseType.TabIndex = 25;
			this.lblLicenseType.Text = "License type:";
			// 
			// labelLicenseType
			// 
			this.labelLicenseType.Location = new System.Drawing.Point(8, 54);
			this.labelLicenseType.Size = new System.Drawing.Size(296, 32);
			this.labelLicenseType.TabIndex = 24;
			this.labelLicenseType.Text = "You can register the product at any time by clicking Register and entering the re" +
    "gistration code.";
			// 
			// labelSerialNumber
			// 
			this.labelSerialNumber.AutoSize = true;
			this.labelSerialNumber.Location = new System.Drawing.Point(120, 44);
			this.labelSerialNumber.Size = new System.Drawing.Size(51, 17);
			this.labelSerialNumber.TabIndex = 23;
			this.labelSerialNumber.Text = "Unknown";
			// 
			// lblSerialNumber
			// 
			this.lblSerialNumber.AutoSize = true;
			this.lblSerialNumber.Location = new System.Drawing.Point(8, 44);
			this.lblSerialNumber.Size = new System.Drawing.Size(78, 17);
			this.lblSerialNumber.TabIndex = 22;
			this.lblSerialNumber.Text = "License Key:";
			// 
			// labelLicensedTo
			// 
			this.labelLicensedTo.AutoSize = true;
			this.labelLicensedTo.Location = new System.Drawing.Point(120, 24);
			this.labelLicensedTo.Size = new System.Drawing.Size(99, 17);
			this.labelLicensedTo.TabIndex = 20;
			this.labelLicensedTo.Text = "<Evaluation copy>";
			// 
			// labelEvalMsg
			// 
			this.labelEvalMsg.Location = new System.Drawing.Point(8, 24);
			this.labelEvalMsg.Size = new System.Drawing.Size(340, 34);
			this.labelEvalMsg.TabIndex = 18;
			this.labelEvalMsg.Text = "Licensed to:";
			// 
			// pictureBoxSmallIcon
			// 
			this.pictureBoxSmallIcon.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBoxSmallIcon.Location = new System.Drawing.Point(6, 6);
			this.pictureBoxSmallIcon.Size = new System.Drawing.Size(95, 232);
			this.pictureBoxSmallIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pictureBoxSmallIcon.TabIndex = 5;
			this.pictureBoxSmallIcon.TabStop = false;
			// 
			// btnRegister
			// 
			this.btnRegister.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnRegister.CausesValidation = true;
			this.btnRegister.Location = new System.Drawing.Point(6, 257);
			this.btnRegister.Size = new System.Drawing.Size(86, 25);
			this.btnRegister.TabIndex = 24;
			this.btnRegister.Text = "&Register...";
			this.btnRegister.Click += new System.EventHandler(this.BtnRegisterClick);
			// 
			// AboutForm
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CancelButton = this.btnOk;
			this.ClientSize = new System.Drawing.Size(466, 292);
			this.Controls.Add(this.btnRegister);
			this.Controls.Add(this.groupBoxRegistration);
			this.Controls.Add(this.linkLabelSupport);
			this.Controls.Add(this.linkLabelWebsite);
			this.Controls.Add(this.copyrightLabel);
			this.Controls.Add(this.productVersionLabel);
			this.Controls.Add(this.versionLabel);
			this.Controls.Add(this.productNameLabel);
			this.Controls.Add(this.supportLabel);
			this.Controls.Add(this.websiteLabel);
			this.Controls.Add(this.footerLabel);
			this.Controls.Add(this.pictureBoxSmallIcon);
			this.Controls.Add(this.btnOk);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About " + RefactorDialogUtility.GetOfficialName();
			this.groupBoxRegistration.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private void BtnOkClick(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Shell execution opens the link's own text with the system's default handler. Errors are
		/// logged rather than shown.
		/// </summary>
		private void LinkLabelWebsite_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				ProcessStartInfo psi = new ProcessStartInfo();
				psi.UseShellExecute = true;
				psi.FileName = ((LinkLabel)sender).Text;
				psi.WindowStyle = ProcessWindowStyle.Normal;
				Process p = Process.Start(psi);
			}
			catch (Exception ex)
			{
				IHandledExceptionService svc = 
					(IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				svc.LogExceptionHandler(ex);
			}
		}

		private void LinkLabelSupport_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				ProcessStartInfo psi = new ProcessStartInfo();
				psi.UseShellExecute = true;
				// The mailto: prefix makes the shell open a mail client for the displayed address.
				psi.FileName = "mailto:" + ((LinkLabel)sender).Text;
				psi.WindowStyle = ProcessWindowStyle.Normal;
				Process p = Process.Start(psi);
			}
			catch (Exception ex)
			{
				IHandledExceptionService svc = 
					(IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				svc.LogExceptionHandler(ex);
			}
		}

		/// <summary>
		/// After the code-entry dialog closes, the license is checked again and licenseValue is
		/// updated. The dialog is disposed in the finally block even if validation throws.
		/// </summary>
		private void BtnRegisterClick(object sender, EventArgs e)
		{
			EnterRegistrationCodeForm enterCodeForm = new EnterRegistrationCodeForm();
			try
			{
				enterCodeForm.ShowDialog(this);

				try
				{
					// reset license data.
					Type type = typeof(AboutForm);
					// A LicenseException here leaves licenseValue at whatever it was before.
					LicenseManager.Validate(type);
					if (CIRLicenseProvider.IsEval)
					{
						licenseValue = LicenseState.Evaluation;
					}
					else
					{
						licenseValue = LicenseState.Registered;
					}
				}
				catch (LicenseException)
				{
					// eval has expired.
				}
				catch (Exception ex)
				{
					IHandledExceptionService svc = 
						(IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					svc.HandledExceptionHandler(ex);
				}
			}
			finally
			{
				if (enterCodeForm != null)
					enterCodeForm.Dispose();
			}
		}

		private enum LicenseState
		{
			/// <summary>
			/// Expired is 0, so it is the value of an unassigned LicenseState field.
			/// </summary>
			Expired = 0,
			Evaluation = 1,
			Registered = 2
		}
	}
}

using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using TalreLio.WinForms.Controls;

namespace Analysis
{
	/// <summary>
	/// The bodies AboutForm2 calls through its holders: the designer code that builds the window,
	/// the layout of the licence box, the date display and the handlers of its links and buttons.
	/// </summary>
	internal sealed partial class AboutForm2
	{
		/// <summary>Stands for the designer's InitializeComponent: builds the labels, links, licence box and buttons.</summary>
		private sealed class InstanceHolder046
		{
			public static readonly InstanceHolder046 AlternateInstance = new InstanceHolder046();

			public void Invoke(AboutForm2 form)
			{
				form.components = new System.ComponentModel.Container();
				form._toolTip = new ToolTip(form.components);
				form._pbLogo = new PictureBox { Location = new Point(12, 12), Size = new Size(48, 48), SizeMode = PictureBoxSizeMode.Zoom, Name = "LogoPictureBox" };
				form.lbl_product_name = NewLabel(form, 72, 12, "ProductNameLabel");
				form.lbl_product_name.Font = new Font(form.Font, FontStyle.Bold);
				form.lbl_version = NewLabel(form, 72, 32, "VersionLabel");
				form.lbl_core_version = NewLabel(form, 72, 50, "CoreVersionLabel");
				form._lblCopyright = NewLabel(form, 72, 68, "CopyrightLabel");
				form._lblRights = NewLabel(form, 72, 86, "RightsLabel");
				form._lblWebsite = NewLabel(form, 72, 104, "WebsiteLabel");
				form._lnkWebsite = NewLink(form, 150, 104, "WebsiteLinkLabel", form._lnkWebsite_LinkClicked);
				form._lnkSupport = NewLink(form, 150, 122, "SupportLinkLabel", form._lnkSupport_LinkClicked);
				form._lblSeparator = new Label { Location = new Point(12, 146), Size = new Size(376, 2), BorderStyle = BorderStyle.Fixed3D, Name = "SeparatorLabel" };
				form.Controls.Add(form._lblSeparator);
				form.gbLicense = new GroupBox { Location = new Point(12, 156), Size = new Size(376, 150), Name = "LicenseGroupBox" };
				form.Controls.Add(form.gbLicense);
				form._lblLicenseStatus = NewLabel(form.gbLicense, 10, 20, "LicenseStatusLabel");
				form._lblUserCaption = NewLabel(form.gbLicense, 10, 40, "UserCaptionLabel");
				form._lblUserCaption.Text = "User:";
				form._lblUserName = NewLabel(form.gbLicense, 90, 40, "UserNameLabel");
				form._lblCompanyCaption = NewLabel(form.gbLicense, 10, 58, "CompanyCaptionLabel");
				form._lblCompanyCaption.Text = "Company:";
				form._lblCompany = NewLabel(form.gbLicense, 90, 58, "CompanyLabel");
				form._hlLicenseDetails = new HyperLabel { Location = new Point(10, 76), Size = new Size(356, 20), Name = "LicenseDetailsHyperLabel" };
				form.gbLicense.Controls.Add(form._hlLicenseDetails);
				form._lblLicenseNote = NewLabel(form.gbLicense, 10, 44, "LicenseNoteLabel");
				form._lblRenewal = NewLabel(form.gbLicense, 10, 100, "RenewalLabel");
				form._lnkRenew = NewLink(form.gbLicense, 120, 100, "RenewLinkLabel", form._lnkRenew_LinkClicked);
				form._lblSystemCaption = NewLabel(form, 12, 316, "SystemCaptionLabel");
				form._lblSystemCaption.Text = "System:";
				form._lblSystemInfo = NewLabel(form, 72, 316, "SystemInfoLabel");
				form._hlNews = new HyperLabel { Location = new Point(12, 336), Size = new Size(376, 20), Name = "NewsHyperLabel", Visible = false };
				form.Controls.Add(form._hlNews);
				form._btnRegister = NewButton(form, 72, 366, "RegisterButton", "&Register...", form._btnRegister_Click);
				form._btnPurchase = NewButton(form, 160, 366, "PurchaseButton", "&Purchase", form._btnPurchase_Click);
				form._btnMore = NewButton(form, 12, 366, "MoreButton", "&More", null);
				form._btnMore.Visible = false;
				form._btnOk = NewButton(form, 313, 366, "OkButton", "OK", form._btnOk_Click);
				form._btnOk.DialogResult = DialogResult.OK;
				form.AcceptButton = form._btnOk;
				form.CancelButton = form._btnOk;
				form.Controls.Add(form._pbLogo);
				form.ClientSize = new Size(400, 402);
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.MaximizeBox = false;
				form.MinimizeBox = false;
				form.ShowInTaskbar = false;
				form.StartPosition = FormStartPosition.CenterParent;
				form.Name = "AboutForm2";
				form.Text = "About";
				form.Layout += form.AboutForm2_Layout;
				form.Load += form.AboutForm2_Load;
			}

			private static Label NewLabel(Control parent, int x, int y, string name)
			{
				var label = new Label { Location = new Point(x, y), AutoSize = true, Name = name };
				parent.Controls.Add(label);
				return label;
			}

			private static LinkLabel NewLink(Control parent, int x, int y, string name, LinkLabelLinkClickedEventHandler handler)
			{
				var link = new LinkLabel { Location = new Point(x, y), AutoSize = true, Name = name };
				link.LinkClicked += handler;
				parent.Controls.Add(link);
				return link;
			}

			private static UltraButton NewButton(Control parent, int x, int y, string name, string text, EventHandler handler)
			{
				var button = new UltraButton { Location = new Point(x, y), Size = new Size(75, 25), Name = name, Text = text };
				if (handler != null)
				{
					button.Click += handler;
				}

				parent.Controls.Add(button);
				return button;
			}
		}

		/// <summary>Stands for the layout of the licence box: its visible labels one under another, the box sized to them.</summary>
		private sealed class SingletonHolder0592
		{
			public static readonly SingletonHolder0592 Singleton = new SingletonHolder0592();

			public void Invoke(AboutForm2 form)
			{
				int y = form._lblLicenseStatus.Bottom + 6;
				foreach (Control control in new Control[] { form._lblLicenseNote, form._hlLicenseDetails })
				{
					if (control.Visible)
					{
						control.Top = Math.Max(control.Top, y);
						y = control.Bottom + 6;
					}
				}

				form._lblRenewal.Top = form._lnkRenew.Top = y;
			}
		}

		/// <summary>Stands for a repaint of the window with its current texts.</summary>
		private sealed class SingletonHolder0202
		{
			public static readonly SingletonHolder0202 Singleton = new SingletonHolder0202();

			public void Invoke(AboutForm2 form)
			{
				form.Invalidate(true);
			}
		}

		/// <summary>Stands for the warning image beside the licence status.</summary>
		private sealed class SingletonHolder049
		{
			public static readonly SingletonHolder049 Empty = new SingletonHolder049();

			public void Invoke(AboutForm2 form)
			{
				form._lblLicenseStatus.Image = SystemIcons.Warning.ToBitmap();
				form._lblLicenseStatus.ImageAlign = ContentAlignment.MiddleLeft;
			}
		}

		/// <summary>Stands for the last step of the constructor: the system line under the licence box.</summary>
		private sealed class StaticHolder091
		{
			public static readonly StaticHolder091 Shared = new StaticHolder091();

			public void Invoke(AboutForm2 form)
			{
				form._lblSystemInfo.Text = string.Format(CultureInfo.CurrentCulture, "{0}, CLR {1}", Environment.OSVersion.VersionString, Environment.Version);
			}
		}

		/// <summary>Stands for showing a date received as text, on the window's thread.</summary>
		private sealed class SharedInstanceHolder77
		{
			public static readonly SharedInstanceHolder77 Default = new SharedInstanceHolder77();

			public void Invoke(AboutForm2 form, string date)
			{
				if (form.InvokeRequired)
				{
					form.BeginInvoke(new DateReceivedHandler(form.ShowReceivedDate), date);
					return;
				}

				DateTime value;
				if (form.TryParseDate(date, out value))
				{
					form.ShowDate(value);
				}
			}
		}

		/// <summary>Stands for showing the renewal date beside the renew link.</summary>
		private sealed class Forge
		{
			public static readonly Forge Default = new Forge();

			public void Invoke(AboutForm2 form, DateTime date)
			{
				form._lblRenewal.Text = date.ToShortDateString();
			}
		}

		/// <summary>Stands for DateTime.TryParse in the current culture, then the exact form.</summary>
		private sealed class SelfHolder082
		{
			public static readonly SelfHolder082 Instance = new SelfHolder082();

			public bool Invoke(AboutForm2 form, string text, out DateTime date)
			{
				return DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out date) || form.TryParseDateExact(text, out date);
			}
		}

		/// <summary>Stands for DateTime.TryParseExact of a yyyy-MM-dd date.</summary>
		private sealed class QueueHolder
		{
			public static readonly QueueHolder Default = new QueueHolder();

			public bool Invoke(AboutForm2 form, string text, out DateTime date)
			{
				return DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
			}
		}

		/// <summary>Stands for opening the address a link shows.</summary>
		private sealed class SharedInstanceHolder85
		{
			public static readonly SharedInstanceHolder85 Default = new SharedInstanceHolder85();

			public void Invoke(AboutForm2 form, object sender, LinkLabelLinkClickedEventArgs e)
			{
				OpenLink(sender);
			}

			internal static void OpenLink(object sender)
			{
				var link = sender as LinkLabel;
				if (link != null && link.Text.Length > 0)
				{
					Process.Start(new ProcessStartInfo(link.Text) { UseShellExecute = true });
				}
			}
		}

		/// <summary>Stands for laying the licence box out again when the window lays out.</summary>
		private sealed class SharedInstanceHolder29
		{
			public static readonly SharedInstanceHolder29 Default = new SharedInstanceHolder29();

			public void Invoke(AboutForm2 form, object sender, LayoutEventArgs e)
			{
				form.ApplyLayout();
			}
		}

		/// <summary>Stands for the window's Load: it starts the timer the constructor made.</summary>
		private sealed class InstanceHolder0444
		{
			public static readonly InstanceHolder0444 PrimaryInstance = new InstanceHolder0444();

			public void Invoke(AboutForm2 form, object sender, EventArgs e)
			{
				form._timer.Start();
			}
		}

		/// <summary>Stands for opening the support address the link shows.</summary>
		private sealed class InstanceHolder0873
		{
			public static readonly InstanceHolder0873 Default = new InstanceHolder0873();

			public void Invoke(AboutForm2 form, object sender, LinkLabelLinkClickedEventArgs e)
			{
				SharedInstanceHolder85.OpenLink(sender);
			}
		}

		/// <summary>Stands for opening the renewal address the link shows.</summary>
		private sealed class OmegaHolder
		{
			public static readonly OmegaHolder Default = new OmegaHolder();

			public void Invoke(AboutForm2 form, object sender, LinkLabelLinkClickedEventArgs e)
			{
				SharedInstanceHolder85.OpenLink(sender);
			}
		}

		/// <summary>Stands for OK: the window closes.</summary>
		private sealed class CurrentHolder017
		{
			public static readonly CurrentHolder017 Current = new CurrentHolder017();

			public void Invoke(AboutForm2 form, object sender, EventArgs e)
			{
				form.DialogResult = DialogResult.OK;
				form.Close();
			}
		}

		/// <summary>Stands for Purchase: the window closes with Yes for its opener.</summary>
		private sealed class GlobalHolder
		{
			public static readonly GlobalHolder Default = new GlobalHolder();

			public void Invoke(AboutForm2 form, object sender, EventArgs e)
			{
				form.DialogResult = DialogResult.Yes;
				form.Close();
			}
		}

		/// <summary>Stands for Register: the window closes with Retry for its opener.</summary>
		private sealed class Collet
		{
			public static readonly Collet Default = new Collet();

			public void Invoke(AboutForm2 form, object sender, EventArgs e)
			{
				form.DialogResult = DialogResult.Retry;
				form.Close();
			}
		}

		/// <summary>Stands for the timer's tick: it runs once, then stops.</summary>
		private sealed class OffsetTag
		{
			public static readonly OffsetTag Empty = new OffsetTag();

			public void Invoke(AboutForm2 form, object sender, EventArgs e)
			{
				form._timer.Stop();
			}
		}

		/// <summary>Stands for the end of a date request: the date it brought is shown.</summary>
		private sealed class SelfHolder123
		{
			public static readonly SelfHolder123 Instance = new SelfHolder123();

			public void Invoke(AboutForm2 form, IAsyncResult result)
			{
				form.ShowReceivedDate(result.AsyncState as string);
			}
		}
	}
}

using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using TalreLio.CodeItRight.Gui;

namespace Analysis
{
	/// <summary>
	/// The bodies RefactorDialog calls through its holders: the designer code of the About window
	/// and the handlers of its links, buttons and timers.
	/// </summary>
	internal sealed partial class RefactorDialog
	{
		/// <summary>Stands for the designer's InitializeComponent: name, version, the two info boxes, links and buttons.</summary>
		private sealed class InstanceHolder091
		{
			public static readonly InstanceHolder091 AlternateInstance = new InstanceHolder091();

			public void Invoke(RefactorDialog form)
			{
				form.components = new System.ComponentModel.Container();
				form.toolTip = new ToolTip(form.components);
				form.stateFlags = new bool[3];
				form.logoPictureBox = new PictureBox { Location = new Point(12, 12), Size = new Size(48, 48), SizeMode = PictureBoxSizeMode.Zoom, Name = "LogoPictureBox" };
				form.officialNameLabel = NewLabel(form, 72, 12, "OfficialNameLabel", string.Empty);
				form.officialNameLabel.Font = new Font(form.Font, FontStyle.Bold);
				form.versionLabel = NewLabel(form, 72, 32, "VersionLabel", string.Empty);
				form.label1 = NewLabel(form, 72, 52, "Label1", string.Empty);
				form.label2 = NewLabel(form, 72, 70, "Label2", string.Empty);
				form.label3 = NewLabel(form, 12, 96, "Label3", "Product:");
				form.flatTextBox1 = new FlatTextBox { Location = new Point(12, 114), Size = new Size(366, 22), Name = "ProductTextBox" };
				form.label4 = NewLabel(form, 12, 142, "Label4", "System:");
				form.flatTextBox2 = new FlatTextBox { Location = new Point(12, 160), Size = new Size(366, 22), Name = "SystemTextBox" };
				form.label5 = NewLabel(form, 12, 192, "Label5", string.Empty);
				form.label6 = NewLabel(form, 12, 210, "Label6", string.Empty);
				form.linkLabel = new LinkLabel { Location = new Point(12, 230), AutoSize = true, Name = "LinkLabel" };
				form.linkLabel.LinkClicked += form.OnLinkClicked;
				form.adminLinkLabel = new LinkLabel { Location = new Point(200, 230), AutoSize = true, Name = "AdminLinkLabel" };
				form.adminLinkLabel.LinkClicked += form.OnLinkClicked;
				form.ultraButton1 = NewButton(form, 303, 262, "OkButton", "OK", form.OnAction1);
				form.ultraButton2 = NewButton(form, 12, 262, "CopyButton", "&Copy", form.OnAction2);
				form.ultraButton3 = NewButton(form, 95, 262, "SystemInfoButton", "&System Info", form.OnAction3);
				form.timer1 = new Timer(form.components) { Interval = 500 };
				form.timer1.Tick += form.OnAction4;
				form.timer2 = new Timer(form.components) { Interval = 500 };
				form.timer2.Tick += form.OnAction5;
				form.timer3 = new Timer(form.components) { Interval = 500 };
				form.timer3.Tick += form.OnAction6;
				form.Controls.AddRange(new Control[] { form.logoPictureBox, form.flatTextBox1, form.flatTextBox2, form.linkLabel, form.adminLinkLabel });
				form.AcceptButton = form.ultraButton1;
				form.ClientSize = new Size(390, 298);
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.MaximizeBox = false;
				form.MinimizeBox = false;
				form.ShowInTaskbar = false;
				form.StartPosition = FormStartPosition.CenterParent;
				form.Name = "RefactorDialog";
				form.Text = "About";
				form.Load += form.OnAction7;
				form.FormClosed += form.OnAction8;
			}

			private static Label NewLabel(Control parent, int x, int y, string name, string text)
			{
				var label = new Label { Location = new Point(x, y), AutoSize = true, Name = name, Text = text };
				parent.Controls.Add(label);
				return label;
			}

			private static UltraButton NewButton(Control parent, int x, int y, string name, string text, EventHandler handler)
			{
				var button = new UltraButton { Location = new Point(x, y), Size = new Size(75, 25), Name = name, Text = text };
				button.Click += handler;
				parent.Controls.Add(button);
				return button;
			}
		}

		/// <summary>Stands for opening the address a link shows.</summary>
		private sealed class SingletonHolder066
		{
			public static readonly SingletonHolder066 Empty = new SingletonHolder066();

			public void Invoke(RefactorDialog form, object sender, LinkLabelLinkClickedEventArgs e)
			{
				var link = sender as LinkLabel;
				if (link != null && link.Text.Length > 0)
				{
					Process.Start(new ProcessStartInfo(link.Text) { UseShellExecute = true });
				}
			}
		}

		/// <summary>Stands for OK: the window closes.</summary>
		private sealed class SingletonHolder0662
		{
			public static readonly SingletonHolder0662 Singleton = new SingletonHolder0662();

			public void Invoke(RefactorDialog form, object sender, EventArgs e)
			{
				form.DialogResult = DialogResult.OK;
				form.Close();
			}
		}

		/// <summary>Stands for Copy: the window's text goes to the clipboard.</summary>
		private sealed class Drawer
		{
			public static readonly Drawer Default = new Drawer();

			public void Invoke(RefactorDialog form, object sender, EventArgs e)
			{
				Clipboard.SetText(form.BuildText());
			}
		}

		/// <summary>Stands for System Info: the system box shows the operating system and runtime.</summary>
		private sealed class InstanceHolder104
		{
			public static readonly InstanceHolder104 AlternateInstance = new InstanceHolder104();

			public void Invoke(RefactorDialog form, object sender, EventArgs e)
			{
				form.flatTextBox2.TextBox.Text = string.Format(CultureInfo.CurrentCulture, "{0}, CLR {1}", Environment.OSVersion.VersionString, Environment.Version);
			}
		}

		/// <summary>Stands for the first timer's tick: the window is ready once shown.</summary>
		private sealed class SelfHolder080
		{
			public static readonly SelfHolder080 Instance = new SelfHolder080();

			public void Invoke(RefactorDialog form, object sender, EventArgs e)
			{
				form.timer1.Stop();
				form.isInitialized = true;
				form.stateFlags[0] = true;
			}
		}

		/// <summary>Stands for the second timer's tick: it runs once, then stops.</summary>
		private sealed class CurrentHolder078
		{
			public static readonly CurrentHolder078 Current = new CurrentHolder078();

			public void Invoke(RefactorDialog form, object sender, EventArgs e)
			{
				form.timer2.Stop();
				form.stateFlags[1] = true;
			}
		}

		/// <summary>Stands for the third timer's tick: it runs once, then stops.</summary>
		private sealed class WaitSignal
		{
			public static readonly WaitSignal Empty = new WaitSignal();

			public void Invoke(RefactorDialog form, object sender, EventArgs e)
			{
				form.timer3.Stop();
				form.stateFlags[2] = true;
			}
		}

		/// <summary>Stands for the window's Load: the product box is filled and the first timer started.</summary>
		private sealed class SingletonHolder033
		{
			public static readonly SingletonHolder033 Empty = new SingletonHolder033();

			public void Invoke(RefactorDialog form, object sender, EventArgs e)
			{
				form.flatTextBox1.TextBox.Text = form.officialNameLabel.Text;
				form.isInitialized = false;
				form.timer1.Start();
			}
		}

		/// <summary>Stands for the window's close: its timers stop.</summary>
		private sealed class SingletonHolder0302
		{
			public static readonly SingletonHolder0302 Singleton = new SingletonHolder0302();

			public void Invoke(RefactorDialog form, object sender, EventArgs e)
			{
				form.timer1.Stop();
				form.timer2.Stop();
				form.timer3.Stop();
			}
		}

		/// <summary>Stands for the administrator check the admin link follows.</summary>
		private sealed class CurrentHolder107
		{
			public static readonly CurrentHolder107 Current = new CurrentHolder107();

			public bool Invoke()
			{
				return TalreLio.Core.Constants.Property.IsAdmin();
			}
		}

		/// <summary>Stands for the window's text: name and version lines.</summary>
		private sealed class PoolToken
		{
			public static readonly PoolToken Empty = new PoolToken();

			public string Invoke(RefactorDialog form)
			{
				return form.officialNameLabel.Text + Environment.NewLine + form.versionLabel.Text;
			}
		}

		/// <summary>Stands for whether the window is shown and not busy.</summary>
		private sealed class SelfHolder009
		{
			public static readonly SelfHolder009 Instance = new SelfHolder009();

			public bool Invoke(RefactorDialog form)
			{
				return form.isInitialized && !form.isBusy;
			}
		}

		/// <summary>Stands for string.Equals(first, second, StringComparison.OrdinalIgnoreCase).</summary>
		private sealed class SharedInstanceHolder75
		{
			public static readonly SharedInstanceHolder75 Default = new SharedInstanceHolder75();

			public bool Invoke(RefactorDialog form, string first, string second)
			{
				return string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
			}
		}
	}
}

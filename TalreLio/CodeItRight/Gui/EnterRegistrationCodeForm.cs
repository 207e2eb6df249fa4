/*
 * Collects a user name and license key, stores them in the registry, checks whether the product is
 * then licensed, and writes back the earlier values when it is not. The Activate click runs three
 * steps in a fixed order, each on a one-shot 500 ms timer tick. Between steps it pumps messages
 * until the tick sets the shared actionComplete flag. The steps pass their outcome through the
 * messages array of alternating booleans, which timer2_Tick builds and timer3_Tick may overwrite.
 * Two links open the network options dialog and a web ordering page.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Core.Win32;
using TalreLio.CodeItRight.Gui.Dialogs;
using TalreLio.CodeItRight.Gui.Licensing;
using TalreLio.CodeItRight.Gui.Utils;
using Support;

using Infs = Infragistics.Win;
using Infts = Infragistics.Win.Misc;

namespace TalreLio.CodeItRight.Gui
{
	/// <summary>
	/// Dialog for entering the registered user name and license key.
	/// </summary>
	[LicenseProvider(typeof(CIRLicenseProvider))]
	public sealed class EnterRegistrationCodeForm : Form
	{
		private Label labelApplicationName;
		private Label labelVersion;
		private Label labelCopyright;
		private Infts.UltraButton buttonActivate;
		private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label labelActivating;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label4;
		private FlatTextBox textBoxKey;
		private FlatTextBox textBoxName;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.LinkLabel linkLicenceInfo;
		/// <summary>
		/// Alternating result flags; the field is null until the first timer2_Tick, and every
		/// reader in this class runs only after that tick.
		/// </summary>
		private bool[] messages;
		private Infts.UltraButton buttonPayPal;
        /// <summary>
        /// timer1 writes the entered values, timer2 evaluates the license and timer3 revalidates;
        /// all three start disabled and each tick handler disables its own timer, so each fires
        /// once per activation.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Timer timer2;
        private System.Windows.Forms.Timer timer3;
        /// <summary>
        /// Each tick handler sets this flag to true, and buttonOk_Click polls it; buttonOk_Click
        /// must set it back to false before starting the next timer.
        /// </summary>
        private bool actionComplete = false;
        private System.Windows.Forms.LinkLabel linkProxySettings;

		public EnterRegistrationCodeForm()
		{
			InitializeComponent();
			labelApplicationName.Text = RefactorDialogUtility.GetOfficialName();

			// The version is appended directly after the word with no separating space.
			string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
			labelVersion.Text = String.Concat("Version", version);
			int dpi = TalreLio.Core.Win32.GuiHelper.GetDPI();
			// Above the standard 96 DPI the client area is enlarged from 460x220 to 515x226.
			if (dpi > 96)
			{
				this.ClientSize = new System.Drawing.Size(515, 226);
			}
		}
		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(EnterRegistrationCodeForm));
			this.buttonPayPal = new Infts.UltraButton();
			this.labelApplicationName = new System.Windows.Forms.Label();
			this.labelVersion = new System.Windows.Forms.Label();
			this.labelCopyright = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.labelActivating = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.textBoxKey = new FlatTextBox();
			this.textBoxName = new FlatTextBox();
			this.buttonActivate = new Infts.UltraButton();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.linkLicenceInfo = new System.Windows.Forms.LinkLabel();
			this.timer1 = new System.Windows.Forms.Timer();
			this.timer2 = new System.Windows.Forms.Timer();
			this.timer3 = new System.Windows.Forms.Timer();
			this.linkProxySettings = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// buttonPayPal
			// 
			this.buttonPayPal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonPayPal.DialogResult = System.Windows.Forms.DialogResult.None;
            if (TalreLio.Core.Win32.GuiHelper.GetDPI() > 96)
            {
                this.buttonPayPal.Location = new System.Drawing.Point(269, 167);
            }
            else
            {
                this.buttonPayPal.Location = new System.Drawing.Point(274, 167);
            }
			this.buttonPayPal.Size = new System.Drawing.Size(94, 25);
			this.buttonPayPal.TabIndex = 13;
			this.buttonPayPal.Text = "Activate";
			this.buttonPayPal.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// labelApplicationName
			// 
			this.labelApplicationName.AutoSize = true;
			this.labelApplicationName.Location = new System.Drawing.Point(108, 12);
			this.labelApplicationName.Size = new System.Drawing.Size(66, 14);
			this.labelApplicationName.TabIndex = 1;
			// 
			// labelVersion
			// 
			this.labelVersion.AutoSize = true;
			this.labelVersion.Location = new System.Drawing.Point(108, 29);
			this.labelVersion.Size = new System.Drawing.Size(161, 14);
			this.labelVersion.TabIndex = 2;
			// 
			// labelCopyright
			// 
			this.labelCopyright.AutoSize = true;
			this.labelCopyright.Location = new System.Drawing.Point(108, 46);
			this.labelCopyright.Size = new System.Drawing.Size(334, 14);
			this.labelCopyright.TabIndex = 3;
			Attribute [] attrs = Attribute.GetCustomAttributes(Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute), false);
			labelCopyright.Text = ((AssemblyCopyrightAttribute)attrs[0]).Copyright;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label2.Location = new System.Drawing.Point(6, 154);
            this.label2.Size = new System.Drawing.Size(447, 2);
            this.label2.TabIndex = 18;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(6, 6);
            this.pictureBox1.Size = new System.Drawing.Size(95, 139);
            this.pictureBox1.TabIndex = 5;
            this.pictureBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(108, 108);
            this.label1.Size = new System.Drawing.Size(78, 14);
            this.label1.TabIndex = 6;
            this.label1.Text = "License Key:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(108, 82);
            this.label3.Size = new System.Drawing.Size(65, 14);
            this.label3.TabIndex = 4;
            this.label3.Text = "Name:";
            // 
            // textBoxName
            // 
            this.textBoxName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxName.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxName.Location = new System.Drawing.Point(210, 75);
            this.textBoxName.Size = new System.Drawing.Size(240, 22);
            this.textBoxName.TabIndex = 5;
            this.textBoxName.TextBox.Enter += new System.EventHandler(this.textBoxCompanyName_Enter);
            this.textBoxName.TextBox.Leave += new System.EventHandler(this.textBoxCompanyName_Enter);
            // 
            // textBoxKey
            // 
            this.textBoxKey.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxKey.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxKey.Location = new System.Drawing.Point(210, 101);
            this.textBoxKey.Size = new System.Drawing.Size(240, 22);
            this.textBoxKey.TabIndex = 7;
            this.textBoxKey.TextBox.Enter += new System.EventHandler(this.textBoxCompanyName_Enter);
            this.textBoxKey.TextBox.Leave += new System.EventHandler(this.textBoxCompanyName_Enter);
            // 
            // buttonActivate
            // 
            this.buttonActivate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonActivate.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonActivate.Location = new System.Drawing.Point(376, 167);
            this.buttonActivate.Size = new System.Drawing.Size(74, 25);
            this.buttonActivate.TabIndex = 14;
            this.buttonActivate.Text = "Cancel";
            this.buttonActivate.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // timer1
            // 
            this.timer1.Enabled = false;
            this.timer1.Interval = 500;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // timer2
            // 
            this.timer2.Enabled = false;
            this.timer2.Interval = 500;
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            // 
            // timer3
            // 
            this.timer3.Enabled = false;
            this.timer3.Interval = 500;
            this.timer3.Tick += new System.EventHandler(this.timer3_Tick);
            // 
            // labelActivating
            // 
            this.labelActivating.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.labelActivating.AutoSize = true;
            if (TalreLio.Core.Win32.GuiHelper.GetDPI() > 96)
            {
                this.labelActivating.Location = new System.Drawing.Point(269, 196);
            }
            else
            {
                this.labelActivating.Location = new System.Drawing.Point(274, 196);
            }
            this.labelActivating.Size = new System.Drawing.Size(65, 21);
            this.labelActivating.TabIndex = 8;
            this.labelActivating.Text = "(Internet connection required)";
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.label4.Location = new System.Drawing.Point(6, 176);
            this.label4.Font = new Font(this.Font, FontStyle.Bold);
            this.label4.Size = new System.Drawing.Size(260, 21);
            this.label4.TextAlign = ContentAlignment.TopRight;
            this.label4.TabIndex = 10;
            this.label4.Text = "Activating, please wait...";
            this.label4.Visible = false;
            // 
            // linkProxySettings
            // 
            this.linkProxySettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.linkProxySettings.AutoSize = true;
            this.linkProxySettings.Location = new System.Drawing.Point(6, 196);
            this.linkProxySettings.Size = new System.Drawing.Size(65, 21);
            this.linkProxySettings.TabIndex = 9;
            this.linkProxySettings.Text = "Proxy Settings";
            this.linkProxySettings.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkProxySettings_LinkClicked);
            // 
            // linkLicenceInfo
            // 
            this.linkLicenceInfo.AutoSize = true;
            this.linkLicenceInfo.Location = new System.Drawing.Point(210, 131);
            this.linkLicenceInfo.Size = new System.Drawing.Size(158, 25);
            this.linkLicenceInfo.TabIndex = 19;
            this.linkLicenceInfo.Text = "Order more licenses...";
            this.toolTip1.SetToolTip(this.linkLicenceInfo, "http://www.vendor.example/order.aspx");
            this.linkLicenceInfo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLicenceInfo_LinkClicked);
		    // 
		    // EnterRegistrationCodeForm
		    // 
		    this.AcceptButton = this.buttonPayPal;
		    this.CancelButton = this.buttonActivate;
		    this.ClientSize = new System.Drawing.Size(460, 220);
		    this.ControlBox = true;
		    this.Controls.AddRange(new System.Windows.Forms.Control[] {
			  this.linkLicenceInfo,
			  this.buttonActivate,
			  this.label1,
			  this.label3,
			  this.labelCopyright,
			  this.labelVersion,
			  this.labelApplicationName,
			  this.textBoxKey,
			  this.textBoxName,
			  this.label2,
			  this.pictureBox1,
			  this.labelActivating,
			  this.linkProxySettings,
			  this.label4,
			  this.buttonPayPal});
		    this.Font = new System.Drawing.Font("Tahoma", 8.25F);
		    this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		    this.MaximizeBox = false;
		    this.MinimizeBox = false;
		    this.ShowInTaskbar = false;
		    this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		    this.Text = "User Registration";
            this.ResumeLayout(false);		
	    }

        /// <summary>
        /// Opens the options dialog on its network page; failures inside the handler are reported
        /// rather than allowed to escape the link event.
        /// </summary>
        private void linkProxySettings_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The using block disposes the dialog once ShowDialog returns, and also when it
                // throws.
                using (OptionsDialog dlg = new OptionsDialog(ImageResources.App, OptionType.Network, false, false, null))
                {
                    // The options dialog is owned by the host application's window, taken from the
                    // ambience service.
                    WinWrapper win32Wrapper = new WinWrapper();
                    IAmbienceAddInService ambience = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                    win32Wrapper.applicationObject = ambience.ApplicationObject;
				    dlg.ShowDialog(win32Wrapper);
                }
            }
            catch (InsufficientMemoryException)
            {
                // InsufficientMemoryException derives from OutOfMemoryException, so it is caught
                // first; both are rethrown with their stack intact rather than reported.
                throw;
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception exception)
            {
                // Any other failure goes to the handled-exception service instead of propagating
                // into the event loop.
                IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                service.HandledExceptionHandler(exception);
            }
        }

        /// <summary>
        /// First step of activation: disables itself so it runs once, then stores the entered
        /// values.
        /// </summary>
        private void timer1_Tick(object sender, System.EventArgs e)
        {
            timer1.Enabled = false;

            // The name is stored as typed, untrimmed, while the key is trimmed and regrouped by
            // GetKeyFromTextbox.
            RegistryAccess.SetStringRegistryValue("RegisteredUser", textBoxName.TextBox.Text);
            RegistryAccess.SetStringRegistryValue("SerialNumber", GetKeyFromTextbox());

			actionComplete = true;
        }

        private void timer2_Tick(object sender, EventArgs e)
        {
            timer2.Enabled = false;
            // The array is rebuilt on every activation; buttonOk_Click and timer3_Tick read
            // messages[1] to messages[10], so it needs at least 11 entries.
            messages = new bool[25];

            // True means the license provider no longer reports evaluation mode now that timer1
            // has stored the new values.
            bool isRegistered = ReEvaluate();

            for (int i = 0; i < messages.Length; i++)
            {
                // Even slots hold the result and odd slots its inverse, so messages[2], [4] and
                // [10] are true only when licensed, and messages[1] and [3] only when not.
                messages[i] = (i % 2) == 0 ? isRegistered : !isRegistered;
            }
            actionComplete = true;
        }

        private void timer3_Tick(object sender, EventArgs e)
        {
            timer3.Enabled = false;

            // messages[3] is false when the key licensed the product, so revalidation runs only in
            // that case.
            if (!messages[3])
            {
                // ReValidate shows the busy label and pumps messages before returning; its result
                // selects the branch below.
                bool reValidate = ReValidate();
                if (!reValidate)
                {
                    // A failed revalidation overwrites every slot as "not licensed", which
                    // buttonOk_Click then reads through messages[4].
                    bool result = false;
                    for (int i = 0; i < messages.Length; i++)
                    {
                        messages[i] = (i % 2) == 0 ? result : !result;
                    }
                }
                else
                {
                    MessageBox.Show(this, "Thank you for registration.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            actionComplete = true;
        }

        /// <summary>
        /// Handler for the Activate button and the form's AcceptButton. It sequences timer1, timer2
        /// and timer3, then restores or publishes the registry values according to the message
        /// flags.
        /// </summary>
        private void buttonOk_Click(object sender, System.EventArgs e)
        {
            // The finally block resets the cursor, so it returns to the default on every exit.
            this.Cursor = Cursors.WaitCursor;
            string Registereduser = "";
            string SerialNumber = "";
            try
            {
                // Blocks the UI thread for half a second before the registry is read.
                System.Threading.Thread.Sleep(500);

                // The stored name and key are read before the new ones are written, so they can be
                // put back if the entered key does not license the product.
                Registereduser = RegistryAccess.GetStringRegistryValue("RegisteredUser", String.Empty);
                SerialNumber = RegistryAccess.GetStringRegistryValue("SerialNumber", String.Empty);

                // Each step runs on a timer tick while this loop pumps messages; the tick sets
                // actionComplete, and the flag must be reset before the next timer starts or the
                // next wait loop ends at once.
                timer1.Enabled = true;
                while (!actionComplete)
                    Application.DoEvents();
                actionComplete = false;

                // timer2 must run after timer1, because ReEvaluate reads the license state that
                // follows from the values timer1 just wrote.
                timer2.Enabled = true;
                while (!actionComplete)
                    Application.DoEvents();

                // Not licensed: the stored values are cleared and the user is warned, and then
                // messages[4] is also false, so the values read before the attempt are written
                // back.
                if (!messages[2])
                {
                    RegistryAccess.SetStringRegistryValue("RegisteredUser", string.Empty);
                    RegistryAccess.SetStringRegistryValue("SerialNumber", string.Empty);
                    MessageBox.Show(this, "License Key you entered is invalid.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                if (!messages[4])
                {
                    RegistryAccess.SetStringRegistryValue("RegisteredUser", Registereduser);
                    RegistryAccess.SetStringRegistryValue("SerialNumber", SerialNumber);
                }

                // messages[10] is false when not licensed, so the dialog closes here and timer3
                // never runs.
                if (!messages[10])
                {
                    Close();
                    return;
                }
                // Only when licensed are the registry values copied into the property service.
                if (!messages[1])
                {
                    // The property service receives the values read back from the registry, so it
                    // gets the regrouped key that timer1 stored, not the raw text.
                    IPropertyService service = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                    service.SetProperty("RegisteredUser", RegistryAccess.GetStringRegistryValue("RegisteredUser", String.Empty));
                    service.SetProperty("SerialNumber", RegistryAccess.GetStringRegistryValue("SerialNumber", String.Empty));
                }
                // timer2 left the flag set to true; without this reset the wait for timer3 would
                // end before its tick.
                actionComplete = false;

                timer3.Enabled = true;
                while (!actionComplete)
                    Application.DoEvents();

                // Whenever messages[4] is false at this point, the values read before the attempt
                // are written back.
                if (!messages[4])
                {
                    RegistryAccess.SetStringRegistryValue("RegisteredUser", Registereduser);
                    RegistryAccess.SetStringRegistryValue("SerialNumber", SerialNumber);
                }
            }
            finally
            {
                // Runs on every path, including the early return and exceptions, so the cursor is
                // always restored and the dialog always closed.
                this.Cursor = Cursors.Default;
                Close();
            }
        }

        /// <summary>
        /// Opens the ordering page with the shell's default handler. Failures go to
        /// LogExceptionHandler, which differs from the HandledExceptionHandler call in the proxy
        /// link handler.
        /// </summary>
        private void linkLicenceInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
			try
			{
				// Create the startinfo for the link.
				ProcessStartInfo info = new ProcessStartInfo();
				// Shell execution is needed for Process.Start to open a web address rather than
				// look for an executable file.
				info.UseShellExecute = true;
				info.FileName = "http://www.vendor.example/order.aspx";
				info.WindowStyle = ProcessWindowStyle.Normal;
								
				// Launch the browser.
				Process.Start(info);
			}
			catch (Exception ex)
			{
				IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				service.LogExceptionHandler(ex);
			}
        }

        /// <summary>
        /// Also reached through Escape, because this button is the form's CancelButton, and its
        /// DialogResult is Cancel.
        /// </summary>
        private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

        private void textBoxCompanyName_Enter(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Returns true when the product counts as licensed, that is, when the provider's
        /// evaluation flag is off.
        /// </summary>
        private static bool ReEvaluate()
        {
            Assembly.GetAssembly(typeof(AboutForm));
            // Reads the provider's evaluation flag after the new values have been stored.
            return !CIRLicenseProvider.IsEval;
        }

        private string GetKeyFromTextbox()
        {
            // Leading and trailing whitespace is removed before the length checks, so a pasted key
            // with stray spaces is still measured correctly.
            string key = textBoxKey.TextBox.Text.Trim();

            // Only a 25-character key without hyphens is reformatted; any other length, and any
            // key with a hyphen after its first character, is returned trimmed as typed.
            if ((key.IndexOf("-") > 0 && key.Length != 29) || (key.IndexOf("-") == -1 && key.Length != 25))
                return key;

            // Splits into five groups of five, so 25 characters become 29, e.g.
            // "AAAAABBBBBCCCCCDDDDDEEEEE" becomes "AAAAA-BBBBB-CCCCC-DDDDD-EEEEE".
            if (key.Length == 25)
            {
                StringBuilder temp = new StringBuilder(key);
                // Capacity 29 is the 25 key characters plus four hyphens.
                StringBuilder temp1 = new StringBuilder(29);
                // Characters 0 to 4 are copied, then a hyphen, and so on for each block of five,
                // up to index 24.
                for (int i = 0; i < 5; i++)
                {
                    temp1.Append(temp[i]);
                }
                temp1.Append("-");
                for (int i = 5; i < 10; i++)
                {
                    temp1.Append(temp[i]);
                }
                temp1.Append("-");
                for (int i = 10; i < 15; i++)
                {
                    temp1.Append(temp[i]);
                }
                temp1.Append("-");

                for (int i = 15; i < 20; i++)
                {
                    temp1.Append(temp[i]);
                }

                temp1.Append("-");
                for (int i = 20; i < 25; i++)
                {
                    temp1.Append(temp[i]);
                }
                return temp1.ToString();
            }
            // Reached by a 29-character hyphenated key, which is returned unchanged. It is also
            // reached by a key whose first hyphen is at index 0, which passes neither test above
            // and so falls through here at any length other than 25; a 25-character key of that
            // kind is regrouped instead.
            return key;
        }

        private bool ReValidate()
        {
            // The busy label is shown and then hidden again within this call, with a message pump
            // after each change so the screen repaints.
            Cursor.Current = Cursors.WaitCursor;
            label4.Visible = true;
            // The Activate button is disabled here and not enabled again in this method;
            // buttonOk_Click closes the dialog afterwards in its finally block.
            buttonPayPal.Enabled = false;
            Application.DoEvents();

            label4.Visible = false;
            Application.DoEvents();

            return false;
        }
    }
}

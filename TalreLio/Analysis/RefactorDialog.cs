/*
 * A Windows Forms dialog that, on construction, sets up its controls, fills a name label and a
 * version label, and hides the admin link for non-admin users. Control setup, every event handler
 * and each helper hand their work to a delegate held in a static member, passing this form (and,
 * for handlers, the sender and event args) so the form's fields are reached from there.
 */
using System;
using System.Windows.Forms;
using Infragistics.Win.Misc;

namespace Analysis
{
	internal sealed partial class RefactorDialog : Form {

		private bool isInitialized;
		private bool[] stateFlags;
		private Label officialNameLabel;
		private Label versionLabel;
		private Label label1;
		private Label label2;
		private PictureBox logoPictureBox;
		private Label label3;
		private Label label4;
		private TalreLio.CodeItRight.Gui.FlatTextBox flatTextBox1;
		private TalreLio.CodeItRight.Gui.FlatTextBox flatTextBox2;
		private UltraButton ultraButton1;
		private ToolTip toolTip;
		private System.ComponentModel.IContainer components;
		private LinkLabel linkLabel;
		private UltraButton ultraButton2;
		private Timer timer1;
		private Timer timer2;
		private Timer timer3;
		private Label label5;
		private LinkLabel adminLinkLabel;
		private Label label6;
		private UltraButton ultraButton3;
		private bool isBusy;

		#region Constructor

		public RefactorDialog()
		{
			// Runs first because the following lines read the label fields.
			InitializeComponent();

			officialNameLabel.Text = TalreLio.CodeItRight.Gui.Utils.RefactorDialogUtility.GetOfficialName();
			String Language = VersionInfo.BuildVersionString();

			// The version text is the machine-keyed hash of the version blob followed by the build
			// version string in Language.
			versionLabel.Text = string.Concat(VersionInfo.HashWithMachineKey(VersionInfo.DataBlobs.VersionBlob), Language);

			// Only the non-admin case changes the link's visibility; otherwise it keeps its
			// designed setting.
			if(!TalreLio.Core.Constants.Property.IsAdmin()){
			  adminLinkLabel.Visible = false;
			}
		}

		#endregion

		private void InitializeComponent()
		{
			InstanceHolder091.AlternateInstance.Invoke(this);
		}

		/// <summary>
		/// Each handler below forwards its own sender and args unchanged along with the form.
		/// </summary>
		private void OnLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			SingletonHolder066.Empty.Invoke(this, sender, e);
		}

		private void OnAction1(object sender, EventArgs e)
		{
			SingletonHolder0662.Singleton.Invoke(this, sender, e);
		}

		private void OnAction2(object sender, EventArgs e)
		{
			Drawer.Default.Invoke(this, sender, e);
		}

		private void OnAction3(object sender, EventArgs e)
		{
			InstanceHolder104.AlternateInstance.Invoke(this, sender, e);
		}

		private void OnAction4(object sender, EventArgs e)
		{
			SelfHolder080.Instance.Invoke(this, sender, e);
		}

		private void OnAction5(object sender, EventArgs e)
		{
			CurrentHolder078.Current.Invoke(this, sender, e);
		}

		private void OnAction6(object sender, EventArgs e)
		{
			WaitSignal.Empty.Invoke(this, sender, e);
		}

		private void OnAction7(object sender, EventArgs e)
		{
			SingletonHolder033.Empty.Invoke(this, sender, e);
		}

		private void OnAction8(object sender, EventArgs e)
		{
			SingletonHolder0302.Singleton.Invoke(this, sender, e);
		}

		/// <summary>
		/// Static, so unlike the other helpers no form instance is passed.
		/// </summary>
		private static bool CheckStatus()
		{
			return CurrentHolder107.Current.Invoke();
		}

		private string BuildText()
		{
			return PoolToken.Empty.Invoke(this);
		}

		private bool IsReady()
		{
			return SelfHolder009.Instance.Invoke(this);
		}

		/// <summary>
		/// Both strings are handed over in order with the form.
		/// </summary>
		private bool Matches(string first, string second)
		{
			return SharedInstanceHolder75.Default.Invoke(this, first, second);
		}
	}
}

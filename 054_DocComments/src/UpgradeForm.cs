/*
 * A Windows Forms dialog that shows a product name and version, then fills an upgrade group box
 * with an offer text and two link labels while hiding many other controls. The constructor first
 * calls InitializeComponent, then sets text, visibility, font and link areas through static helper
 * calls on the control fields, and ends with CompleteInitialization. Every event handler passes
 * the form, sender and event arguments to its own static helper, so none of the handler logic
 * lives in this class.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DocComments
{

	/// <summary>
	/// Displays information about the product.
	/// </summary>
	internal class UpgradeForm : Form
	{
		/// <summary>
		/// Stages are declared in progress order, so their underlying values run from 0 for Initial
		/// to 5 for Completed.
		/// </summary>
		private enum UpgradeStage
		{
			Initial,
			Checking,
			Available,
			Downloading,
			Installing,
			Completed
		}

		#region Constructors
		/// <summary>
		/// InitializeComponent runs before any control field is passed to a helper, and
		/// CompleteInitialization runs only after every text, visibility and link setting.
		/// </summary>
		public UpgradeForm()
		{
			InitializeComponent();
			SelfHolder75.SetText(productNameLabel, TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
			// The format string is read through RegistryValueNames.GetValue, and VersionText fills
			// placeholder 0 using current-culture formatting; a placeholder index above 0 in that
			// string would make string.Format throw FormatException.
			SelfHolder75.SetText(versionLabel, string.Format(CultureInfo.CurrentCulture, RegistryValueNames.GetValue(RegistryValueNames.ValueNameKeys.VersionFormat), TalreLio.GhostDoc.Platform.GhostDoc.VersionText));
			// These five controls are hidden before the upgrade group box content is set.
			InstanceHolder82.SetVisible(button4, false);
			InstanceHolder82.SetVisible(button2, false);
			InstanceHolder82.SetVisible(label10, false);
			InstanceHolder82.SetVisible(label9, false);
			InstanceHolder82.SetVisible(label8, false);
			SelfHolder75.SetText(upgradeGroupBox, "Get most out of GhostDoc - upgrade to Pro!");
			// A new 8.25-point bold Tahoma font is built for the group box caption on each
			// construction.
			InstanceHolder0582.SetFont(upgradeGroupBox, new Font("Tahoma", 8.25f, FontStyle.Bold));
			InstanceHolder82.SetVisible(upgradeBenefitsLabel, true);
			// Each \n starts a new line, giving one intro line followed by five indented bullet
			// lines.
			SelfHolder75.SetText(upgradeBenefitsLabel, "Here are just some of the things you get when you upgrade to the Pro version:\n" +
				"  - Generate XML comments for entire type/class, file and file header\n" +
				"  - Build Help Documentation - multiple formats to choose\n" +
				"  - Hints and Search for auto-generated, missing and inherited comments\n" +
				"  - StyleCop compliant documentation templates\n" +
				"  - Intelligent Source Code Spell Checker");
			InstanceHolder82.SetVisible(moreReasonsLinkLabel, true);
			SelfHolder75.SetText(moreReasonsLinkLabel, "See more reasons to upgrade to Pro!");
			// The link area starts at 0 and its length comes from the label's text as read back,
			// so this call must follow the SetText above or it would measure the old text.
			InstanceHolder0402.SetLinkArea(moreReasonsLinkLabel, new LinkArea(0, SingletonHolder033.GetLength(Holder026.GetText(moreReasonsLinkLabel))));
			InstanceHolder82.SetVisible(upgradeNowLinkLabel, true);
			SelfHolder75.SetText(upgradeNowLinkLabel, "Upgrade to Pro Now!");
			InstanceHolder0402.SetLinkArea(upgradeNowLinkLabel, new LinkArea(0, SingletonHolder033.GetLength(Holder026.GetText(upgradeNowLinkLabel))));
			// A second set of labels and linkLabel3 is hidden, leaving the upgrade benefits label
			// and its two link labels as the visible upgrade content.
			InstanceHolder82.SetVisible(label12, false);
			InstanceHolder82.SetVisible(label11, false);
			InstanceHolder82.SetVisible(label13, false);
			InstanceHolder82.SetVisible(label15, false);
			InstanceHolder82.SetVisible(label16, false);
			InstanceHolder82.SetVisible(label14, false);
			InstanceHolder82.SetVisible(label17, false);
			InstanceHolder82.SetVisible(label18, false);
			InstanceHolder82.SetVisible(label21, false);
			InstanceHolder82.SetVisible(linkLabel3, false);
			CompleteInitialization();
		}
		#endregion

		#region Methods
		private void InitializeComponent()
		{
			InstanceHolder0033.AlternateInstance(this);
		}

		private void CompleteInitialization()
		{
			SelfInstanceHolder12.Instance(this);
		}

		private delegate void DateCallback(string date);
		#endregion

		#region Event handlers
		/// <summary>
		/// Passes this together with sender and e, so any change to the click behaviour belongs in
		/// the helper rather than here.
		/// </summary>
		private void OnLinkClicked1(object sender, LinkLabelLinkClickedEventArgs e)
		{
			ConfigHolder041.Fallback(this, sender, e);
		}

		private void OnLinkClicked2(object sender, LinkLabelLinkClickedEventArgs e)
		{
			LedgerHolder.Instance(this, sender, e);
		}

		/// <summary>
		/// Layout work is handed to a helper along with this form and its layout arguments.
		/// </summary>
		private void OnFormLayout(object sender, LayoutEventArgs e)
		{
			SharedHolder055.Alternate(this, sender, e);
		}

		private void OnEvent1(object sender, EventArgs e)
		{
			InstanceHolder1404.Shared(this, sender, e);
		}

		private void OnLinkClicked3(object sender, LinkLabelLinkClickedEventArgs e)
		{
			FallbackHolder094.Fallback(this, sender, e);
		}

		private void OnLinkClicked4(object sender, LinkLabelLinkClickedEventArgs e)
		{
			ConfigHolder036.Fallback(this, sender, e);
		}

		private void OnEvent2(object sender, EventArgs e)
		{
			ConfigHolder025.Fallback(this, sender, e);
		}

		private void OnEvent3(object sender, EventArgs e)
		{
			Jetty.JettyInstance(this, sender, e);
		}

		private void OnEvent4(object sender, EventArgs e)
		{
			HazelHolder.Instance(this, sender, e);
		}

		private void OnEvent5(object sender, EventArgs e)
		{
			ConfigHolder124.Fallback(this, sender, e);
		}
		#endregion

		private System.Windows.Forms.Label productNameLabel;

		private System.Windows.Forms.Label versionLabel;

		private System.Windows.Forms.Label label3;

		private System.Windows.Forms.Label label4;

		private System.Windows.Forms.Label label5;

		private System.Windows.Forms.Label label6;

		private System.Windows.Forms.LinkLabel linkLabel1;

		private System.Windows.Forms.LinkLabel linkLabel2;

		private System.Windows.Forms.Label label7;

		private System.Windows.Forms.GroupBox upgradeGroupBox;

		private System.Windows.Forms.Label label8;

		private System.Windows.Forms.Label label9;

		private System.Windows.Forms.Label label10;

		private PictureBox logoPictureBox;

		private System.Windows.Forms.ToolTip toolTip;

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Button button1;

		private System.Windows.Forms.Button button2;

		private System.Windows.Forms.Label label11;

		private System.Windows.Forms.Label label12;

		private System.Windows.Forms.Label label13;

		private System.Windows.Forms.Label label14;

		private System.Windows.Forms.Label label15;

		private System.Windows.Forms.Label label16;

		private System.Windows.Forms.Label label17;

		private System.Windows.Forms.Label label18;

		private System.Windows.Forms.Label label19;

		private System.Windows.Forms.Label label20;

		private TalreLio.WinForms.Controls.HyperLabel hyperLabel;

		private System.Windows.Forms.Button button3;

		private System.Windows.Forms.Label label21;

		private System.Windows.Forms.LinkLabel linkLabel3;

		private System.Windows.Forms.Button button4;

		private System.Windows.Forms.LinkLabel linkLabel4;

		/// <summary>
		/// upgradeBenefitsLabel, moreReasonsLinkLabel and upgradeNowLinkLabel are the three
		/// controls the constructor makes visible and fills with upgrade text.
		/// </summary>
		private System.Windows.Forms.Label upgradeBenefitsLabel;

		private System.Windows.Forms.LinkLabel moreReasonsLinkLabel;
		private System.Windows.Forms.LinkLabel upgradeNowLinkLabel;
	}
}

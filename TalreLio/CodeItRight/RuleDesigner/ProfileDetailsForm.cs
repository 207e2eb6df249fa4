/*
 * Dialog that collects a rules profile's name, description, author and base profile, either for a
 * new profile or to show an existing one. The constructor gets the IProfileService from
 * ServiceManager and fills the base-profile list from it. The overload that takes a name then
 * replaces the name with one the service reports unique. Edits to the name and the combo are
 * checked as they happen, showing error icons only. OK reruns both checks with focus moves and an
 * overwrite prompt, and only when both pass copies the entries into fields that callers read
 * through the properties.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Infragistics.Win.Misc;

using TalreLio.CodeItRight.Gui;
using TalreLio.CodeItRight.RulesEngine;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.RuleDesigner
{
	public sealed class ProfileDetailsForm : Form
	{
		#region Fields

		private IProfileService profileService;

		private string profileName;
		private string description;
		private string author;
		private int baseProfileIndex;

		private UltraButton okButton;
		private UltraButton cancelButton;
		private Label infoLabel;
		private Label nameLabel;
		private Label baseProfileLabel;
		private FlatTextBox nameTextBox;
		private Label descriptionLabel;
		private FlatTextBox descriptionTextBox;
		private Label authorLabel;
		private FlatTextBox authorTextBox;
		private ErrorProvider errorProvider;
		private ComboBox baseProfileComboBox;
		private Container components;

		#endregion

		#region Constructors

		public ProfileDetailsForm(RulesProfile profile, Icon formIcon)
		{
			// The service is fetched before InitializeComponent because the constructor's later
			// steps and every validation call depend on it.
			this.profileService =
				(IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));

			InitializeComponent();

			this.Icon = formIcon;

			if (profile != null)
			{
				this.nameTextBox.TextBox.Text = profile.Name;
				this.descriptionTextBox.TextBox.Text = profile.Description;
				this.authorTextBox.TextBox.Text = profile.Author;
				this.Text = "Profile {" + profile.Name + "} Details";

				// The combo is always filled, but when an existing profile is shown it is
				// disabled, so the base profile cannot change and OK skips reading it.
				this.baseProfileComboBox.Items.AddRange(GetBaseProfileArray());
				// Combo items are offset by two placeholder entries, so the profile at service
				// index 3 sits at combo index 5.
				this.baseProfileComboBox.SelectedIndex = this.profileService.CurrentProfileIndex + 2;
				this.baseProfileComboBox.Enabled = false;
			}
			else
			{
				this.Text = "New Profile";

				this.baseProfileComboBox.Items.AddRange(GetBaseProfileArray());
				// Index 0 is the "[Select Base Profile]" placeholder, which ValidateCombo rejects
				// until the user picks something else.
				this.baseProfileComboBox.SelectedIndex = 0;
			}
		}

		public ProfileDetailsForm(RulesProfile profile, Icon formIcon, string name)
			: this(profile, formIcon)
		{
			// Runs after the base constructor, so it overrides any name, description and author
			// copied from profile. For "Copy" it tries "Copy", then "Copy 2", "Copy 3" and so on
			// until the service reports a name as unique.
			string nameBuilder = name;
			int count = 2;

			while (!this.profileService.IsProfileNameUnique(nameBuilder))
			{
				nameBuilder = name + " " + count++;
			}

			this.nameTextBox.TextBox.Text = nameBuilder;
			this.descriptionTextBox.TextBox.Text = string.Empty;
			this.authorTextBox.TextBox.Text = string.Empty;
		}

		#endregion

		#region Properties

		/// <summary>
		/// These properties stay null or zero unless OK passed validation, so read them only when
		/// the dialog returns DialogResult.OK.
		/// </summary>
		public string ProfileName
		{
			get { return this.profileName; }
		}

		public string Description
		{
			get { return this.description; }
		}

		public string Author
		{
			get { return this.author; }
		}

		public int BaseProfileIndex
		{
			get { return this.baseProfileIndex; }
		}

		#endregion

		#region Methods

		#region Dispose Method

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.okButton = new UltraButton();
			this.cancelButton = new UltraButton();
			this.infoLabel = new Label();
			this.nameLabel = new Label();
			this.nameTextBox = new FlatTextBox();
			this.descriptionTextBox = new FlatTextBox();
			this.descriptionLabel = new Label();
			this.authorTextBox = new FlatTextBox();
			this.authorLabel = new Label();
			this.baseProfileLabel = new Label();
			this.baseProfileComboBox = new ComboBox();
			this.errorProvider = new ErrorProvider();
			this.SuspendLayout();
			// 
			// okButton
			// 
			this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.okButton.Location = new Point(203, 243);
			this.okButton.Name = "OKButton";
			this.okButton.Size = new Size(74, 25);
			this.okButton.TabIndex = 10;
			this.okButton.Text = "OK";
			this.okButton.Click += new EventHandler(this.OKButtonClick);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(283, 243);
			this.cancelButton.Size = new Size(74, 25);
			this.cancelButton.Name = "CancelBtn";
			this.cancelButton.TabIndex = 11;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Click += new EventHandler(this.CancelButtonClick);
			// 
			// infoLabel
			// 
			this.infoLabel.Location = new Point(10, 12);
			this.infoLabel.Name = "InfoLabel";
			this.infoLabel.Size = new Size(318, 24);
			this.infoLabel.TabIndex = 1;
			this.infoLabel.Text = "Enter Name, Description, Author and Base Profile information for New Profile.";
			// 
			// nameLabel
			// 
			this.nameLabel.AutoSize = true;
			this.nameLabel.Location = new Point(10, 50);
			this.nameLabel.Name = "NameLabel";
			this.nameLabel.Size = new Size(38, 16);
			this.nameLabel.TabIndex = 2;
			this.nameLabel.Text = "&Name:";
			// 
			// nameTextBox
			// 
			this.nameTextBox.BackColor = SystemColors.Window;
			this.errorProvider.SetIconAlignment(this.nameTextBox, ErrorIconAlignment.MiddleLeft);
			this.nameTextBox.Location = new Point(96, 50);
			this.nameTextBox.Name = "NameTextBox";
			this.nameTextBox.Size = new Size(261, 22);
			this.nameTextBox.TabIndex = 3;
			this.nameTextBox.TextChanged += new EventHandler(this.NameTextBoxTextChanged);
			// 
			// descriptionLabel
			// 
			this.descriptionLabel.AutoSize = true;
			this.descriptionLabel.Location = new Point(10, 74);
			this.descriptionLabel.Name = "DescriptionLabel";
			this.descriptionLabel.Size = new Size(64, 16);
			this.descriptionLabel.TabIndex = 4;
			this.descriptionLabel.Text = "&Description:";
			// 
			// descriptionTextBox
			// 
			this.descriptionTextBox.BackColor = SystemColors.Window;
			this.descriptionTextBox.Location = new Point(96, 74);
			this.descriptionTextBox.TextBox.Multiline = true;
			this.descriptionTextBox.TextBox.MaxLength = 4000;
			this.descriptionTextBox.Name = "DescriptionTextBox";
			this.descriptionTextBox.Size = new Size(261, 104);
			this.descriptionTextBox.TabIndex = 5;
			// 
			// authorLabel
			// 
			this.authorLabel.AutoSize = true;
			this.authorLabel.Location = new Point(10, 182);
			this.authorLabel.Name = "AuthorLabel";
			this.authorLabel.Size = new Size(56, 16);
			this.authorLabel.TabIndex = 6;
			this.authorLabel.Text = "&Author:";
			// 
			// authorTextBox
			// 
			this.authorTextBox.BackColor = SystemColors.Window;
			this.authorTextBox.Location = new Point(96, 182);
			this.authorTextBox.Name = "AuthorTextBox";
			this.authorTextBox.Size = new Size(261, 22);
			this.authorTextBox.TabIndex = 7;
			// 
			// baseProfileLabel
			// 
			this.baseProfileLabel.AutoSize = true;
			this.baseProfileLabel.Location = new Point(10, 206);
			this.baseProfileLabel.Name = "BaseProfileLabel";
			this.baseProfileLabel.Size = new Size(56, 16);
			this.baseProfileLabel.TabIndex = 8;
			this.baseProfileLabel.Text = "&Base Profile:";
			// 
			// baseProfileComboBox
			// 
			this.baseProfileComboBox.Location = new Point(96, 206);
			this.errorProvider.SetIconAlignment(this.baseProfileComboBox, ErrorIconAlignment.MiddleLeft);
			this.baseProfileComboBox.Name = "BaseProfileComboBox";
			this.baseProfileComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.baseProfileComboBox.Size = new Size(261, 22);
			this.baseProfileComboBox.TabIndex = 9;
			this.baseProfileComboBox.Text = string.Empty;
			this.baseProfileComboBox.TextChanged += new EventHandler(this.ComboBoxSelectedIndexChanged);
			// 
			// errorProvider
			// 
			this.errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
			// 
			// ProfileDetailsForm
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(366, 277);
			this.Controls.AddRange(new Control[] {
				this.baseProfileComboBox,
				this.baseProfileLabel,
				this.authorTextBox,
				this.authorLabel,
				this.descriptionLabel,
				this.nameLabel,
				this.descriptionTextBox,
				this.nameTextBox,
				this.infoLabel,
				this.okButton,
				this.cancelButton});
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Font = new Font("Tahoma", 8.25f);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProfileDetailsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Profile Details";
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.ResumeLayout(false);
		}

		#endregion

		private void NameTextBoxTextChanged(object sender, EventArgs eventArgs)
		{
			// Live check without the uniqueness prompt or a focus change, so typing only updates
			// the error icon.
			bool valid = this.ValidateData(false, false);
		}

		private void ComboBoxSelectedIndexChanged(object sender, EventArgs eventArgs)
		{
			bool valid = this.ValidateCombo(false);
		}

		private void CancelButtonClick(object sender, EventArgs eventArgs)
		{
			this.Close();
		}

		private void OKButtonClick(object sender, EventArgs eventArgs)
		{
			if (this.ValidateData(true, true))
			{
				if (this.ValidateCombo(true))
				{
					this.profileName = this.nameTextBox.TextBox.Text;
					this.description = this.descriptionTextBox.TextBox.Text;
					this.author = this.authorTextBox.TextBox.Text;
					if (this.baseProfileComboBox.Enabled)
					{
						// Reverses the offset of two: "Blank" at combo index 1 becomes -1, and
						// combo index 2 becomes profile index 0.
						this.baseProfileIndex = this.baseProfileComboBox.SelectedIndex - 2;
					}

					this.DialogResult = DialogResult.OK;
					this.Close();
				}
			}
		}

		#region ValidateData

		private bool ValidateData(bool setInfo, bool checkUnique)
		{
			string name = this.nameTextBox.TextBox.Text;

			if (name.Length > 0)
			{
				if (!this.profileService.IsValidProfileName(name))
				{
					this.SetError("Profile name is invalid.", setInfo);
					return false;
				}
				else
				{
					// Uniqueness is checked only from OK. Answering Yes to overwrite falls
					// through, clears the error and returns true. Cancel returns false without
					// setting an error.
					if (checkUnique &&
						!this.profileService.IsProfileNameUnique(name))
					{
						DialogResult dlgRslt =
							MessageBox.Show(
							this,
							string.Format(
								System.Globalization.CultureInfo.CurrentCulture,
								"User Profile with name \"{0}\" already exists.\n\n" +
								"Do you want to overwrite it?",
								name),
							this.Text,
							MessageBoxButtons.YesNoCancel,
							MessageBoxIcon.Question);

						switch (dlgRslt)
						{
							case DialogResult.Cancel:
								return false;
							case DialogResult.No:
								this.SetError("Profile name is not unique.", setInfo);
								return false;
						}
					}

					// An empty message removes the error icon from the name box.
					this.SetError(string.Empty, false);
				}
			}
			else
			{
				this.SetError("Profile name is required.", setInfo);
				return false;
			}

			return true;
		}

		private bool ValidateCombo(bool setInfo)
		{
			if (this.baseProfileComboBox.Enabled)
			{
				// A disabled combo always passes, so an existing profile never blocks on the base
				// profile.
				if (this.baseProfileComboBox.SelectedIndex == 0)
				{
					this.SetCombo("Select Base Profile.", setInfo);
					return false;
				}
			}

			this.SetCombo(string.Empty, false);
			return true;
		}

		private void SetError(string message, bool setFocus)
		{
			this.errorProvider.SetError(this.nameTextBox, message);
			
			if (setFocus)
			{
				this.nameTextBox.TextBox.Focus();
			}
		}

		private void SetCombo(string message, bool setFocus)
		{
			this.errorProvider.SetError(this.baseProfileComboBox, message);

			if (setFocus)
			{
				this.baseProfileComboBox.Focus();
			}
		}

		private string[] GetBaseProfileArray()
		{
			string[] result;
			string[] profileNames = this.profileService.GetProfileNames();
			// Two slots are reserved ahead of the profile names; this layout is what the +2 and -2
			// offsets in the constructor and OKButtonClick rely on.
			string[] specialNames = new string[profileNames.Length + 2];
			specialNames[0] = "[Select Base Profile]";
			specialNames[1] = "Blank";

			profileNames.CopyTo(specialNames, 2);

			result = specialNames;

			return result;
		}

		#endregion

		#endregion
	}
}

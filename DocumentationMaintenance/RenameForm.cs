/*
 * A modal rename dialog. The constructor stores the current name, the code object, its compilation
 * unit and two flags, then prefills the name box and hides the location row. Each edit decides
 * whether OK is enabled. OK passes the text and stored state to IdentifierValidator.ValidateName
 * and closes with DialogResult.OK only if it accepts, after which callers read GetNewName. A
 * separate static helper turns a code object into a display name by its kind and passes it to the
 * ambience service's GetFullNameWithoutGlobal.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc.Gui;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel;
using TalreLio.CodeItRight.Gui;

namespace DocumentationMaintenance
{
	internal sealed class RenameForm : Form
	{
		private Button CancelBtn;
		private Button OKButton;
		private Label NewNameLabel;
		private FlatTextBox NewNameTextBox;
		private Label LocationLabel;
		private FlatTextBox LocationTextBox;

		/// <summary>
		/// Fetched once in the constructor; the form only hands it on to ValidateName.
		/// </summary>
		private IMessageService messageService;
		private object identifier;
		private bool useGlobal;
		private string fileName;
		private ICompilationUnit unit;
		private bool renameFile;

		public RenameForm(string name, object identifier, ICompilationUnit unit, bool renameFile, bool bUseGlobal)
		{
			this.fileName = name;
			this.useGlobal = bUseGlobal;
			this.identifier = identifier;
			this.unit = unit;
			this.renameFile = renameFile;

			messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));

			InitializeComponent();

			// The location row is hidden in every case, so the buttons at y=71 sit where it would
			// be.
			LocationLabel.Visible = LocationTextBox.Visible = false;
			// Setting the text raises TextChanged, which enables OK when the passed name is
			// non-blank; selecting it lets typing replace it.
			NewNameTextBox.TextBox.Text = name;
			NewNameTextBox.TextBox.SelectAll();
		}

		/// <summary>
		/// After a successful OK this holds the name as ValidateName rewrote it; after Cancel it
		/// holds whatever was last typed.
		/// </summary>
		public string GetNewName()
		{
			return NewNameTextBox.TextBox.Text;
		}

		private void InitializeComponent()
		{
			this.OKButton = new Button();
			this.NewNameLabel = new Label();
			this.CancelBtn = new Button();
			this.NewNameTextBox = new FlatTextBox();
			this.LocationLabel = new Label();
			this.LocationTextBox = new FlatTextBox();
			this.SuspendLayout();
			// 
			// OKButton
			// 
			this.OKButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.OKButton.Enabled = false;
			this.OKButton.Location = new Point(178, 71);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new Size(74, 25);
			this.OKButton.TabIndex = 10;
			this.OKButton.Text = "OK";
			this.OKButton.Click += new EventHandler(this.OnOKButtonClick);
			// 
			// NewNameLabel
			// 
			this.NewNameLabel.AutoSize = true;
			this.NewNameLabel.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.NewNameLabel.Location = new Point(8, 8);
			this.NewNameLabel.Name = "NewNameLabel";
			this.NewNameLabel.Size = new Size(61, 17);
			this.NewNameLabel.TabIndex = 1;
			this.NewNameLabel.Text = "&New name:";
			// 
			// CancelBtn
			// 
			this.CancelBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.CancelBtn.DialogResult = DialogResult.Cancel;
			this.CancelBtn.Location = new Point(260, 71);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.Size = new Size(74, 25);
			this.CancelBtn.TabIndex = 11;
			this.CancelBtn.Text = "Cancel";
			this.CancelBtn.Click += new EventHandler(this.OnCancelButtonClick);
			// 
			// NewNameTextBox
			// 
			this.NewNameTextBox.BackColor = SystemColors.Window;
			this.NewNameTextBox.Location = new Point(8, 26);
			this.NewNameTextBox.Name = "NewNameTextBox";
			this.NewNameTextBox.Size = new Size(326, 22);
			this.NewNameTextBox.TabIndex = 2;
			this.NewNameTextBox.TextBox.Text = "";
			this.NewNameTextBox.TextBox.TextChanged += new EventHandler(this.OnNewNameUpdated);
			// 
			// LocationLabel
			// 
			this.LocationLabel.AutoSize = true;
			this.LocationLabel.Location = new Point(8, 55);
			this.LocationLabel.Name = "LocationLabel";
			this.LocationLabel.Size = new Size(50, 17);
			this.LocationLabel.TabIndex = 3;
			this.LocationLabel.Text = "&Location:";
			// 
			// LocationTextBox
			// 
			this.LocationTextBox.BackColor = SystemColors.Control;
			this.LocationTextBox.Location = new Point(8, 73);
			this.LocationTextBox.Name = "LocationTextBox";
			this.LocationTextBox.TextBox.ReadOnly = true;
			this.LocationTextBox.Size = new Size(326, 22);
			this.LocationTextBox.TabIndex = 4;
			this.LocationTextBox.TextBox.Text = "";
			// 
			// RenameForm
			// 
			this.AcceptButton = this.OKButton;
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new Size(344, 105);
			this.Controls.Add(this.LocationTextBox);
			this.Controls.Add(this.LocationLabel);
			this.Controls.Add(this.NewNameLabel);
			this.Controls.Add(this.NewNameTextBox);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.OKButton);
			this.Font = new Font("Tahoma", 8.25F);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MaximumSize = new Size(1280, 206);
			this.MinimizeBox = false;
			this.Name = "RenameForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Rename";
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.ResumeLayout(false);
		}

		private void OnNewNameUpdated(object sender, EventArgs e)
		{
			UpdateControlStatus();
		}

		private void OnOKButtonClick(object sender, EventArgs e)
		{
			// Any exception goes to the handled-exception service, and the dialog stays open
			// because DialogResult is never set.
			try
			{

				string strClassName = string.Empty;
				if (identifier is INamespace)
				{
					strClassName = ((INamespace)identifier).Name;
				}
				else if (identifier is IClassContent)
				{
					strClassName = ((IClassContent)identifier).Name;
				}
				string strNewValue = NewNameTextBox.TextBox.Text;
				// ValidateName may rewrite the name through the ref argument, so it is copied back
				// into the box for GetNewName to return.
				if (IdentifierValidator.ValidateName(fileName, ref strNewValue, identifier, unit, this.renameFile, "Rename", messageService, useGlobal, this, true, true) == true)
				{
					NewNameTextBox.TextBox.Text = strNewValue;
					// Setting DialogResult before closing is what makes ShowDialog report OK.
					this.DialogResult = DialogResult.OK;
					Close();
				}
				else
				{
					bool focused = NewNameTextBox.TextBox.Focused;
					// A rejected name leaves the dialog open with the text selected for retyping.
					NewNameTextBox.TextBox.SelectAll();
				}				
			}
			catch (Exception ex)
			{
				((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).HandledExceptionHandler(ex);
			}
		}

		private void OnCancelButtonClick(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Runs on each TextChanged, including the one raised by the constructor's prefill.
		/// </summary>
		private void UpdateControlStatus()
		{
			// Whitespace-only input keeps OK disabled.
			OKButton.Enabled = (NewNameTextBox.TextBox.Text.Trim().Length > 0);
		}

		/// <summary>
		/// Maps each kind of code object to a name, e.g. a method whose parent is "A.B" yields
		/// "A.B".
		/// </summary>
		internal static string GetObjectFullName(object codeObject)
		{
			string fullName = string.Empty;
			IMember member = codeObject as IMember;
			if (member != null)
			{
				// A member reports its containing type's name, not its own.
				fullName = member.Parent.FullyQualifiedName;
			}
			else if (codeObject is IClassBase || codeObject is INamespaceDeclaration)
			{
				// Classes and namespace declarations are both read through IClassContent.
				fullName = ((IClassContent)codeObject).FullyQualifiedName;
			}
			else if (codeObject is IParameter)
			{
				IParameter parameter = (IParameter)codeObject;
				// Builds the declaring type's name, the member's name and " member", e.g. type
				// "A.B" and member "Run" give "A.B.Run member".
				fullName = ((IClassContent)((IMemberChild)parameter).Parent.Parent).FullyQualifiedName + "." + ((IClassContent)((IMemberChild)parameter).Parent).Name + " member";
			}
			else if (codeObject is IComment)
			{
				IComment comment = (IComment)codeObject;
				// The unit and its project file are checked in turn before the file's full name is
				// taken.
				if (comment.Unit != null)
				{
					if (comment.Unit.ProjectFile != null)
					{
						fullName = comment.Unit.ProjectFile.FullName;
					}
				}
			}
			// Unrecognised objects, and comments without a unit or project file, pass an empty
			// string here.
			return ((AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService))).GetFullNameWithoutGlobal(fullName);
		}
	}
}

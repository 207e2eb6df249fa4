/*
 * Modal setup dialog that lets the user pick a key combination from a fixed list and bind it to a
 * command through the IDE automation object. The caller passes that object in with SetDte before
 * showing the dialog. When the dialog closes with OK (the Assign button), OnClosing attempts the
 * binding. If it fails, the close is cancelled, an error is shown, the explanatory page is
 * swapped, and the list and Assign are disabled, leaving Skip or Cancel as the way out. Only after
 * a successful binding does GetSelectedHotkey return the chosen text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using EnvDTE;
using TalreLio.GhostDoc.Gui;
using TalreLio.GhostDoc.Platform;

namespace DocComments
{
	internal class AssignHotkeyDialog : RtfPrimaryDialogTemplate
	{
		/// <summary>
		/// Static, so each constructor call overwrites it; used as the caption of both error
		/// message boxes.
		/// </summary>
		private static string title;

		/// <summary>
		/// Stays null unless closing with OK succeeded.
		/// </summary>
		private string newHotkey;
		private _DTE dte;

		#region Form controls Declarations

		private System.Windows.Forms.ComboBox c_lstHotkeys;
		private System.Windows.Forms.Button c_btnSkip;
		private System.Windows.Forms.Label c_lblDropdownDivider;
		private System.Windows.Forms.Button c_btnAssign;
		private System.Windows.Forms.Label c_lblButtonDivider;
		private System.Windows.Forms.Label c_lblHotkey;
		private System.Windows.Forms.Label c_lblHotkeyDivider;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button c_btnCancel;

		#endregion

		public AssignHotkeyDialog(bool isGuided)
		{
			title = TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName;
			
			InitializeComponent();

			// Selecting the first entry keeps SelectedIndex off -1, so indexing Items in OnClosing
			// and TryAssignHotkey is valid; DropDownList style prevents free text.
			c_lstHotkeys.SelectedIndex = 0;
			
			// Repaints the divider labels to match the panel, so they act as plain spacing between
			// the docked controls.
			c_lblButtonDivider.BackColor = ButtonPanel.BackColor;
			c_lblDropdownDivider.BackColor = ButtonPanel.BackColor;
			c_lblHotkeyDivider.BackColor = ButtonPanel.BackColor;
			c_btnCancel.Visible = isGuided;

			// InitializeComponent makes Cancel the Escape target; when that button is hidden,
			// Escape maps to Skip instead.
			if (!isGuided)
			{
				CancelButton = c_btnSkip;
			}
							
			ConnectToHelp("GhostDoc.chm",
				"Html\\Reference\\HowToAndFaq\\howToAssignAHotkey.htm", true);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			c_lstHotkeys = new ComboBox();
			c_btnSkip = new Button();
			c_lblDropdownDivider = new Label();
			c_btnAssign = new Button();
			c_btnCancel = new Button();
			c_lblButtonDivider = new Label();
			c_lblHotkey = new Label();
			c_lblHotkeyDivider = new Label();
			ButtonPanel.SuspendLayout();
			SuspendLayout();
			// 
			// ButtonPanel
			// 
			ButtonPanel.Controls.Add(c_lblHotkey);
			ButtonPanel.Controls.Add(c_lblHotkeyDivider);
			ButtonPanel.Controls.Add(c_lstHotkeys);
			ButtonPanel.Controls.Add(c_lblDropdownDivider);
			ButtonPanel.Controls.Add(c_btnAssign);
			ButtonPanel.Controls.Add(c_btnCancel);
			ButtonPanel.Controls.Add(c_lblButtonDivider);
			ButtonPanel.Controls.Add(c_btnSkip);
			ButtonPanel.Location = new Point(0, 337);
			ButtonPanel.Size = new Size(524, 35);
			// 
			// WorkspacePanel
			// 
			WorkspacePanel.Padding = new Padding(30, 20, 30, 12);
			WorkspacePanel.Size = new Size(524, 298);
			// 
			// c_lstHotkeys
			// 
			c_lstHotkeys.Dock = DockStyle.Right;
			c_lstHotkeys.DropDownStyle = ComboBoxStyle.DropDownList;
			c_lstHotkeys.Items.AddRange(new object[] {
															 "Ctrl+Shift+D",
															 "Ctrl+Shift+K",
															 "Ctrl+Shift+F1",
															 "Ctrl+Shift+F2",
															 "Ctrl+Shift+F4",
															 "Ctrl+Shift+F7",
															 "Ctrl+Shift+F8",
															 "Ctrl+Shift+0",
															 "Ctrl+Shift+3",
															 "Ctrl+Shift+4",
															 "Ctrl+Shift+5",
															 "Ctrl+Shift+6"});
			c_lstHotkeys.Location = new Point(239, 6);
			c_lstHotkeys.Name = "c_lstHotkeys";
			c_lstHotkeys.Size = new Size(121, 21);
			c_lstHotkeys.TabIndex = 0;
			// 
			// c_btnSkip
			// 
			c_btnSkip.DialogResult = DialogResult.Ignore;
			c_btnSkip.Dock = DockStyle.Right;
			c_btnSkip.Location = new Point(443, 6);
			c_btnSkip.Name = "c_btnSkip";
			c_btnSkip.Size = new Size(75, 23);
			c_btnSkip.TabIndex = 2;
			c_btnSkip.UseVisualStyleBackColor = true;
			c_btnSkip.Text = "&Skip";
			// 
			// c_lblDropdownDivider
			// 
			c_lblDropdownDivider.BackColor = Color.FromArgb(((byte)(255)), ((byte)(224)), ((byte)(192)));
			c_lblDropdownDivider.Dock = DockStyle.Right;
			c_lblDropdownDivider.Location = new Point(360, 6);
			c_lblDropdownDivider.Name = "c_lblDropdownDivider";
			c_lblDropdownDivider.Size = new Size(2, 23);
			c_lblDropdownDivider.TabIndex = 4;
			// 
			// c_btnAssign
			// 
			c_btnAssign.DialogResult = DialogResult.OK;
			c_btnAssign.Dock = DockStyle.Right;
			c_btnAssign.Location = new Point(362, 6);
			c_btnAssign.Name = "c_btnAssign";
			c_btnAssign.Size = new Size(75, 23);
			c_btnAssign.TabIndex = 1;
			c_btnAssign.UseVisualStyleBackColor = true;
			c_btnAssign.Text = "&Assign";
			// 
			// c_btnCancel
			// 
			c_btnCancel.DialogResult = DialogResult.Abort;
			c_btnCancel.Dock = DockStyle.Left;
			c_btnCancel.Location = new Point(6, 6);
			c_btnCancel.Name = "c_btnCancel";
			c_btnCancel.Size = new Size(75, 23);
			c_btnCancel.TabIndex = 1;
			c_btnCancel.UseVisualStyleBackColor = true;
			c_btnCancel.Click += new EventHandler(OnCancelButtonClick);
			c_btnCancel.Text = "Cancel";
			// 
			// c_lblButtonDivider
			// 
			c_lblButtonDivider.BackColor = Color.FromArgb(((byte)(255)), ((byte)(224)), ((byte)(192)));
			c_lblButtonDivider.Dock = DockStyle.Right;
			c_lblButtonDivider.Location = new Point(437, 6);
			c_lblButtonDivider.Name = "c_lblButtonDivider";
			c_lblButtonDivider.Size = new Size(6, 23);
			c_lblButtonDivider.TabIndex = 7;
			// 
			// c_lblHotkey
			// 
			c_lblHotkey.Dock = DockStyle.Right;
			c_lblHotkey.Location = new Point(189, 6);
			c_lblHotkey.Name = "c_lblHotkey";
			c_lblHotkey.Size = new Size(48, 23);
			c_lblHotkey.TabIndex = 8;
			c_lblHotkey.Text = "Hotkey: ";
			c_lblHotkey.TextAlign = ContentAlignment.MiddleRight;
			// 
			// c_lblHotkeyDivider
			// 
			c_lblHotkeyDivider.BackColor = Color.FromArgb(((byte)(255)), ((byte)(224)), ((byte)(192)));
			c_lblHotkeyDivider.Dock = DockStyle.Right;
			c_lblHotkeyDivider.Location = new Point(237, 6);
			c_lblHotkeyDivider.Name = "c_lblHotkeyDivider";
			c_lblHotkeyDivider.Size = new Size(2, 23);
			c_lblHotkeyDivider.TabIndex = 9;
			// 
			// AssignHotkeyDialog
			// 
			AcceptButton = c_btnAssign;
			CancelButton = c_btnCancel;
			AutoScaleBaseSize = new Size(5, 13);
			ClientSize = new Size(524, 372);
			MaximizeBox = false;
			Name = "AssignHotkeyDialog";
			StartPosition = FormStartPosition.CenterParent;
			HeaderText = "Completing Setup...";
			RtfResourceName = Resources2.AssignHotkeyDialog;
			ButtonPanel.ResumeLayout(false);
			ResumeLayout(false);
		}
		#endregion

		private void OnCancelButtonClick(object sender, EventArgs e)
		{
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// Runs base handlers first, so a cancellation made there is honoured and no binding is
			// attempted.
			base.OnClosing (e);

			if (e.Cancel)
			{
				return;
			}

			if (DialogResult == DialogResult.OK)
			{
				if (dte != null)
				{
					// A failed binding keeps the dialog open on the error page instead of closing.
					e.Cancel = !TryAssignHotkey();
				}
				else
				{
					ShowIdeErrorMessage();
					e.Cancel = true;
				}

				if (!e.Cancel)
				{
					// Recorded only after success, so GetSelectedHotkey stays null on Skip, Cancel
					// or failure.
					newHotkey = c_lstHotkeys.Items[c_lstHotkeys.SelectedIndex].ToString();
				}
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			// Places the help button right after Skip in tab order, for example 2 becomes 3.
			SetHelpButtonTabIndex(c_btnSkip.TabIndex + 1);
		}

		private void ShowIdeErrorMessage()
		{
			DialogResult result = MessageBox.Show(this,
				string.Format("The key binding could not be created automatically.{0}{0}The " + 
				"following page will guide you on how to continue.", 
					Environment.NewLine), title,
				MessageBoxButtons.OK, MessageBoxIcon.Error);
			RtfResourceName = Resources2.MissingCustomKeyboardScheme;
			c_lstHotkeys.Enabled = false;
			c_btnAssign.Enabled = false;
		}

		private void ShowErrorMessage(Exception ex)
		{
			DialogResult result = MessageBox.Show(this,
				"Unexpected error while creating the key binding:" + 
				Environment.NewLine + ex.Message,
				title, MessageBoxButtons.OK, MessageBoxIcon.Error);
			RtfResourceName = Resources2.UnexpectedError;
			c_lstHotkeys.Enabled = false;
			c_btnAssign.Enabled = false;
		}

		private bool TryAssignHotkey()
		{
			Command command = null;

			try
			{
				command = dte.Commands.Item("Tools.TalreLio.GhostDoc.DocumentThis", -1);

				string localizedScopeName = null;

				// Finds the localized name of the editor scope from an existing binding; "Text
				// Editor::Bksp" would yield "Text Editor".
				foreach (Command currCommand in dte.Commands)
				{
					string cmd = currCommand.Name;

					if (cmd == "Edit.DeleteBackwards")
					{
						object[] scopes = (object[])currCommand.Bindings;

						if (scopes.Length == 0)
						{
							throw new ApplicationException(
								"Couldn't determine " +
								"the localized name for the \"Text Editor\" keyboard scope." +
								Environment.NewLine +
								"Please report this message by sending an email to support@docs-vendor.example");
						}

						string allScopes = (string)scopes[0];

						// If "::" is missing, IndexOf returns -1 and Substring throws
						// ArgumentOutOfRangeException, which the ArgumentException handler
						// catches.
						localizedScopeName = allScopes.Substring(0,
							allScopes.IndexOf("::"));

						break;
					}
				}

				if (command != null)
				{
					if (!string.IsNullOrEmpty(localizedScopeName))
					{
						// The assigned string has the form scope::keys, for example "Text
						// Editor::Ctrl+Shift+D".
						command.Bindings = localizedScopeName + "::" +
							c_lstHotkeys.Items[c_lstHotkeys.SelectedIndex];
					}
				}
			}
			catch (System.Runtime.InteropServices.COMException cex)
			{
				// COM failures get the same IDE error page as a missing automation object. Every
				// other exception shows the unexpected-error page with its message. The specific
				// handlers must stay ahead of the general one.
				Trace.TraceError("COM exception thrown in " +
					"AssignHotkeyDialog: {0}{1}Stack trace: {2}",
					cex.Message, Environment.NewLine, cex.StackTrace);

				ShowIdeErrorMessage();

				return false;
			}
			catch (ArgumentException aex)
			{
				Trace.TraceError("ArgumentException thrown in " +
					"AssignHotkeyDialog: {0}{1}Stack trace: {2}",
					aex.Message, Environment.NewLine, aex.StackTrace);
				ShowErrorMessage(aex);

				return false;
			}
			catch (ApplicationException aex)
			{
				Trace.TraceError("ApplicationException thrown in " +
					"AssignHotkeyDialog: {0}{1}Stack trace: {2}",
					aex.Message, Environment.NewLine, aex.StackTrace);
				ShowErrorMessage(aex);

				return false;
			}
			catch (Exception ex)
			{
				Trace.TraceError("\"{0}\" exception thrown in " +
					"AssignHotkeyDialog: {1}{2}Stack trace: {3}",
					ex.GetType().ToString(), ex.Message, Environment.NewLine, ex.StackTrace);
				ShowErrorMessage(ex);

				return false;
			}

			return true;
		}

		public _DTE GetDte()
		{
			return dte;
		}

		/// <summary>
		/// Must be called before the user presses Assign; otherwise OnClosing shows the IDE error
		/// page.
		/// </summary>
		public void SetDte(_DTE value)
		{
			dte = value;
		}

		public string GetSelectedHotkey()
		{
			return newHotkey;
		}
	}
}

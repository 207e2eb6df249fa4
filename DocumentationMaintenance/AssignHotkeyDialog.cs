/*
 * Shows a setup dialog where the user picks a hotkey from a fixed list and binds it to a
 * documentation command through the EnvDTE automation object passed in via Dte. Closing with OK
 * runs the binding inside OnClosing. If Dte is unset or the binding throws, closing is cancelled,
 * a message box appears, the page text is swapped and the picker and Assign button are disabled,
 * so the user leaves through Skip or Cancel. SelectedHotkey is filled only after a successful OK
 * close, so it stays null after a skip, cancel or failure.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using EnvDTE;
using TalreLio.Core.Wrappers;
using TalreLio.GhostDoc.Gui;
using TalreLio.GhostDoc.Platform;
using System.Drawing;
namespace DocumentationMaintenance
{
    internal class AssignHotkeyDialog : RtfPrimaryDialogTemplate
    {
        /// <summary>
        /// Static, so each constructor call overwrites it; it is used as the title of both error
        /// message boxes.
        /// </summary>
        private static string captionText;
        private string selectedHotkey;
        /// <summary>
        /// Null sends an OK close to the missing-keyboard-scheme page instead of attempting a
        /// binding.
        /// </summary>
        private _DTE dte;
        private ComboBox lstHotkeys;
        private Button btnSkip;
        private Label lblDropdownDivider;
        private Button btnAssign;
        private Label lblButtonDivider;
        private Label lblHotkey;
        private Label lblHotkeyDivider;
        private IContainer components;
        private Button btnCancel;
        /// <summary>
        /// InitializeComponent makes btnCancel the Escape button, so when it is hidden Escape is
        /// remapped to Skip, which closes with DialogResult.Ignore.
        /// </summary>
        public AssignHotkeyDialog(bool showCancel)
        {
            captionText = TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName;
            InitializeComponent();
            // Preselecting the first entry means SelectedItem is set when Assign is pressed, which
            // AssignHotkey and OnClosing both read.
            lstHotkeys.SelectedIndex = 0;
            // Painting the dividers in the panel colour hides the designer's colour, so they act
            // only as spacers.
            lblButtonDivider.BackColor = ButtonPanel.BackColor;
            lblDropdownDivider.BackColor = ButtonPanel.BackColor;
            lblHotkeyDivider.BackColor = ButtonPanel.BackColor;
            btnCancel.Visible = showCancel;
            if (!showCancel)
            {
                this.CancelButton = btnSkip;
            }
            base.ConnectToHelp("GhostDoc.chm", "Html\\Reference\\HowToAndFaq\\howToAssignAHotkey.htm", true);
        }
        /// <summary>
        /// Right-docked controls are laid out from the last added inward: Skip sits at x=443, its
        /// divider at 437, Assign at 362, a divider at 360, the list at 239, a divider at 237 and
        /// the label at 189.
        /// </summary>
        private void InitializeComponent()
        {
            lstHotkeys = new ComboBox();
            btnSkip = new Button();
            lblDropdownDivider = new Label();
            btnAssign = new Button();
            btnCancel = new Button();
            lblButtonDivider = new Label();
            lblHotkey = new Label();
            lblHotkeyDivider = new Label();
            ButtonPanel.SuspendLayout();
            this.SuspendLayout();
            ButtonPanel.Controls.Add(lblHotkey);
            ButtonPanel.Controls.Add(lblHotkeyDivider);
            ButtonPanel.Controls.Add(lstHotkeys);
            ButtonPanel.Controls.Add(lblDropdownDivider);
            ButtonPanel.Controls.Add(btnAssign);
            ButtonPanel.Controls.Add(btnCancel);
            ButtonPanel.Controls.Add(lblButtonDivider);
            ButtonPanel.Controls.Add(btnSkip);
            ButtonPanel.Location = new System.Drawing.Point(0, 337);
            ButtonPanel.Size = new System.Drawing.Size(524, 35);
            WorkspacePanel.Padding = new Padding(30, 20, 30, 12);
            WorkspacePanel.Size = new System.Drawing.Size(524, 298);
            lstHotkeys.Dock = DockStyle.Right;
            lstHotkeys.DropDownStyle = ComboBoxStyle.DropDownList;
            lstHotkeys.Items.AddRange(new object[]
            {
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
                "Ctrl+Shift+6"
            });
            lstHotkeys.Location = new System.Drawing.Point(239, 6);
            lstHotkeys.Name = "c_lstHotkeys";
            lstHotkeys.Size = new System.Drawing.Size(121, 21);
            lstHotkeys.TabIndex = 0;
            btnSkip.DialogResult = DialogResult.Ignore;
            btnSkip.Dock = DockStyle.Right;
            btnSkip.Location = new System.Drawing.Point(443, 6);
            btnSkip.Name = "c_btnSkip";
            btnSkip.Size = new System.Drawing.Size(75, 23);
            btnSkip.TabIndex = 2;
            btnSkip.UseVisualStyleBackColor = true;
            btnSkip.Text = "&Skip";
            lblDropdownDivider.BackColor = Color.FromArgb(255, 224, 192);
            lblDropdownDivider.Dock = DockStyle.Right;
            lblDropdownDivider.Location = new System.Drawing.Point(360, 6);
            lblDropdownDivider.Name = "c_lblDropdownDivider";
            lblDropdownDivider.Size = new System.Drawing.Size(2, 23);
            lblDropdownDivider.TabIndex = 4;
            btnAssign.DialogResult = DialogResult.OK;
            btnAssign.Dock = DockStyle.Right;
            btnAssign.Location = new System.Drawing.Point(362, 6);
            btnAssign.Name = "c_btnAssign";
            btnAssign.Size = new System.Drawing.Size(75, 23);
            btnAssign.TabIndex = 1;
            btnAssign.UseVisualStyleBackColor = true;
            btnAssign.Text = "&Assign";
            btnCancel.DialogResult = DialogResult.Abort;
            btnCancel.Dock = DockStyle.Left;
            btnCancel.Location = new System.Drawing.Point(6, 6);
            btnCancel.Name = "c_btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 1;
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(OnCancelClick);
            btnCancel.Text = "Cancel";
            lblButtonDivider.BackColor = Color.FromArgb(255, 224, 192);
            lblButtonDivider.Dock = DockStyle.Right;
            lblButtonDivider.Location = new System.Drawing.Point(437, 6);
            lblButtonDivider.Name = "c_lblButtonDivider";
            lblButtonDivider.Size = new System.Drawing.Size(6, 23);
            lblButtonDivider.TabIndex = 7;
            lblHotkey.Dock = DockStyle.Right;
            lblHotkey.Location = new System.Drawing.Point(189, 6);
            lblHotkey.Name = "c_lblHotkey";
            lblHotkey.Size = new System.Drawing.Size(48, 23);
            lblHotkey.TabIndex = 8;
            lblHotkey.Text = "Hotkey: ";
            lblHotkey.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            lblHotkeyDivider.BackColor = Color.FromArgb(255, 224, 192);
            lblHotkeyDivider.Dock = DockStyle.Right;
            lblHotkeyDivider.Location = new System.Drawing.Point(237, 6);
            lblHotkeyDivider.Name = "c_lblHotkeyDivider";
            lblHotkeyDivider.Size = new System.Drawing.Size(2, 23);
            lblHotkeyDivider.TabIndex = 9;
            this.AcceptButton = btnAssign;
            this.CancelButton = btnCancel;
            AutoScaleBaseSizeSetter.SetAutoScaleBaseSize(this, new System.Drawing.Size(5, 13));
            this.ClientSize = new System.Drawing.Size(524, 372);
            this.StartPosition = FormStartPosition.CenterParent;
            this.AutoScroll = false;
            base.HeaderText = "Completing Setup...";
            this.Name = "AssignHotkeyDialog";
            base.RtfResourceName = UiResources.AssignHotkeyDialog;
            ButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        /// <summary>
        /// The Abort result skips the OK branch in OnClosing, so no binding is attempted.
        /// </summary>
        private void OnCancelClick(object sender, EventArgs e)
        {
            this.Close();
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
        /// <summary>
        /// Base handlers run first and may cancel. Only an OK result triggers the binding.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (e.Cancel)
            {
                return;
            }
            if (this.DialogResult == DialogResult.OK)
            {
                if (dte != null)
                {
                    // A false result keeps the dialog open; AssignHotkey's error helpers have
                    // already changed the page and controls.
                    e.Cancel = !AssignHotkey();
                }
                else
                {
                    ShowMissingKeyboardScheme();
                    e.Cancel = true;
                }
                if (!e.Cancel)
                {
                    // Recorded only once the close will go ahead.
                    selectedHotkey = lstHotkeys.SelectedItem.ToString();
                }
            }
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Places the help button right after Skip in tab order, at index 3.
            base.SetHelpButtonTabIndex(btnSkip.TabIndex + 1);
        }
        /// <summary>
        /// Used both when Dte is missing and on COM failures. Disabling Assign stops the user from
        /// retrying OK on a page that now shows guidance.
        /// </summary>
        private void ShowMissingKeyboardScheme()
        {
            MessageBox.Show(this, string.Concat("The key binding could not be created automatically.", Environment.NewLine, Environment.NewLine, "The following page will guide you on how to continue."), captionText, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            base.RtfResourceName = UiResources.MissingCustomKeyboardScheme;
            lstHotkeys.Enabled = false;
            btnAssign.Enabled = false;
        }
        private void ShowUnexpectedError(Exception error)
        {
            MessageBox.Show(this, string.Concat("Unexpected error while creating the key binding:", Environment.NewLine, error.Message), captionText, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            base.RtfResourceName = UiResources.UnexpectedError;
            lstHotkeys.Enabled = false;
            btnAssign.Enabled = false;
        }
        /// <summary>
        /// Looks up the command by name and reads the localized editor scope from the first binding
        /// of Edit.DeleteBackwards. For example, "Text Editor::Bksp" yields "Text Editor", and the
        /// command then gets "Text Editor::Ctrl+Shift+D". Returns false only when an exception is
        /// caught.
        /// </summary>
        private bool AssignHotkey()
        {
            Command command = null;
            try
            {
                command = DTEWrapper.GetCommands(dte).Item("Tools.TalreLio.GhostDoc.DocumentThis", -1);
                string scope = null;
                System.Collections.IEnumerator enumerator = DTEWrapper.GetCommands(dte).GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        Command candidate = (Command)enumerator.Current;
                        if (string.Equals(candidate.Name, "Edit.DeleteBackwards"))
                        {
                            object[] bindings = (object[])candidate.Bindings;
                            // An empty binding list leaves no scope to read. The
                            // ApplicationException thrown here is reported through
                            // ShowUnexpectedError.
                            if (bindings.Length == 0)
                            {
                                throw new ApplicationException(string.Concat("Couldn't determine the localized name for the \"Text Editor\" keyboard scope.", Environment.NewLine, "Please report this message by sending an email to support@docs-vendor.example"));
                            }
                            string binding = (string)bindings[0];
                            // A binding without "::" makes IndexOf return -1. Substring then
                            // throws ArgumentOutOfRangeException, which the ArgumentException
                            // handler catches.
                            scope = binding.Substring(0, binding.IndexOf("::"));
                            break;
                        }
                    }
                }
                finally
                {
                    // Disposes the enumerator as a foreach would, even when the loop breaks or
                    // throws.
                    System.IDisposable disposable = enumerator as System.IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
                if ((object)command != null)
                {
                    if (!string.IsNullOrEmpty(scope))
                    {
                        command.Bindings = string.Concat(scope, "::", lstHotkeys.SelectedItem.ToString());
                    }
                }
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // COM failures are treated as a missing keyboard scheme. Every other caught
                // exception goes to the unexpected-error page.
                ErrorTracer.Write("COM exception thrown in AssignHotkeyDialog: {0}{1}Stack trace: {2}", new object[]
                {
                    ex.Message,
                    Environment.NewLine,
                    ex.StackTrace
                });
                ShowMissingKeyboardScheme();
                return false;
            }
            catch (System.ArgumentException ex)
            {
                ErrorTracer.Write("ArgumentException thrown in AssignHotkeyDialog: {0}{1}Stack trace: {2}", new object[]
                {
                    ex.Message,
                    Environment.NewLine,
                    ex.StackTrace
                });
                ShowUnexpectedError(ex);
                return false;
            }
            catch (System.ApplicationException ex)
            {
                ErrorTracer.Write("ApplicationException thrown in AssignHotkeyDialog: {0}{1}Stack trace: {2}", new object[]
                {
                    ex.Message,
                    Environment.NewLine,
                    ex.StackTrace
                });
                ShowUnexpectedError(ex);
                return false;
            }
            catch (System.Exception ex)
            {
                // The catch-all runs only after the more specific handlers above, so it logs the
                // exception's type name to tell cases apart.
                ErrorTracer.Write("\"{0}\" exception thrown in AssignHotkeyDialog: {1}{2}Stack trace: {3}", new object[]
                {
                    ex.GetType().Name,
                    ex.Message,
                    Environment.NewLine,
                    ex.StackTrace
                });
                ShowUnexpectedError(ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Must be set before the dialog closes with OK; otherwise the assignment is not attempted.
        /// </summary>
        public _DTE Dte
        {
            get
            {
                return dte;
            }
            set
            {
                dte = value;
            }
        }
        public string SelectedHotkey
        {
            get
            {
                return selectedHotkey;
            }
        }
    }
}

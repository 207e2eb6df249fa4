using System;
using System.ComponentModel;
using System.Windows.Forms;
using EnvDTE;
using TalreLio.Core.Wrappers;
using TalreLio.GhostDoc.Gui;
using TalreLio.GhostDoc.Platform;
namespace DocumentationMaintenance
{
    /// <summary>
    /// Setup step that binds the selected hotkey to the document-this command in the text-editor
    /// keyboard scope. SelectedHotkey stays null unless an Assign succeeds.
    /// </summary>
    internal class AssignHotkeyDialog : RtfPrimaryDialogTemplate
    {
        /// <summary>
        /// Static, so every open instance shares the caption last set by a constructor.
        /// </summary>
        private static string captionText;
        private string selectedHotkey;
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
        public AssignHotkeyDialog(bool showCancel)
        {
            captionText = TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName;
            InitializeComponent();
            // Preselects the first entry so Assign always has an item to bind.
            InstanceHolder1364.SetSelectedIndex(lstHotkeys, 0);
            // Painting the dividers in the panel colour turns them into plain spacers, replacing
            // the designer's visible colour.
            SingletonHolder0592.SetBackColor(lblButtonDivider, SingletonHolder1232.GetBackColor(ButtonPanel));
            SingletonHolder0592.SetBackColor(lblDropdownDivider, SingletonHolder1232.GetBackColor(ButtonPanel));
            SingletonHolder0592.SetBackColor(lblHotkeyDivider, SingletonHolder1232.GetBackColor(ButtonPanel));
            SelfHolder001.SetVisible(btnCancel, showCancel);
            // Without a Cancel button, Escape falls back to Skip.
            if (!showCancel)
            {
                DefaultButtonSetter.SetCancelButton(this, btnSkip);
            }
            base.ConnectToHelp("GhostDoc.chm", "Html\\Reference\\HowToAndFaq\\howToAssignAHotkey.htm", true);
        }
        private void InitializeComponent()
        {
            lstHotkeys = SingletonHolder072.CreateComboBox();
            btnSkip = Marker076.CreateButton();
            lblDropdownDivider = ValueHolder09.CreateLabel();
            btnAssign = Marker076.CreateButton();
            btnCancel = Marker076.CreateButton();
            lblButtonDivider = ValueHolder09.CreateLabel();
            lblHotkey = ValueHolder09.CreateLabel();
            lblHotkeyDivider = ValueHolder09.CreateLabel();
            SingletonHolder1145.SuspendControlLayout(ButtonPanel);
            SingletonHolder1145.SuspendFormLayout(this);
            InstanceHolder96.Add(SelfHolder016.GetControls(ButtonPanel), lblHotkey);
            InstanceHolder96.Add(SelfHolder016.GetControls(ButtonPanel), lblHotkeyDivider);
            InstanceHolder96.Add(SelfHolder016.GetControls(ButtonPanel), lstHotkeys);
            InstanceHolder96.Add(SelfHolder016.GetControls(ButtonPanel), lblDropdownDivider);
            InstanceHolder96.Add(SelfHolder016.GetControls(ButtonPanel), btnAssign);
            InstanceHolder96.Add(SelfHolder016.GetControls(ButtonPanel), btnCancel);
            InstanceHolder96.Add(SelfHolder016.GetControls(ButtonPanel), lblButtonDivider);
            InstanceHolder96.Add(SelfHolder016.GetControls(ButtonPanel), btnSkip);
            Marker010.SetLocation(ButtonPanel, new System.Drawing.Point(0, 337));
            SingletonHolder048.SetSize(ButtonPanel, new System.Drawing.Size(524, 35));
            SingletonHolder1375.SetPadding(WorkspacePanel, new Padding(30, 20, 30, 12));
            SingletonHolder048.SetSize(WorkspacePanel, new System.Drawing.Size(524, 298));
            InstanceHolder0264.SetDock(lstHotkeys, DockStyle.Right);
            Singleton137.SetDropDownStyle(lstHotkeys, ComboBoxStyle.DropDownList);
            SingletonHolder0913.AddRange(ComboBoxItemsAccessor.GetItems(lstHotkeys), new object[]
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
            Marker010.SetLocation(lstHotkeys, new System.Drawing.Point(239, 6));
            NameSetter.SetName(lstHotkeys, "c_lstHotkeys");
            SingletonHolder048.SetSize(lstHotkeys, new System.Drawing.Size(121, 21));
            GlyphMarker85.SetTabIndex(lstHotkeys, 0);
            SearchIndex.SetDialogResult(btnSkip, DialogResult.Ignore);
            InstanceHolder0264.SetDock(btnSkip, DockStyle.Right);
            Marker010.SetLocation(btnSkip, new System.Drawing.Point(443, 6));
            NameSetter.SetName(btnSkip, "c_btnSkip");
            SingletonHolder048.SetSize(btnSkip, new System.Drawing.Size(75, 23));
            GlyphMarker85.SetTabIndex(btnSkip, 2);
            SingletonHolder095.SetUseVisualStyleBackColor(btnSkip, true);
            SingletonHolder1453.SetText(btnSkip, "&Skip");
            SingletonHolder0592.SetBackColor(lblDropdownDivider, ColorFactory.FromRgb(255, 224, 192));
            InstanceHolder0264.SetDock(lblDropdownDivider, DockStyle.Right);
            Marker010.SetLocation(lblDropdownDivider, new System.Drawing.Point(360, 6));
            NameSetter.SetName(lblDropdownDivider, "c_lblDropdownDivider");
            SingletonHolder048.SetSize(lblDropdownDivider, new System.Drawing.Size(2, 23));
            GlyphMarker85.SetTabIndex(lblDropdownDivider, 4);
            SearchIndex.SetDialogResult(btnAssign, DialogResult.OK);
            InstanceHolder0264.SetDock(btnAssign, DockStyle.Right);
            Marker010.SetLocation(btnAssign, new System.Drawing.Point(362, 6));
            NameSetter.SetName(btnAssign, "c_btnAssign");
            SingletonHolder048.SetSize(btnAssign, new System.Drawing.Size(75, 23));
            GlyphMarker85.SetTabIndex(btnAssign, 1);
            SingletonHolder095.SetUseVisualStyleBackColor(btnAssign, true);
            SingletonHolder1453.SetText(btnAssign, "&Assign");
            SearchIndex.SetDialogResult(btnCancel, DialogResult.Abort);
            InstanceHolder0264.SetDock(btnCancel, DockStyle.Left);
            Marker010.SetLocation(btnCancel, new System.Drawing.Point(6, 6));
            NameSetter.SetName(btnCancel, "c_btnCancel");
            SingletonHolder048.SetSize(btnCancel, new System.Drawing.Size(75, 23));
            GlyphMarker85.SetTabIndex(btnCancel, 1);
            SingletonHolder095.SetUseVisualStyleBackColor(btnCancel, true);
            InstanceHolder0643.AddClick(btnCancel, new EventHandler(OnCancelClick));
            SingletonHolder1453.SetText(btnCancel, "Cancel");
            SingletonHolder0592.SetBackColor(lblButtonDivider, ColorFactory.FromRgb(255, 224, 192));
            InstanceHolder0264.SetDock(lblButtonDivider, DockStyle.Right);
            Marker010.SetLocation(lblButtonDivider, new System.Drawing.Point(437, 6));
            NameSetter.SetName(lblButtonDivider, "c_lblButtonDivider");
            SingletonHolder048.SetSize(lblButtonDivider, new System.Drawing.Size(6, 23));
            GlyphMarker85.SetTabIndex(lblButtonDivider, 7);
            InstanceHolder0264.SetDock(lblHotkey, DockStyle.Right);
            Marker010.SetLocation(lblHotkey, new System.Drawing.Point(189, 6));
            NameSetter.SetName(lblHotkey, "c_lblHotkey");
            SingletonHolder048.SetSize(lblHotkey, new System.Drawing.Size(48, 23));
            GlyphMarker85.SetTabIndex(lblHotkey, 8);
            SingletonHolder1453.SetText(lblHotkey, "Hotkey: ");
            AlignmentSetter.SetTextAlign(lblHotkey, System.Drawing.ContentAlignment.MiddleRight);
            SingletonHolder0592.SetBackColor(lblHotkeyDivider, ColorFactory.FromRgb(255, 224, 192));
            InstanceHolder0264.SetDock(lblHotkeyDivider, DockStyle.Right);
            Marker010.SetLocation(lblHotkeyDivider, new System.Drawing.Point(237, 6));
            NameSetter.SetName(lblHotkeyDivider, "c_lblHotkeyDivider");
            SingletonHolder048.SetSize(lblHotkeyDivider, new System.Drawing.Size(2, 23));
            GlyphMarker85.SetTabIndex(lblHotkeyDivider, 9);
            SingletonHolder033.SetAcceptButton(this, btnAssign);
            DefaultButtonSetter.SetCancelButton(this, btnCancel);
            LockManager.SetAutoScaleBaseSize(this, new System.Drawing.Size(5, 13));
            SingletonHolder0553.SetClientSize(this, new System.Drawing.Size(524, 372));
            SingletonHolder0704.SetStartPosition(this, FormStartPosition.CenterParent);
            global::AutoScrollSetter.Set(this, false);
            base.HeaderText = "Completing Setup...";
            NameSetter.SetFormName(this, "AssignHotkeyDialog");
            base.RtfResourceName = UiResources.AssignHotkeyDialog;
            AutoScrollSetter.ResumeControlLayout(ButtonPanel, false);
            AutoScrollSetter.ResumeFormLayout(this, false);
        }
        private void OnCancelClick(object sender, EventArgs e)
        {
            InstanceHolder1173.Close(this);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    ObjectDisposer.Dispose(components);
                }
            }
            base.Dispose(disposing);
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // Respects a cancel already set by the base class or other handlers.
            if (InstanceHolder0174.GetCancel(e))
            {
                return;
            }
            // Only Assign (OK) tries to bind. Skip and Cancel close without binding.
            if (SelfInstanceHolder076.GetDialogResult(this) == DialogResult.OK)
            {
                if (dte != null)
                {
                    // A failed binding keeps the dialog open so the user sees the help page it
                    // switched to.
                    SingletonHolder0073.SetCancel(e, !AssignHotkey());
                }
                else
                {
                    // Without a DTE no binding is possible, so the help page is shown instead of
                    // closing.
                    ShowMissingKeyboardScheme();
                    SingletonHolder0073.SetCancel(e, true);
                }
                // Stored only when closing goes ahead, so a failure leaves SelectedHotkey
                // unchanged.
                if (!InstanceHolder0174.GetCancel(e))
                {
                    selectedHotkey = InstanceHolder0463.ToText(ComboBoxSelectedItemGetter.GetSelectedItem(lstHotkeys));
                }
            }
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Places the help button right after Skip in tab order.
            base.SetHelpButtonTabIndex(SingletonHolder0910.GetTabIndex(btnSkip) + 1);
        }
        private void ShowMissingKeyboardScheme()
        {
            ValueHolder21.Show(this, Marker053.Concat("The key binding could not be created automatically.", SingletonHolder1144.GetNewLine(), SingletonHolder1144.GetNewLine(), "The following page will guide you on how to continue."), captionText, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            // Disabling the list and Assign leaves only Skip or Cancel once the guidance page is
            // shown.
            base.RtfResourceName = UiResources.MissingCustomKeyboardScheme;
            SingletonHolder51.SetEnabled(lstHotkeys, false);
            SingletonHolder51.SetEnabled(btnAssign, false);
        }
        private void ShowUnexpectedError(Exception error)
        {
            ValueHolder21.Show(this, SelfHolder002.Concat("Unexpected error while creating the key binding:", SingletonHolder1144.GetNewLine(), SingletonHolder0653.GetMessage(error)), captionText, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            base.RtfResourceName = UiResources.UnexpectedError;
            SingletonHolder51.SetEnabled(lstHotkeys, false);
            SingletonHolder51.SetEnabled(btnAssign, false);
        }
        private bool AssignHotkey()
        {
            Command command = null;
            try
            {
                command = OptionGroup14.Item(DTEWrapper.GetCommands(dte), "Tools.TalreLio.GhostDoc.DocumentThis", -1);
                string scope = null;
                System.Collections.IEnumerator enumerator = SingletonHolder0223.GetEnumerator(DTEWrapper.GetCommands(dte));
                try
                {
                    while (InstanceHolder081.MoveNext(enumerator))
                    {
                        Command candidate = (Command)InstanceHolder482.GetCurrent(enumerator);
                        // The scope name is localized, so it is read from an existing editor
                        // binding. A binding like "Text Editor::Bkspce" yields the scope "Text
                        // Editor".
                        if (HarborPulley.Equals2(SingletonHolder0332.GetName(candidate), "Edit.DeleteBackwards"))
                        {
                            object[] bindings = (object[])SingletonHolder0944.GetBindings(candidate);
                            if (bindings.Length == 0)
                            {
                                throw GlyphMarker108.Create(SelfHolder002.Concat("Couldn't determine the localized name for the \"Text Editor\" keyboard scope.", SingletonHolder1144.GetNewLine(), "Please report this message by sending an email to support@docs-vendor.example"));
                            }
                            string binding = (string)bindings[0];
                            scope = StringSlicer.Slice(binding, 0, StringIndexFinder.IndexOf2(binding, "::"));
                            break;
                        }
                    }
                }
                finally
                {
                    // Disposes the enumerator as a foreach loop would.
                    System.IDisposable disposable = enumerator as System.IDisposable;
                    if (disposable != null)
                    {
                        ObjectDisposer.Dispose(disposable);
                    }
                }
                // When the command or the scope is not found, nothing is bound and the method
                // still returns true.
                if ((object)command != null)
                {
                    if (!InstanceHolder025.IsNullOrEmpty(scope))
                    {
                        SingletonHolder0403.SetBindings(command, SelfHolder002.Concat(scope, "::", InstanceHolder0463.ToText(ComboBoxSelectedItemGetter.GetSelectedItem(lstHotkeys))));
                    }
                }
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                ValueHolder07.Write("COM exception thrown in AssignHotkeyDialog: {0}{1}Stack trace: {2}", new object[]
                {
                    SingletonHolder0653.GetMessage(ex),
                    SingletonHolder1144.GetNewLine(),
                    SelfInstanceHolder133.GetStackTrace(ex)
                });
                ShowMissingKeyboardScheme();
                return false;
            }
            catch (System.ArgumentException ex)
            {
                ValueHolder07.Write("ArgumentException thrown in AssignHotkeyDialog: {0}{1}Stack trace: {2}", new object[]
                {
                    SingletonHolder0653.GetMessage(ex),
                    SingletonHolder1144.GetNewLine(),
                    SelfInstanceHolder133.GetStackTrace(ex)
                });
                ShowUnexpectedError(ex);
                return false;
            }
            catch (System.ApplicationException ex)
            {
                ValueHolder07.Write("ApplicationException thrown in AssignHotkeyDialog: {0}{1}Stack trace: {2}", new object[]
                {
                    SingletonHolder0653.GetMessage(ex),
                    SingletonHolder1144.GetNewLine(),
                    SelfInstanceHolder133.GetStackTrace(ex)
                });
                ShowUnexpectedError(ex);
                return false;
            }
            catch (System.Exception ex)
            {
                ValueHolder07.Write("\"{0}\" exception thrown in AssignHotkeyDialog: {1}{2}Stack trace: {3}", new object[]
                {
                    InstanceHolder1382.GetName(SingletonHolder552.GetTypeOf(ex)),
                    SingletonHolder0653.GetMessage(ex),
                    SingletonHolder1144.GetNewLine(),
                    SelfInstanceHolder133.GetStackTrace(ex)
                });
                ShowUnexpectedError(ex);
                return false;
            }
            return true;
        }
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

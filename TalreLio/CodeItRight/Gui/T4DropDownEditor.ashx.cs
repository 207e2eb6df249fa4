/*
 * A user control for editing T4 template text in a syntax-highlighting editor. It runs inside a
 * drop-down when an editor service is supplied, and in its own form otherwise. The constructor
 * picks a C# or VB grammar by scanning the template directive, then loads the text. OK and
 * Validate both pass the text to the registered transformation service and show any compiler
 * errors in a dialog. OK then sets the saved flag and closes the host, after which callers read
 * IsSaved and GetContent.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Windows.Forms;

using TalreLio.Core;
using TalreLio.Core.Services;
using System.Drawing;
using System.Windows.Forms.Design;
using ActiproSoftware.SyntaxEditor;
using TalreLio.CodeObjectModel.Reflection;
using System.Text.RegularExpressions;

namespace TalreLio.CodeItRight.Gui
{
    public sealed class T4DropDownEditor : UserControl
    {
        #region Fields

        private const string c_TemplateCompilationSuccessMessage = "Template was compiled successfully.";
        private const string c_TemplateCompilationFailureMessage = "Template compilation failed: ";
        private const string c_RestoreDefaultWarningMessage = "You will lose your template changes if you restore default template.\n\nDo you want to proceed?";
        /// <summary>
        /// Windows key-down message code, compared in ProcessKeyPreview.
        /// </summary>
        private const int WM_KEYDOWN = 0x100;

        private IWindowsFormsEditorService _editorService;
        private string _defaultTemplate;
        /// <summary>
        /// Becomes true only when OK passes validation; Cancel and Escape leave it false.
        /// </summary>
        private bool _isSaved;

        private System.ComponentModel.IContainer components;
        private ActiproSoftware.SyntaxEditor.SyntaxEditor syntaxEditor;
        private Infragistics.Win.Misc.UltraButton saveBtn;
        private Infragistics.Win.Misc.UltraButton restoreBtn;
        private Infragistics.Win.Misc.UltraButton cancelBtn;
        private Infragistics.Win.Misc.UltraButton validateBtn;

        #endregion Fields

        #region Constructors

        public T4DropDownEditor(IWindowsFormsEditorService service, string templateText, string defaultTemplate)
        {
            _editorService = service;
            _defaultTemplate = defaultTemplate;
            InitializeComponent();
            string templateFile = "ActiproSoftware.T4CSharp.xml";
            // Matches any line that is a template directive whose language attribute starts with
            // VB, ignoring case; for example <#@ template language="VBv3.5" #> selects the VB
            // grammar, and any other text keeps C#.
            Regex regVB = new Regex(@"^\s*<#@\s*template\s+.*language\s*=\s*""VB\S*"".*$", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            if (regVB.IsMatch(templateText))
                templateFile = "ActiproSoftware.T4VBDotNet.xml";
            syntaxEditor.Font = new Font("Courier New", 9f, FontStyle.Regular);
            syntaxEditor.LineNumberMarginFont = new Font("Courier New", 9f, FontStyle.Regular);
            syntaxEditor.SelectionMarginWidth = 15;
            // The grammar file is read from the Languages folder under the installed application
            // path.
            syntaxEditor.Document.LoadLanguageFromXml(Path.Combine(Path.Combine(FileUtilityService.InstalledAppPath, "Languages"), templateFile), 0);
            syntaxEditor.Text = templateText;

            // With no editor service the control sits in a standalone form, so it takes a larger
            // size than the designer's 604x458.
            if (service == null)
            {
                Size = new Size(926, 376);
            }

            // Reset is hidden when there is no non-blank default; restoreBtn_Click checks the same
            // condition again.
            if (defaultTemplate == null || defaultTemplate.Trim().Length == 0)
                restoreBtn.Visible = false;
        }
        #endregion Constructors

        #region Methods

        public bool IsSaved()
        {
            return _isSaved;
        }

        public string GetContent()
        {
            // Text is returned with line ends converted to LineEndStyle.NewLine, and an empty
            // string is returned when there is no document.
            if (syntaxEditor.Document != null)
                return syntaxEditor.Document.ToString(LineEndStyle.NewLine);

            return String.Empty;
        }

        private void saveBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // On failure the errors are shown and the method returns, so the editor stays open
                // and _isSaved stays false.
                ValidateTemplate();
            }
            catch (Exception exc)
            {
                DisplayError(exc);
                return;
            }

            _isSaved = true;
            if (_editorService != null)
                _editorService.CloseDropDown();
            else
            {
                // In the standalone form, DialogResult.OK tells the form's caller that the edit
                // was accepted.
                FindForm().DialogResult = DialogResult.OK;
                FindForm().Close();
            }
        }

        private void restoreBtn_Click(object sender, EventArgs e)
        {
            Form f = FindForm();
            
            // Only an explicit Yes replaces the text; No and Cancel both keep the user's edits.
            if (CommonMessageBox.Show(f, c_RestoreDefaultWarningMessage, TalreLio.Core.Constants.ApplicationShortName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // user wants to proceed
                if (_defaultTemplate != null)
                {
                    if (_defaultTemplate.Trim().Length > 0)
                        syntaxEditor.Text = _defaultTemplate;
                }
            }
        }

        private void cancelBtn_Click(object sender, EventArgs e)
        {
            if (_editorService != null)
                _editorService.CloseDropDown();
            else
                FindForm().Close();
        }

        protected override bool ProcessKeyPreview(ref Message msg)
        {
            // Escape is routed through the Cancel button so it closes the same way in both hosts;
            // returning true stops further handling of the key.
            if (msg.Msg == WM_KEYDOWN)
            {
                if ((int)msg.WParam == (int)Keys.Escape)
                {
                    cancelBtn.PerformClick();
                    return true;
                }
            }

            return base.ProcessKeyPreview (ref msg);
        }

        private void validateBtn_Click(object sender, EventArgs e)
        {
            try
            {
                ValidateTemplate();
                DialogResult result = CommonMessageBox.Show(FindForm(), c_TemplateCompilationSuccessMessage, TalreLio.Core.Constants.ApplicationShortName,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception exc)
            {
                DisplayError(exc);
            }
        }

        private void ValidateTemplate()
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // When no transformation service is registered, nothing is checked and validation
                // counts as passed.
                if (ServiceManager.Services.GetService(typeof(IT4TransformationService)) is IT4TransformationService svc)
                    svc.ValidateTemplate(GetContent());
            }
            finally
            {
                // The finally block restores the cursor even when validation throws.
                Cursor.Current = Cursors.Default;
            }
        }

        private void DisplayError(Exception ex)
        {
            CompilerErrorCollection errors = null;
            // Only T4Exception carries compiler errors; for any other exception the dialog
            // receives null.
            if (ex is T4Exception t4)
                errors = t4.T4Errors;

            using (T4ErrorMessageBox dlg = new T4ErrorMessageBox(errors))
            {
                DialogResult result = dlg.ShowDialog(FindForm());
            }
        }

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Frees the designer-created components before the base class disposes the
                // controls.
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Designer layout; the Name values given to the controls here differ from the field names.
        /// </summary>
        private void InitializeComponent()
        {
            var document1 = new ActiproSoftware.SyntaxEditor.Document();
            this.syntaxEditor = new ActiproSoftware.SyntaxEditor.SyntaxEditor();
            this.saveBtn = new Infragistics.Win.Misc.UltraButton();
            this.restoreBtn = new Infragistics.Win.Misc.UltraButton();
            this.cancelBtn = new Infragistics.Win.Misc.UltraButton();
            this.validateBtn = new Infragistics.Win.Misc.UltraButton();
            this.SuspendLayout();
            // 
            // syntaxEditor
            // 
            this.syntaxEditor.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.syntaxEditor.Document = document1;
            this.syntaxEditor.LineNumberMarginVisible = true;
            this.syntaxEditor.Location = new System.Drawing.Point(4, 4);
            this.syntaxEditor.Name = "T4SyntaxEditor";
            this.syntaxEditor.Size = new System.Drawing.Size(596, 403);
            this.syntaxEditor.SplitType = ActiproSoftware.SyntaxEditor.SyntaxEditorSplitType.None;
            this.syntaxEditor.TabIndex = 1;
            // 
            // saveBtn
            // 
            this.saveBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.saveBtn.BackColorInternal = System.Drawing.SystemColors.Control;
            this.saveBtn.DialogResult = System.Windows.Forms.DialogResult.None;
            this.saveBtn.Location = new System.Drawing.Point(452, 422);
            this.saveBtn.Name = "SaveButton";
            this.saveBtn.Size = new System.Drawing.Size(72, 25);
            this.saveBtn.TabIndex = 2;
            this.saveBtn.Text = "OK";
            this.saveBtn.Click += new System.EventHandler(this.saveBtn_Click);
            // 
            // restoreBtn
            // 
            this.restoreBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.restoreBtn.BackColorInternal = System.Drawing.SystemColors.Control;
            this.restoreBtn.Location = new System.Drawing.Point(5, 422);
            this.restoreBtn.Name = "DefaultButton";
            this.restoreBtn.Size = new System.Drawing.Size(115, 25);
            this.restoreBtn.TabIndex = 4;
            this.restoreBtn.Text = "&Reset to default";
            this.restoreBtn.Click += new System.EventHandler(this.restoreBtn_Click);
            // 
            // cancelBtn
            // 
            this.cancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelBtn.BackColorInternal = System.Drawing.SystemColors.Control;
            this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelBtn.Location = new System.Drawing.Point(528, 422);
            this.cancelBtn.Name = "CanclButton";
            this.cancelBtn.Size = new System.Drawing.Size(72, 25);
            this.cancelBtn.TabIndex = 3;
            this.cancelBtn.Text = "Cancel";
            this.cancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
            // 
            // validateBtn
            // 
            this.validateBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.validateBtn.BackColorInternal = System.Drawing.SystemColors.Control;
            this.validateBtn.DialogResult = System.Windows.Forms.DialogResult.None;
            this.validateBtn.Location = new System.Drawing.Point(364, 422);
            this.validateBtn.Name = "ValidateButton";
            this.validateBtn.Size = new System.Drawing.Size(72, 25);
            this.validateBtn.TabIndex = 5;
            this.validateBtn.Text = "&Validate";
            this.validateBtn.Click += new System.EventHandler(this.validateBtn_Click);
            // 
            // T4DropDownEditor
            // 
            this.Controls.Add(this.validateBtn);
            this.Controls.Add(this.saveBtn);
            this.Controls.Add(this.restoreBtn);
            this.Controls.Add(this.cancelBtn);
            this.Controls.Add(this.syntaxEditor);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.Name = "T4DropDownEditor";
            this.Size = new System.Drawing.Size(604, 458);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ResumeLayout(false);

        }
        #endregion Methods
    }
}

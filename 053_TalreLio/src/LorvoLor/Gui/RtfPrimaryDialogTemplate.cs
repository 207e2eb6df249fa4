/*
 * Shows rich text in a dialog built on EmptyPrimaryDialogTemplate: a read-only rich text box fills
 * the workspace panel, and its content comes from RtfResourceName or from SetRtf. The name can be
 * set before the form loads. OnLoad marks the form as loaded and applies the current name once,
 * and after that each change to the property updates the text at once.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace TalreLio.LorvoLor.Gui
{
    public class RtfPrimaryDialogTemplate : EmptyPrimaryDialogTemplate
    {
        const string NoResourceRtf = @"{\rtf1\ansi\ansicpg1252\deff0\deflang1033{\fonttbl{\f0\fswiss\fcharset0 Arial;}}{\*\generator Msftedit 5.41.15.1503;}\viewkind4\uc1\pard\lang1031\b\f0\fs20 (no RTF resource specified)\b0\par}";

        const string DesignModeRtf = @"{\rtf1\ansi\ansicpg1252\deff0\deflang1033{\fonttbl{\f0\fswiss\fcharset0 Arial;}}{\*\generator Msftedit 5.41.15.1503;}\viewkind4\uc1\pard\lang1031\b\f0\fs20 (Running in design mode)\b0\par}";

        /// <summary>
        /// Stays false until OnLoad, so setting RtfResourceName before then only stores the value.
        /// </summary>
        bool loaded;
        string rtfResourceName;

        ReadOnlyRichTextBox rtfText;

        System.ComponentModel.IContainer components;

        public RtfPrimaryDialogTemplate()
        {
            InitializeComponent();

            // Copies the form's back color so the borderless text box blends into the dialog
            // instead of keeping the SystemColors.Control set in InitializeComponent.
            rtfText.BackColor = BackColor;
        }

        private void InitializeComponent()
        {
            var resources =
                new System.Resources.ResourceManager(typeof(RtfPrimaryDialogTemplate));
            rtfText = new ReadOnlyRichTextBox();
            WorkspacePanel.SuspendLayout();
            SuspendLayout();
            // 
            // ButtonPanel
            // 
            ButtonPanel.Padding = new Padding(6);
            ButtonPanel.Name = "ButtonPanel";
            // 
            // WorkspacePanel
            // 
            WorkspacePanel.Controls.Add(rtfText);
            WorkspacePanel.Padding = new Padding(12);
            WorkspacePanel.Name = "WorkspacePanel";

            // 
            // c_rtfText
            // 
            rtfText.BackColor = System.Drawing.SystemColors.Control;
            rtfText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            rtfText.Cursor = System.Windows.Forms.Cursors.Arrow;
            rtfText.Dock = System.Windows.Forms.DockStyle.Fill;
            rtfText.Location = new System.Drawing.Point(12, 12);
            rtfText.Size = new System.Drawing.Size(440, 175);
            rtfText.TabIndex = 0;
            rtfText.Text = "";

            rtfText.Name = "c_rtfText";

            // 
            // RtfPrimaryDialogTemplate
            // 
            AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            ClientSize = new System.Drawing.Size(464, 273);
            Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));

            Name = "RtfPrimaryDialogTemplate";
            WorkspacePanel.ResumeLayout(false);

            ResumeLayout(false);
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

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Set before UpdateRtf so that later property changes take effect immediately.
            loaded = true;
            UpdateRtf();
        }

        void UpdateRtf()
        {
            if (rtfResourceName != null)
            {
                rtfText.Rtf = rtfResourceName ?? DesignModeRtf;
            }
            else
            {
                // A null name, including the state before any name is set, shows this placeholder
                // message.
                rtfText.Rtf = NoResourceRtf;
            }
        }

        /// <summary>
        /// Gets or sets the RTF resource name.
        /// </summary>
        [Description("Filename (including extension) of the embedded RTF file.")]
        public string RtfResourceName
        {
            get { return rtfResourceName; }
            set
            {
                rtfResourceName = value;
                if (loaded) UpdateRtf();
            }
        }

        /// <summary>
        /// Assigns raw RTF directly without touching RtfResourceName, so a later UpdateRtf, on load
        /// or on a name change, replaces it.
        /// </summary>
        public void SetRtf(string richText)
        {
            rtfText.Rtf = richText;
        }
    }
}

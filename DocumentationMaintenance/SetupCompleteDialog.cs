/*
 * The dialog shown when setup finishes: it has one docked Finish button that closes it with OK, it
 * links a help page, and on load it builds its rich text from a resource. The caller passes a key
 * through SetKeyValue before the form loads. OnLoad then either puts that key into the text or
 * cuts out the marked section, and passes the result to SetRtf. RuleConfiguration is only stored
 * and returned.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using TalreLio.GhostDoc.Platform;

namespace DocumentationMaintenance
{
    internal class SetupCompleteDialog : TalreLio.GhostDoc.Gui.RtfPrimaryDialogTemplate
    {
        // Fields

        private string breakingChanges;

        /// <summary>
        /// Static, so each new dialog overwrites the one value shared by all instances.
        /// </summary>
        private static string ghostDocVersionIndependentName;

        private TalreLio.GhostDoc.RuleConfigurationFile configFile;
        /// <summary>
        /// Set as AcceptButton with DialogResult.OK, so pressing Enter or clicking it closes the
        /// dialog with OK.
        /// </summary>
        private Button finishButton;
        private System.ComponentModel.IContainer components;

        // Constructors

        public SetupCompleteDialog()
        {
            ghostDocVersionIndependentName = GhostDoc.VersionIndependentName;

            InitializeComponent();
            ConnectToHelp(
                "GhostDoc.chm", 
                "Html\\Reference\\HowToAndFaq\\faqWhatDoesGhostDocAddToVisualStudio.htm",
                true);
        }

        // Methods

        private void InitializeComponent()
        {
            finishButton = new System.Windows.Forms.Button();

            ButtonPanel.SuspendLayout();
            SuspendLayout();
            ButtonPanel.Controls.Add(finishButton);
            // 
            // ButtonPanel
            // 
            ButtonPanel.Padding = new System.Windows.Forms.Padding(6);
            ButtonPanel.Location = new System.Drawing.Point(0, 337);
            ButtonPanel.Name = "ButtonPanel";
            ButtonPanel.Size = new System.Drawing.Size(524, 35);
            // 
            // WorkspacePanel
            // 
            WorkspacePanel.Padding = new System.Windows.Forms.Padding(12, 30, 30, 20);
            WorkspacePanel.Name = "WorkspacePanel";
            WorkspacePanel.Size = new System.Drawing.Size(524, 298);
            // 
            // finishButton
            // 
            finishButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            finishButton.Dock = System.Windows.Forms.DockStyle.Right;
            finishButton.Location = new System.Drawing.Point(443, 6);
            finishButton.Name = "c_btnFinish";
            finishButton.TabIndex = 0;
            finishButton.Text = "&Finish";
            // 
            // SetupFinishedDialog
            // 
            AcceptButton = finishButton;
            AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            ClientSize = new System.Drawing.Size(524, 372);
            ControlBox = false;
            HeaderText = "Setup Complete.";
            Name = "SetupFinishedDialog";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            RtfResourceName = UiResources.SetupFinishedDialog_DT;
            ButtonPanel.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// components is released only on an explicit Dispose, not from the finalizer path; the
        /// base cleanup runs in both cases.
        /// </summary>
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
            // The resource text is read fresh on every load, so the edits below never stack.
            string rtf = UiResources.SetupFinishedDialogPro;

            // With a key, $$key$$ takes its value and each @@ marker turns into a space, so the
            // text between the markers is kept.
            if (breakingChanges != null)
            {
                rtf = rtf.Replace("$$key$$", breakingChanges);
                rtf = rtf.Replace("@@", " ");
            }
            else
            {
                // Without a key, everything from the first @@ through the end of the last @@ is
                // cut; markers at 10 and 40 remove 32 characters (10 to 41). The text must then
                // hold at least one @@.
                int startIndex1 = rtf.IndexOf("@@");
                int startIndex2 = rtf.LastIndexOf("@@");

                rtf = rtf.Remove(startIndex1, startIndex2 + 2 - startIndex1);
            }

            SetRtf(rtf);
        }

        // Properties

        [DefaultValue(null)]
        public TalreLio.GhostDoc.RuleConfigurationFile RuleConfiguration
        {
            get { return configFile; }
            set { configFile = value; }
        }

        // Accessors

        public string GetKeyValue()
        {
            return breakingChanges;
        }

        /// <summary>
        /// Set this before the dialog loads, since OnLoad reads the key only once.
        /// </summary>
        public void SetKeyValue(string value)
        {
            breakingChanges = value;
        }
    }
}

namespace TalreLio.GhostDoc.Gui {
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// Das Fenstervorlage für ein Hilfe-Unterfenster ohne dynamische Steuerelemente.
    /// </summary>
    public class EmptySecondaryDialogTemplate : Form {
        /// <summary>
        /// Hält den Schlüsselwort-Hilfepfad für dieses Unterfenster.
        /// </summary>
        private string helpTopic;

        /// <summary>
        /// Hält den Ziel-Hilfedateipfad für dieses Unterfenster.
        /// </summary>
        private string fullNetHelpPath;

        /// <summary>
        /// Die Steuerung für die Schaltflächentafel unten im Unterfenster.
        /// </summary>
        protected Panel ButtonPanel;

        /// <summary>
        /// Das Steuerelement für den Inhaltsbereich im Unterfenster.
        /// </summary>
        protected Panel WorkspacePanel;

        /// <summary>
        /// Die Steuerung, die dafür sorgt, dass das Unterfenster in den Hilfebrowser integriert wird.
        /// </summary>
        private Button c_btnHelp;

        /// <summary>
        /// Die Komponente, die dafür sorgt, dass das Unterfenster in den Hilfebrowser integriert wird.
        /// </summary>
        private HelpProvider c_HelpProvider;

        /// <summary>
        /// Die Steuerung für den Tiefenabstand zwischen den Schaltflächentafeln.
        /// </summary>
        private Label c_lblHelpDivider;

        /// <summary>
        /// Der Gruppierungscontainer, der zwischen den Steuerelementen dieser Klasse liegt,
        /// die mittels Designer verändert werden.
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// Initialisiert eine neue Instanz der EmptySecondaryDialogTemplate-Klasse.
        /// </summary>
        public EmptySecondaryDialogTemplate() {
            this.InitializeComponent();

            // Repaints the divider with the form colour so it shows only as a 6-pixel gap between
            // the Help button and controls docked to its left; the designer colour only makes it
            // visible while editing.
            this.c_lblHelpDivider.BackColor = this.BackColor;
        }

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode kann nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EmptySecondaryDialogTemplate));
            this.ButtonPanel = new Panel();
            this.c_lblHelpDivider = new Label();
            this.c_btnHelp = new Button();
            this.c_HelpProvider = new HelpProvider();
            this.WorkspacePanel = new Panel();
            this.ButtonPanel.SuspendLayout();
            this.SuspendLayout();
            // ButtonPanel
            this.ButtonPanel.Controls.Add(this.c_lblHelpDivider);
            this.ButtonPanel.Controls.Add(this.c_btnHelp);
            this.ButtonPanel.Dock = DockStyle.Bottom;
            this.ButtonPanel.Location = new Point(6, 233);
            this.ButtonPanel.Name = "ButtonPanel";
            this.ButtonPanel.Padding = new Padding(0, 6, 0, 0);
            this.ButtonPanel.Size = new Size(280, 29);
            this.ButtonPanel.TabIndex = 0;
            // c_lblHelpDivider
            this.c_lblHelpDivider.BackColor = Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(224)))), ((int)(((byte)(192)))));
            this.c_lblHelpDivider.Dock = DockStyle.Right;
            this.c_lblHelpDivider.Location = new Point(199, 6);
            this.c_lblHelpDivider.Name = "c_lblHelpDivider";
            this.c_lblHelpDivider.Size = new Size(6, 23);
            this.c_lblHelpDivider.TabIndex = 2;
            // c_btnHelp
            this.c_btnHelp.Dock = DockStyle.Right;
            this.c_btnHelp.FlatStyle = FlatStyle.System;
            this.c_btnHelp.Location = new Point(205, 6);
            this.c_btnHelp.Name = "c_btnHelp";
            this.c_btnHelp.Size = new Size(75, 23);
            this.c_btnHelp.TabIndex = 0;
            this.c_btnHelp.Text = "Help";
            this.c_btnHelp.Click +=new EventHandler(this.c_btnHelp_Click);
            // WorkspacePanel
            this.WorkspacePanel.Dock = DockStyle.Fill;
            this.WorkspacePanel.Location = new Point(6, 6);
            this.WorkspacePanel.Name = "WorkspacePanel";
            this.WorkspacePanel.Size = new Size(280, 227);
            this.WorkspacePanel.TabIndex = 1;
            // EmptySecondaryDialogTemplate
            this.AutoScaleBaseSize = new Size(5, 13);
            this.ClientSize = new Size(292, 268);
            this.Controls.Add(this.WorkspacePanel);
            this.Controls.Add(this.ButtonPanel);
            this.c_HelpProvider.SetHelpNavigator(this, HelpNavigator.KeywordIndex);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EmptySecondaryDialogTemplate";
            this.Padding = new Padding(6);
            this.c_HelpProvider.SetShowHelp(this, true);
            this.Text = "Secondary Dialog";
            this.ButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Gibt die vom Fenster verwendeten Ressourcen frei.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing) {
                if(this.components != null) {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Behandelt das Click-Ereignis der c_btnHelp-Steuerung.
        /// </summary>
        /// <param name="sender">Der Ursprung des Ereignisses.</param>
        /// <param name="e">Die Ereignisdaten.</param>
        private void c_btnHelp_Click(object sender, EventArgs e) {
            // Before ConnectToHelp runs, the namespace and keyword are unset, so the button has no
            // file to open.
            Help.ShowHelp(this, this.c_HelpProvider.HelpNamespace, HelpNavigator.Topic, this.c_HelpProvider.GetHelpKeyword(this));
        }

        /// <summary>
        /// Setzt den Schlüssel für die Reihenfolge der Steuerelemente im Unterfenster für
        /// die Hilfeschlatfläche.
        /// </summary>
        /// <param name="tabIndex">Der zu setzende Schlüssel.</param>
        protected void SetHelpButtonTabIndex(int tabIndex) {
            // Lets derived dialogs place the Help button after their own controls in tab order.
            this.c_btnHelp.TabIndex = tabIndex;
        }

        /// <summary>
        /// Fügt das Hilfesystem des Hilfebrowsers in das Unterfenster ein.
        /// </summary>
        /// <param name="chmFile">Die Hilfe-Datei im CHM-Format.</param>
        /// <param name="keywordTopicPath">Die Schlüsselwörter zu diesem Unterfenster.</param>
        public void ConnectToHelp(string chmFile, string keywordTopicPath) {
            string chmFilePath = Path.GetDirectoryName(chmFile);

            // An empty directory (bare file name) or one starting with "." (relative path like
            // "..\x.chm") is resolved against the folder of the executing assembly, not the
            // working directory; only the file name is kept, so "..\Help\a.chm" becomes "<assembly
            // dir>\a.chm".
            if((chmFilePath.Length == 0) || chmFilePath.StartsWith(".")) {
                Uri assemblyUri = new Uri(Assembly.GetExecutingAssembly().CodeBase);
                this.fullNetHelpPath = Path.Combine(Path.GetDirectoryName(assemblyUri.LocalPath), Path.GetFileName(chmFile));
            } else {
                this.fullNetHelpPath = Path.GetFullPath(chmFile);
            }

            this.c_HelpProvider.HelpNamespace = this.fullNetHelpPath;

            // Keyword and navigator are stored per form; the Help button reads the keyword back,
            // and F1 then opens the topic directly instead of the keyword index set in the
            // designer.
            this.c_HelpProvider.SetHelpKeyword(this, keywordTopicPath);
            this.c_HelpProvider.SetHelpNavigator(this, HelpNavigator.Topic);

            // The "file::topic" form with forward slashes is the path syntax the help viewer
            // expects, e.g. "C:\App\a.chm::/html/opts.htm" from "\html\opts.htm".
            this.helpTopic = this.fullNetHelpPath + "::" + keywordTopicPath.Replace('\\', '/');
        }

        /// <summary>
        /// Öffnet ein Unterfenster für die Hilfe.
        /// </summary>
        /// <param name="keywordTopicPath">Der Pfad des anzuzeigenden Hilfethemas.</param>
        public void ShowSecondaryHelp(string keywordTopicPath) {
            // Builds the same "file::topic" argument against the file set by ConnectToHelp, so
            // that method must run first or the path starts with "::".
            ProcessStartInfo processStartInfo = new ProcessStartInfo("hh.exe", this.fullNetHelpPath + "::" + keywordTopicPath.Replace('\\', '/'));
            processStartInfo.UseShellExecute = true;

            Process helpViewerProcess = Process.Start(processStartInfo);
        }
    }
}

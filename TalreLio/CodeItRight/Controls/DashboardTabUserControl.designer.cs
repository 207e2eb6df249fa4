namespace TalreLio.CodeItRight.Controls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Infragistics.Win.Misc;
    using Singletons;

    partial class DashboardTabUserControl
    {
        /// <summary>
        /// Releases the resources used by the control.
        /// </summary>
        /// <param name="disposing">true to release managed resources.</param>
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

        /// <summary>
        /// Initializes the component.
        /// </summary>
        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DashboardTabUserControl));
            this.components = new System.ComponentModel.Container();
            this.panel = new UltraPanel();
            this.refreshButton = new UltraButton();
            this.saveAsButton = new UltraButton();
            this.showSummaryAfterAnalysesCheckBox = new CheckBox();
            this.webBrowser = new Analysis.BorderlessWebBrowser();
            ((System.ComponentModel.ISupportInitialize)(this.webBrowser)).BeginInit();
            this.SuspendLayout();
            // 
            // panel
            // 
            this.panel.Location = new System.Drawing.Point(0, 32);
            this.panel.Size = new System.Drawing.Size(368, 30);
            this.panel.TabIndex = 1;
            this.panel.ClientArea.Controls.Add(this.refreshButton);
            this.panel.ClientArea.Controls.Add(this.saveAsButton);
            this.panel.ClientArea.Controls.Add(this.showSummaryAfterAnalysesCheckBox);
            // 
            // refreshButton
            // 
            this.refreshButton.Location = new System.Drawing.Point(5, 5);
            this.refreshButton.Size = new System.Drawing.Size(75, 25);
            this.refreshButton.TabIndex = 2;
            this.refreshButton.Text = "Refresh";
            this.refreshButton.Click += new System.EventHandler(this.button1_Click);
            // 
            // saveAsButton
            // 
            this.saveAsButton.Location = new System.Drawing.Point(85, 5);
            this.saveAsButton.Size = new System.Drawing.Size(75, 25);
            this.saveAsButton.TabIndex = 3;
            this.saveAsButton.Text = "Save As...";
            this.saveAsButton.Click += new System.EventHandler(this.btnSaveAs_Click);
            // 
            // showSummaryAfterAnalysesCheckBox
            // 
            this.showSummaryAfterAnalysesCheckBox.Checked = true;
            this.showSummaryAfterAnalysesCheckBox.Location = new System.Drawing.Point(165, 10);
            this.showSummaryAfterAnalysesCheckBox.Size = new System.Drawing.Size(75, 25);
            this.showSummaryAfterAnalysesCheckBox.TabIndex = 4;
            this.showSummaryAfterAnalysesCheckBox.Text = "Display Summary report after analysis";
            this.showSummaryAfterAnalysesCheckBox.CheckedChanged += new System.EventHandler(this.showSummaryAfterAnalysesCheckBox_CheckedChanged);
            // 
            // webBrowser
            // 
            this.webBrowser.Enabled = true;
            this.webBrowser.Location = new System.Drawing.Point(0, 32);
            this.webBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("webBrowser.OcxState")));
            this.webBrowser.Size = new System.Drawing.Size(368, 392);
            this.webBrowser.TabIndex = 4;
            // 
            // DashboardTabUserControl
            // 
            this.Controls.Add(this.panel);
            this.Controls.Add(this.webBrowser);
            this.Name = "DashboardTabUserControl";
            this.Size = new System.Drawing.Size(248, 264);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            ((System.ComponentModel.ISupportInitialize)(this.webBrowser)).EndInit();
            this.ResumeLayout(false);
        }
    }
}

namespace DocumentationMaintenance
{
    partial class WysiwygEditor
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.wysiwygTagUserControl1 = new DocumentationMaintenance.HtmlEditor();
            this.wysiwygTagUserControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // wysiwygTagUserControl1
            // 
            this.wysiwygTagUserControl1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.wysiwygTagUserControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.wysiwygTagUserControl1.Location = new System.Drawing.Point(0, 0);
            this.wysiwygTagUserControl1.Name = "wysiwygTagUserControl1";
            this.wysiwygTagUserControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wysiwygTagUserControl1.Size = new System.Drawing.Size(448, 99);
            this.wysiwygTagUserControl1.TabIndex = 0;
            this.wysiwygTagUserControl1.InformationVisible += new System.EventHandler(this.wysiwygTagUserControl1_InformationVisible);
            this.wysiwygTagUserControl1.InvokeTagAction += new DocumentationMaintenance.ItemChangedHandler(this.wysiwygTagUserControl1_InvokeTagAction);
            this.wysiwygTagUserControl1.ShowTagAction += new DocumentationMaintenance.CommandCallback(this.wysiwygTagUserControl1_ShowTagAction);
            // 
            // WYSIWYGUserControl
            // 
            this.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.Controls.Add(this.wysiwygTagUserControl1);
            this.Name = "WYSIWYGUserControl";
            this.Size = new System.Drawing.Size(448, 249);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.wysiwygTagUserControl1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private HtmlEditor wysiwygTagUserControl1;
    }
}

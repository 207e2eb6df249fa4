namespace TalreLio.CodeItRight.Gui
{
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows.Forms;

    /// <summary>
    /// Dialog that shows which solution files match the test file patterns.
    /// </summary>
    public sealed class TestFilePatterns : Form
    {
        #region Fields (4)

        private List<string> patterns;

        private System.ComponentModel.IContainer components;

        #region ControlFields

        private System.Windows.Forms.Label PassedTestLabel;

        private System.Windows.Forms.TextBox PassedTextBox;

        private System.Windows.Forms.TextBox FailedTextBox;

        private System.Windows.Forms.Label FailedLabel;

        private System.Windows.Forms.Button OKButton;

        #endregion Control Fields

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="TestFilePatterns"/>
        /// class.
        /// </summary>
        /// <param name="patterns">Test file patterns.</param>
        public TestFilePatterns(List<string> patterns)
        {
            this.patterns = patterns;

            this.InitializeComponent();
        }

        #endregion Constructors

        #region Methods (6)

        // Private Methods (5) 

        private void TestFilePatterns_Load(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;

            try
            {
                TalreLio.CodeObjectModel.Reflection.IProjectService ps = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));

                TalreLio.CodeObjectModel.Reflection.ProjectFileListDictionary projectFiles = ps.CurrentOpenSolution.GetAllProjectFiles();

                if (projectFiles != null)
                {
                    string solutionLocation = ps.CurrentOpenSolution.Location;
                    for (int i = 0; i < projectFiles.Count; i++)
                    {
                        TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile = projectFiles[i];
                        string fileName = projectFile.Name.ToLower();

                        bool passed = false;

                        foreach (string pattern in this.patterns)
                        {
                            if (Microsoft.VisualBasic.CompilerServices.LikeOperator.LikeString(fileName, pattern, Microsoft.VisualBasic.CompareMethod.Text))
                            {
                                passed = true;
                                break;
                            }
                        }

                        string relativePath = GetRelativePath(solutionLocation,
                            projectFile.FullName);

                        if (passed)
                        {
                            if (!string.IsNullOrEmpty(this.PassedTextBox.Text))
                            {
                                this.PassedTextBox.Text += System.Environment.NewLine + relativePath;
                            }
                            else
                            {
                                this.PassedTextBox.Text = relativePath;
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(this.FailedTextBox.Text))
                            {
                                this.FailedTextBox.Text += System.Environment.NewLine + relativePath;
                            }
                            else
                            {
                                this.FailedTextBox.Text = relativePath;
                            }
                        }
                    }
                }
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        private string GetRelativePath(string solutionFile, string filePath)
        {
            string path = TalreLio.Core.Services.FileUtilityService.AbsoluteToRelativePath(
                solutionFile, filePath);

            if (!string.IsNullOrEmpty(path))
            {
                if (path.Length > 2)
                {
                    if (path.StartsWith("..\\"))
                    {
                        path = path.Substring("..\\".Length);
                    }
                }
            }

            return path;
        }

        private void OKButton_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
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

        #region DesignerGenerated

        #region Design Methods (1) 

        [DebuggerNonUserCode()]
        [GeneratedCode("Windows Form Designer", "3.0.5507.42635")]
        private void InitializeComponent()
        {
            this.PassedTestLabel = new System.Windows.Forms.Label();
            this.PassedTextBox = new System.Windows.Forms.TextBox();
            this.FailedTextBox = new System.Windows.Forms.TextBox();
            this.FailedLabel = new System.Windows.Forms.Label();
            this.OKButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // PassedTestLabel
            // 
            this.PassedTestLabel.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.PassedTestLabel.AutoSize = true;
            this.PassedTestLabel.Location = new System.Drawing.Point(8, 9);
            this.PassedTestLabel.Name = "PassedTestLabel";
            this.PassedTestLabel.Size = new System.Drawing.Size(45, 13);
            this.PassedTestLabel.TabIndex = 1;
            this.PassedTestLabel.Tag = "";
            this.PassedTestLabel.Text = "Solution file that match the patterns:";
            // 
            // PassedTextBox
            // 
            this.PassedTextBox.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.PassedTextBox.Location = new System.Drawing.Point(10, 25);
            this.PassedTextBox.Multiline = true;
            this.PassedTextBox.Name = "PassedTextBox";
            this.PassedTextBox.ReadOnly = true;
            this.PassedTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.PassedTextBox.Size = new System.Drawing.Size(361, 167);
            this.PassedTextBox.TabIndex = 2;
            this.PassedTextBox.Tag = "";
            // 
            // FailedTextBox
            // 
            this.FailedTextBox.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.FailedTextBox.Location = new System.Drawing.Point(10, 219);
            this.FailedTextBox.Multiline = true;
            this.FailedTextBox.Name = "FailedTextBox";
            this.FailedTextBox.ReadOnly = true;
            this.FailedTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.FailedTextBox.Size = new System.Drawing.Size(361, 167);
            this.FailedTextBox.TabIndex = 4;
            // 
            // FailedLabel
            // 
            this.FailedLabel.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.FailedLabel.AutoSize = true;
            this.FailedLabel.Location = new System.Drawing.Point(8, 203);
            this.FailedLabel.Name = "FailedLabel";
            this.FailedLabel.Size = new System.Drawing.Size(38, 13);
            this.FailedLabel.TabIndex = 3;
            this.FailedLabel.Text = "Solution files that do not match the patterns:";
            // 
            // OKButton
            // 
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.OKButton.Location = new System.Drawing.Point(297, 398);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(74, 25);
            this.OKButton.TabIndex = 5;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // TestFilePatterns
            // 
            this.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.OKButton;
            this.ClientSize = new System.Drawing.Size(383, 435);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.FailedTextBox);
            this.Controls.Add(this.FailedLabel);
            this.Controls.Add(this.PassedTextBox);
            this.Controls.Add(this.PassedTestLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Load += new System.EventHandler(this.TestFilePatterns_Load);
            this.Name = "TestFilePatterns";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Test File Patterns";
            this.TopMost = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Design Methods 

        #endregion DesignerGenerated

        #endregion Methods
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Analysis;

namespace TalreLio.CodeItRight.Gui
{
    using Gui.Dialogs;
    using Support;
    using Infragistics.Win.Misc;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;

    public sealed class AnalyzeSpecifiedFilesForm : Form
    {
        private System.ComponentModel.IContainer components;

        private FlatListBox FilePatternsListBox;
        private UltraLabel FilePatternsLabel;
        private UltraButton CancelBtn;
        private UltraButton OKButton;
        private UltraButton AddButton;
        private UltraButton EditButton;
        private UltraButton RemoveButton;
        private UltraButton TestButton;
        private LinkLabel HintLinkLabel;

        public AnalyzeSpecifiedFilesForm()
        {
            InitializeComponent();
            PageCacheLoader codeRightProperties = (PageCacheLoader)ServiceManager.Services.GetService(typeof(PageCacheLoader));
            string patternsValue = (string)codeRightProperties.GetProperty(
                "SpecifiedFilesPatterns", string.Empty);
            if (!string.IsNullOrEmpty(patternsValue))
            {
                string[] patterns = patternsValue.Split(
                    new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                if (patterns != null && patterns.Length > 0)
                {
                    foreach (string pattern in patterns)
                    {
                        FilePatternsListBox.ListBox.Items.Add(pattern.Trim());
                    }
                }
            }
            else
            {
                FilePatternsListBox.ListBox.Items.Add("*.*");
            }
            if (FilePatternsListBox.ListBox.SelectedIndex < 0 &&
                FilePatternsListBox.ListBox.Items.Count > 0)
            {
                FilePatternsListBox.ListBox.SelectedIndex = 0;
            }

            FilePatternsListBox_SelectedIndexChanged(this, EventArgs.Empty);
        }

        private void AddButton_Click(object sender, System.EventArgs e)
        {
            using (AddFilePatternForm form = new AddFilePatternForm("Add Pattern"))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    FilePatternsListBox.ListBox.SelectedIndex =
                        FilePatternsListBox.ListBox.Items.Add(form.Pattern);
                }
            }
        }

        private void EditButton_Click(object sender, System.EventArgs e)
        {
            if (FilePatternsListBox.ListBox.SelectedIndices != null)
            {
                if (FilePatternsListBox.ListBox.SelectedIndices.Count > 0)
                {
                    using (AddFilePatternForm form = new AddFilePatternForm("Edit Pattern"))
                    {
                        form.Pattern = FilePatternsListBox.ListBox.Items[
                            FilePatternsListBox.ListBox.SelectedIndex] as string;
                        if (form.ShowDialog(this) == DialogResult.OK)
                        {
                            FilePatternsListBox.ListBox.Items[
                                FilePatternsListBox.ListBox.SelectedIndex] = form.Pattern;
                        }
                    }
                }
            }
        }

        private void RemoveButton_Click(object sender, System.EventArgs e)
        {
            if (FilePatternsListBox.ListBox.SelectedIndices != null)
            {
                if (FilePatternsListBox.ListBox.SelectedIndices.Count > 0)
                {
                    string messageText = "Are you sure want to remove these file patterns?";
                    if (FilePatternsListBox.ListBox.SelectedIndices.Count == 1)
                    {
                        messageText = "Are you sure want to remove this file pattern?";
                    }
                    IMessageService messageService = (IMessageService)
                        ServiceManager.Services.GetService(typeof(IMessageService));
                    if (messageService.AskQuestion(this, messageText, base.Text))
                    {
                        ArrayList selectedIndexes = new ArrayList();
                        foreach (int item in FilePatternsListBox.ListBox.SelectedIndices)
                        {
                            selectedIndexes.Add(FilePatternsListBox.ListBox.Items[item]);
                        }
                        foreach (object item in selectedIndexes)
                        {
                            FilePatternsListBox.ListBox.Items.Remove(item);
                        }
                    }
                }
            }
        }

        private void TestButton_Click(object sender, System.EventArgs e)
        {
            string[] patternsList = new string[FilePatternsListBox.ListBox.Items.Count];
            FilePatternsListBox.ListBox.Items.CopyTo(patternsList, 0);
            using (TestFilePatterns form = new TestFilePatterns(new List<string>(patternsList)))
            {
                DialogResult result = form.ShowDialog(this);
            }
        }

        private void OKButton_Click(object sender, System.EventArgs e)
        {
            string[] patternsList = new string[FilePatternsListBox.ListBox.Items.Count];
            FilePatternsListBox.ListBox.Items.CopyTo(patternsList, 0);

            PageCacheLoader codeRightProperties = (PageCacheLoader)
                ServiceManager.Services.GetService(typeof(PageCacheLoader));
            codeRightProperties.SetProperty("SpecifiedFilesPatterns",
                String.Join("|", patternsList));
            this.Close();
        }

        private void CancelBtn_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void FilePatternsListBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            EditButton.Enabled = RemoveButton.Enabled = 
                FilePatternsListBox.ListBox.SelectedIndex >= 0;
        }

        private void FilePatternsListBox_DoubleClick(object sender, System.EventArgs e)
        {
            this.EditButton_Click(this, EventArgs.Empty);
        }

        private void HintLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                System.Diagnostics.ProcessStartInfo startInfo =
                    new System.Diagnostics.ProcessStartInfo();
                startInfo.UseShellExecute = true;
                startInfo.FileName = ((System.Windows.Forms.LinkLabel)sender).Tag as string;
                startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
                System.Diagnostics.Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                IHandledExceptionService handledExceptionService =
                    (IHandledExceptionService)ServiceManager.Services.GetService(
                        typeof(IHandledExceptionService));
                handledExceptionService.LogExceptionHandler(ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        
        #region Windows Form Designer generated code
        
        /**
        ///Required method for Designer support - do not modify
        ///the contents of this method with the code editor.
        */
        private void InitializeComponent()
        {
            FilePatternsListBox = new FlatListBox();
            FilePatternsLabel = new UltraLabel();
            CancelBtn = new UltraButton();
            OKButton = new UltraButton();
            AddButton = new UltraButton();
            EditButton = new UltraButton();
            RemoveButton = new UltraButton();
            TestButton = new UltraButton();
            HintLinkLabel = new LinkLabel();

            SuspendLayout();

            FilePatternsListBox.ListBox.IntegralHeight = true;
            FilePatternsListBox.Location = new System.Drawing.Point(7, 30);
            FilePatternsListBox.Name = "FilePatternsListBox";
            FilePatternsListBox.Size = new System.Drawing.Size(295, 277);
            FilePatternsListBox.TabIndex = 2;
            FilePatternsListBox.ListBox.SelectedIndexChanged += 
                new System.EventHandler(FilePatternsListBox_SelectedIndexChanged);
            FilePatternsListBox.ListBox.DoubleClick += new System.EventHandler(FilePatternsListBox_DoubleClick);
            // 
            // FilePatternsLabel
            // 
            FilePatternsLabel.AutoSize = true;
            FilePatternsLabel.Location = new System.Drawing.Point(7, 8);
            FilePatternsLabel.Name = "FilePatternsLabel";
            FilePatternsLabel.Size = new System.Drawing.Size(169, 13);
            FilePatternsLabel.TabIndex = 1;
            FilePatternsLabel.Text = "Analyze Specified Files by Pattern:";
            // 
            // CancelBtn
            // 
            CancelBtn.DialogResult = DialogResult.Cancel;
            CancelBtn.Location = new System.Drawing.Point(308, 316);
            CancelBtn.Name = "CancelBtn";
            CancelBtn.Size = new System.Drawing.Size(74, 25);
            CancelBtn.TabIndex = 9;
            CancelBtn.Text = "Cancel";
            CancelBtn.Click += new System.EventHandler(CancelBtn_Click);
            // 
            // OKButton
            // 
            OKButton.Location = new System.Drawing.Point(229, 316);
            OKButton.Name = "OKButton";
            OKButton.Size = new System.Drawing.Size(74, 25);
            OKButton.TabIndex = 8;
            OKButton.Text = "OK";
            OKButton.Click += new System.EventHandler(OKButton_Click);
            // 
            // AddButton
            // 
            AddButton.Location = new System.Drawing.Point(308, 29);
            AddButton.Name = "AddButton";
            AddButton.Size = new System.Drawing.Size(74, 25);
            AddButton.TabIndex = 3;
            AddButton.Text = "Add...";
            AddButton.Click += new System.EventHandler(AddButton_Click);
            // 
            // EditButton
            // 
            EditButton.Location = new System.Drawing.Point(308, 58);
            EditButton.Name = "EditButton";
            EditButton.Size = new System.Drawing.Size(74, 25);
            EditButton.TabIndex = 4;
            EditButton.Text = "Edit...";
            EditButton.Click += new System.EventHandler(EditButton_Click);
            // 
            // RemoveButton
            // 
            RemoveButton.Location = new System.Drawing.Point(308, 87);
            RemoveButton.Name = "RemoveButton";
            RemoveButton.Size = new System.Drawing.Size(74, 25);
            RemoveButton.TabIndex = 5;
            RemoveButton.Text = "Remove...";
            RemoveButton.Click += new System.EventHandler(RemoveButton_Click);
           
            // 
            // TestButton
            // 
            TestButton.Location = new System.Drawing.Point(6, 316);
            TestButton.Name = "TestButton";
            TestButton.Size = new System.Drawing.Size(74, 25);
            TestButton.TabIndex = 6;
            TestButton.Text = "Test...";
            TestButton.Click += new System.EventHandler(TestButton_Click);
            // 
            // HintLinkLabel
            // 
            HintLinkLabel.AutoSize = true;
            HintLinkLabel.Location = new System.Drawing.Point(241, 8);
            HintLinkLabel.Name = "HintLinkLabel";
            HintLinkLabel.Size = new System.Drawing.Size(16, 16);
            HintLinkLabel.Text = "Pattern Tips";
            HintLinkLabel.Tag = "http://vendor.example/fwlink/file-patterns/";
            HintLinkLabel.LinkClicked += new 
                System.Windows.Forms.LinkLabelLinkClickedEventHandler(
                HintLinkLabel_LinkClicked);
            // 
            // AnalyzeSpecifiedFilesForm
            // 
            AcceptButton = OKButton;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = CancelBtn;
            ClientSize = new System.Drawing.Size(389, 350);
            Controls.Add(TestButton);
            Controls.Add(RemoveButton);
            Controls.Add(EditButton);
            Controls.Add(AddButton);
            Controls.Add(OKButton);
            Controls.Add(CancelBtn);
            Controls.Add(HintLinkLabel);
            Controls.Add(FilePatternsLabel);
            Controls.Add(FilePatternsListBox);
            HelpButton = false;
            MaximizeBox = false;
            Name = "AnalyzeSpecifiedFilesForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Analyze Specified Files";
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}

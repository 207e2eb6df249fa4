namespace Singletons
{
    using System;

    sealed partial class UISettingsForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button backColorButton;
        private System.Windows.Forms.PictureBox backColorPictureBox;
        private System.Windows.Forms.Label backColorLabel;
        private System.Windows.Forms.NumericUpDown numericUpDown1;
        private System.Windows.Forms.NumericUpDown radiusNumericUpDown;
        private System.Windows.Forms.Label radiusLabel;
        private System.Windows.Forms.Button borderColorButton;
        private System.Windows.Forms.PictureBox borderColorPictureBox;
        private System.Windows.Forms.Label borderColorLabel;
        private System.Windows.Forms.Label borderThicknessLabel;
        private System.Windows.Forms.NumericUpDown borderThicknessNumericUpDown;
        private System.Windows.Forms.ComboBox markersComboBox;
        private System.Windows.Forms.Label markersLabel;
        private System.Windows.Forms.Label opacityLabel;
        private System.Windows.Forms.NumericUpDown opacityNumericUpDown;
        private System.Windows.Forms.CheckBox doNotInvertFontColorCheckBox;
        private System.Windows.Forms.Label topOffsetLabel;
        private System.Windows.Forms.NumericUpDown topOffsetNumericUpDown;
        private System.Windows.Forms.Label topOffsetUnitLabel;
        private System.Windows.Forms.Label bottomOffsetUnitLabel;
        private System.Windows.Forms.Label bottomOffsetLabel;
        private System.Windows.Forms.NumericUpDown bottomOffsetNumericUpDown;
        private System.Windows.Forms.GroupBox markerSettingsGroupBox;
        private System.Windows.Forms.GroupBox activeGridSettingsGroupBox;
        private System.Windows.Forms.PropertyGrid activeViolationGridPropertyGrid;
        private System.Windows.Forms.Label styleLibraryLabel;
        private System.Windows.Forms.ComboBox styleLibraryComboBox;
        private System.Windows.Forms.PictureBox reportColorPictureBox;
        private System.Windows.Forms.Label reportColorLabel;
        private System.Windows.Forms.Button reportColorButton;
        private System.Windows.Forms.Label skinLibraryLabel;
        private System.Windows.Forms.ComboBox skinLibraryComboBox;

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

        void InitializeComponent()
        {
            this.backColorButton = new System.Windows.Forms.Button();
            this.backColorPictureBox = new System.Windows.Forms.PictureBox();
            this.backColorLabel = new System.Windows.Forms.Label();
            this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
            this.radiusNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.radiusLabel = new System.Windows.Forms.Label();
            this.borderColorButton = new System.Windows.Forms.Button();
            this.borderColorPictureBox = new System.Windows.Forms.PictureBox();
            this.borderColorLabel = new System.Windows.Forms.Label();
            this.borderThicknessLabel = new System.Windows.Forms.Label();
            this.borderThicknessNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.markersComboBox = new System.Windows.Forms.ComboBox();
            this.markersLabel = new System.Windows.Forms.Label();
            this.opacityLabel = new System.Windows.Forms.Label();
            this.opacityNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.doNotInvertFontColorCheckBox = new System.Windows.Forms.CheckBox();
            this.topOffsetLabel = new System.Windows.Forms.Label();
            this.topOffsetNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.topOffsetUnitLabel = new System.Windows.Forms.Label();
            this.bottomOffsetUnitLabel = new System.Windows.Forms.Label();
            this.bottomOffsetLabel = new System.Windows.Forms.Label();
            this.bottomOffsetNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.markerSettingsGroupBox = new System.Windows.Forms.GroupBox();
            this.activeGridSettingsGroupBox = new System.Windows.Forms.GroupBox();
            this.activeViolationGridPropertyGrid = new System.Windows.Forms.PropertyGrid();
            this.styleLibraryLabel = new System.Windows.Forms.Label();
            this.styleLibraryComboBox = new System.Windows.Forms.ComboBox();
            this.reportColorPictureBox = new System.Windows.Forms.PictureBox();
            this.reportColorLabel = new System.Windows.Forms.Label();
            this.reportColorButton = new System.Windows.Forms.Button();
            this.skinLibraryLabel = new System.Windows.Forms.Label();
            this.skinLibraryComboBox = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.backColorPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radiusNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.borderColorPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.borderThicknessNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.opacityNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.topOffsetNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bottomOffsetNumericUpDown)).BeginInit();
            this.markerSettingsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.reportColorPictureBox)).BeginInit();
            this.activeGridSettingsGroupBox.SuspendLayout();
            this.SuspendLayout();
            this.backColorButton.Location = new System.Drawing.Point(189, 77);
            this.backColorButton.Name = "button2";
            this.backColorButton.Size = new System.Drawing.Size(75, 23);
            this.backColorButton.TabIndex = 5;
            this.backColorButton.Text = "Custom...";
            this.backColorButton.UseVisualStyleBackColor = true;
            this.backColorButton.Click += new System.EventHandler(this.BackColorButton_Click);
            this.backColorPictureBox.Location = new System.Drawing.Point(83, 79);
            this.backColorPictureBox.Name = "pictureBox2";
            this.backColorPictureBox.Size = new System.Drawing.Size(100, 20);
            this.backColorPictureBox.TabIndex = 4;
            this.backColorPictureBox.TabStop = false;
            this.backColorLabel.AutoSize = true;
            this.backColorLabel.Location = new System.Drawing.Point(16, 83);
            this.backColorLabel.Name = "label2";
            this.backColorLabel.Size = new System.Drawing.Size(58, 13);
            this.backColorLabel.TabIndex = 3;
            this.backColorLabel.Text = "Backcolor:";
            this.numericUpDown1.Location = new System.Drawing.Point(275, 105);
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.Size = new System.Drawing.Size(120, 20);
            this.numericUpDown1.TabIndex = 6;
            this.radiusNumericUpDown.Location = new System.Drawing.Point(111, 159);
            this.radiusNumericUpDown.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.radiusNumericUpDown.Name = "numericUpDown2";
            this.radiusNumericUpDown.Size = new System.Drawing.Size(51, 20);
            this.radiusNumericUpDown.TabIndex = 7;
            this.radiusLabel.AutoSize = true;
            this.radiusLabel.Location = new System.Drawing.Point(17, 163);
            this.radiusLabel.Name = "label3";
            this.radiusLabel.Size = new System.Drawing.Size(43, 13);
            this.radiusLabel.TabIndex = 8;
            this.radiusLabel.Text = "Radius:";
            this.borderColorButton.Location = new System.Drawing.Point(189, 131);
            this.borderColorButton.Name = "button3";
            this.borderColorButton.Size = new System.Drawing.Size(75, 23);
            this.borderColorButton.TabIndex = 12;
            this.borderColorButton.Text = "Custom...";
            this.borderColorButton.UseVisualStyleBackColor = true;
            this.borderColorButton.Click += new System.EventHandler(this.BorderColorButton_Click);
            this.borderColorPictureBox.Location = new System.Drawing.Point(83, 133);
            this.borderColorPictureBox.Name = "pictureBox3";
            this.borderColorPictureBox.Size = new System.Drawing.Size(100, 20);
            this.borderColorPictureBox.TabIndex = 11;
            this.borderColorPictureBox.TabStop = false;
            this.borderColorLabel.AutoSize = true;
            this.borderColorLabel.Location = new System.Drawing.Point(16, 137);
            this.borderColorLabel.Name = "label4";
            this.borderColorLabel.Size = new System.Drawing.Size(67, 13);
            this.borderColorLabel.TabIndex = 10;
            this.borderColorLabel.Text = "Border color:";
            this.borderThicknessLabel.AutoSize = true;
            this.borderThicknessLabel.Location = new System.Drawing.Point(16, 111);
            this.borderThicknessLabel.Name = "label5";
            this.borderThicknessLabel.Size = new System.Drawing.Size(89, 13);
            this.borderThicknessLabel.TabIndex = 14;
            this.borderThicknessLabel.Text = "Border thickness:";
            this.borderThicknessNumericUpDown.Location = new System.Drawing.Point(111, 107);
            this.borderThicknessNumericUpDown.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.borderThicknessNumericUpDown.Name = "numericUpDown3";
            this.borderThicknessNumericUpDown.Size = new System.Drawing.Size(51, 20);
            this.borderThicknessNumericUpDown.TabIndex = 13;
            this.markersComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.markersComboBox.FormattingEnabled = true;
            this.markersComboBox.Location = new System.Drawing.Point(83, 24);
            this.markersComboBox.Name = "comboBox1";
            this.markersComboBox.Size = new System.Drawing.Size(181, 21);
            this.markersComboBox.TabIndex = 15;
            this.markersComboBox.SelectedIndexChanged += new System.EventHandler(this.MarkersComboBox_SelectedIndexChanged);
            this.markersLabel.AutoSize = true;
            this.markersLabel.Location = new System.Drawing.Point(17, 30);
            this.markersLabel.Name = "label6";
            this.markersLabel.Size = new System.Drawing.Size(48, 13);
            this.markersLabel.TabIndex = 16;
            this.markersLabel.Text = "Markers:";
            this.opacityLabel.AutoSize = true;
            this.opacityLabel.Location = new System.Drawing.Point(17, 189);
            this.opacityLabel.Name = "label7";
            this.opacityLabel.Size = new System.Drawing.Size(46, 13);
            this.opacityLabel.TabIndex = 18;
            this.opacityLabel.Text = "Opacity:";
            this.opacityNumericUpDown.DecimalPlaces = 1;
            this.opacityNumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.opacityNumericUpDown.Location = new System.Drawing.Point(111, 185);
            this.opacityNumericUpDown.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.opacityNumericUpDown.Name = "numericUpDown4";
            this.opacityNumericUpDown.Size = new System.Drawing.Size(51, 20);
            this.opacityNumericUpDown.TabIndex = 17;
            this.opacityNumericUpDown.ThousandsSeparator = true;
            this.opacityNumericUpDown.ValueChanged += new System.EventHandler(this.OpacityNumericUpDown_ValueChanged);
            this.doNotInvertFontColorCheckBox.AutoSize = true;
            this.doNotInvertFontColorCheckBox.Location = new System.Drawing.Point(20, 56);
            this.doNotInvertFontColorCheckBox.Name = "checkBox1";
            this.doNotInvertFontColorCheckBox.Size = new System.Drawing.Size(134, 17);
            this.doNotInvertFontColorCheckBox.TabIndex = 19;
            this.doNotInvertFontColorCheckBox.Text = "Do not invert font color";
            this.doNotInvertFontColorCheckBox.UseVisualStyleBackColor = true;
            this.doNotInvertFontColorCheckBox.CheckedChanged += new System.EventHandler(this.DoNotInvertFontColorCheckBox_CheckedChanged);
            this.topOffsetLabel.AutoSize = true;
            this.topOffsetLabel.Location = new System.Drawing.Point(17, 215);
            this.topOffsetLabel.Name = "label1";
            this.topOffsetLabel.Size = new System.Drawing.Size(58, 13);
            this.topOffsetLabel.TabIndex = 21;
            this.topOffsetLabel.Text = "Top offset:";
            this.topOffsetNumericUpDown.Location = new System.Drawing.Point(111, 211);
            this.topOffsetNumericUpDown.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.topOffsetNumericUpDown.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            -2147483648});
            this.topOffsetNumericUpDown.Name = "numericUpDown5";
            this.topOffsetNumericUpDown.Size = new System.Drawing.Size(51, 20);
            this.topOffsetNumericUpDown.TabIndex = 20;
            this.topOffsetNumericUpDown.ThousandsSeparator = true;
            this.topOffsetNumericUpDown.ValueChanged += new System.EventHandler(this.TopOffsetNumericUpDown_ValueChanged);
            this.topOffsetUnitLabel.AutoSize = true;
            this.topOffsetUnitLabel.Location = new System.Drawing.Point(168, 214);
            this.topOffsetUnitLabel.Name = "label8";
            this.topOffsetUnitLabel.Size = new System.Drawing.Size(18, 13);
            this.topOffsetUnitLabel.TabIndex = 22;
            this.topOffsetUnitLabel.Text = "px";
            this.bottomOffsetUnitLabel.AutoSize = true;
            this.bottomOffsetUnitLabel.Location = new System.Drawing.Point(168, 240);
            this.bottomOffsetUnitLabel.Name = "label9";
            this.bottomOffsetUnitLabel.Size = new System.Drawing.Size(18, 13);
            this.bottomOffsetUnitLabel.TabIndex = 25;
            this.bottomOffsetUnitLabel.Text = "px";
            this.bottomOffsetLabel.AutoSize = true;
            this.bottomOffsetLabel.Location = new System.Drawing.Point(17, 241);
            this.bottomOffsetLabel.Name = "label10";
            this.bottomOffsetLabel.Size = new System.Drawing.Size(72, 13);
            this.bottomOffsetLabel.TabIndex = 24;
            this.bottomOffsetLabel.Text = "Bottom offset:";
            this.bottomOffsetNumericUpDown.Location = new System.Drawing.Point(111, 237);
            this.bottomOffsetNumericUpDown.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.bottomOffsetNumericUpDown.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            -2147483648});
            this.bottomOffsetNumericUpDown.Name = "numericUpDown6";
            this.bottomOffsetNumericUpDown.Size = new System.Drawing.Size(51, 20);
            this.bottomOffsetNumericUpDown.TabIndex = 23;
            this.bottomOffsetNumericUpDown.ThousandsSeparator = true;
            this.bottomOffsetNumericUpDown.ValueChanged += new System.EventHandler(this.BottomOffsetNumericUpDown_ValueChanged);
            this.markerSettingsGroupBox.Controls.Add(this.reportColorPictureBox);
            this.markerSettingsGroupBox.Controls.Add(this.reportColorLabel);
            this.markerSettingsGroupBox.Controls.Add(this.reportColorButton);
            this.markerSettingsGroupBox.Controls.Add(this.borderColorPictureBox);
            this.markerSettingsGroupBox.Controls.Add(this.bottomOffsetUnitLabel);
            this.markerSettingsGroupBox.Controls.Add(this.backColorLabel);
            this.markerSettingsGroupBox.Controls.Add(this.bottomOffsetLabel);
            this.markerSettingsGroupBox.Controls.Add(this.backColorPictureBox);
            this.markerSettingsGroupBox.Controls.Add(this.bottomOffsetNumericUpDown);
            this.markerSettingsGroupBox.Controls.Add(this.backColorButton);
            this.markerSettingsGroupBox.Controls.Add(this.topOffsetUnitLabel);
            this.markerSettingsGroupBox.Controls.Add(this.numericUpDown1);
            this.markerSettingsGroupBox.Controls.Add(this.topOffsetLabel);
            this.markerSettingsGroupBox.Controls.Add(this.radiusNumericUpDown);
            this.markerSettingsGroupBox.Controls.Add(this.topOffsetNumericUpDown);
            this.markerSettingsGroupBox.Controls.Add(this.radiusLabel);
            this.markerSettingsGroupBox.Controls.Add(this.doNotInvertFontColorCheckBox);
            this.markerSettingsGroupBox.Controls.Add(this.borderColorLabel);
            this.markerSettingsGroupBox.Controls.Add(this.opacityLabel);
            this.markerSettingsGroupBox.Controls.Add(this.borderColorButton);
            this.markerSettingsGroupBox.Controls.Add(this.opacityNumericUpDown);
            this.markerSettingsGroupBox.Controls.Add(this.borderThicknessNumericUpDown);
            this.markerSettingsGroupBox.Controls.Add(this.markersLabel);
            this.markerSettingsGroupBox.Controls.Add(this.borderThicknessLabel);
            this.markerSettingsGroupBox.Controls.Add(this.markersComboBox);
            this.markerSettingsGroupBox.Location = new System.Drawing.Point(12, 12);
            this.markerSettingsGroupBox.Name = "groupBox1";
            this.markerSettingsGroupBox.Size = new System.Drawing.Size(410, 296);
            this.markerSettingsGroupBox.TabIndex = 26;
            this.markerSettingsGroupBox.TabStop = false;
            this.markerSettingsGroupBox.Text = "Marker settings:";
            this.reportColorPictureBox.Location = new System.Drawing.Point(83, 264);
            this.reportColorPictureBox.Name = "pictureBox1";
            this.reportColorPictureBox.Size = new System.Drawing.Size(100, 20);
            this.reportColorPictureBox.TabIndex = 27;
            this.reportColorPictureBox.TabStop = false;
            this.reportColorLabel.AutoSize = true;
            this.reportColorLabel.Location = new System.Drawing.Point(16, 268);
            this.reportColorLabel.Name = "label12";
            this.reportColorLabel.Size = new System.Drawing.Size(68, 13);
            this.reportColorLabel.TabIndex = 26;
            this.reportColorLabel.Text = "Report color:";
            this.reportColorButton.Location = new System.Drawing.Point(189, 262);
            this.reportColorButton.Name = "button1";
            this.reportColorButton.Size = new System.Drawing.Size(75, 23);
            this.reportColorButton.TabIndex = 28;
            this.reportColorButton.Text = "Custom...";
            this.reportColorButton.UseVisualStyleBackColor = true;
            this.reportColorButton.Click += new System.EventHandler(this.ReportColorButton_Click);
            this.activeGridSettingsGroupBox.Controls.Add(this.skinLibraryLabel);
            this.activeGridSettingsGroupBox.Controls.Add(this.skinLibraryComboBox);
            this.activeGridSettingsGroupBox.Controls.Add(this.styleLibraryLabel);
            this.activeGridSettingsGroupBox.Controls.Add(this.styleLibraryComboBox);
            this.activeGridSettingsGroupBox.Controls.Add(this.activeViolationGridPropertyGrid);
            this.activeGridSettingsGroupBox.Location = new System.Drawing.Point(12, 314);
            this.activeGridSettingsGroupBox.Name = "ActiveGridSettingsGroupBox";
            this.activeGridSettingsGroupBox.Size = new System.Drawing.Size(410, 472);
            this.activeGridSettingsGroupBox.TabIndex = 27;
            this.activeGridSettingsGroupBox.TabStop = false;
            this.activeGridSettingsGroupBox.Text = "Active Violation Grid Settings:";
            this.styleLibraryLabel.AutoSize = true;
            this.styleLibraryLabel.Location = new System.Drawing.Point(9, 26);
            this.styleLibraryLabel.Name = "label11";
            this.styleLibraryLabel.Size = new System.Drawing.Size(67, 13);
            this.styleLibraryLabel.TabIndex = 2;
            this.styleLibraryLabel.Text = "Style Library:";
            this.styleLibraryComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.styleLibraryComboBox.FormattingEnabled = true;
            this.styleLibraryComboBox.Location = new System.Drawing.Point(82, 23);
            this.styleLibraryComboBox.Name = "StyleLibraryComboBox";
            this.styleLibraryComboBox.Size = new System.Drawing.Size(174, 21);
            this.styleLibraryComboBox.TabIndex = 1;
            this.styleLibraryComboBox.SelectedIndexChanged += new System.EventHandler(this.StyleLibraryComboBox_SelectedIndexChanged);
            this.activeViolationGridPropertyGrid.Location = new System.Drawing.Point(6, 77);
            this.activeViolationGridPropertyGrid.Name = "ActiveViolationGridPropertyGrid";
            this.activeViolationGridPropertyGrid.Size = new System.Drawing.Size(398, 389);
            this.activeViolationGridPropertyGrid.TabIndex = 0;
            this.skinLibraryLabel.AutoSize = true;
            this.skinLibraryLabel.Location = new System.Drawing.Point(9, 53);
            this.skinLibraryLabel.Name = "label13";
            this.skinLibraryLabel.Size = new System.Drawing.Size(65, 13);
            this.skinLibraryLabel.TabIndex = 4;
            this.skinLibraryLabel.Text = "Skin Library:";
            this.skinLibraryComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.skinLibraryComboBox.FormattingEnabled = true;
            this.skinLibraryComboBox.Location = new System.Drawing.Point(82, 50);
            this.skinLibraryComboBox.Name = "SkinLibraryComboBox";
            this.skinLibraryComboBox.Size = new System.Drawing.Size(174, 21);
            this.skinLibraryComboBox.TabIndex = 3;
            this.skinLibraryComboBox.SelectedIndexChanged += new System.EventHandler(this.SkinLibraryComboBox_SelectedIndexChanged);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(436, 797);
            this.Controls.Add(this.activeGridSettingsGroupBox);
            this.Controls.Add(this.markerSettingsGroupBox);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UISettingsForm";
            this.ShowInTaskbar = false;
            this.Text = "Marker Colors";
            ((System.ComponentModel.ISupportInitialize)(this.backColorPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radiusNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.borderColorPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.borderThicknessNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.opacityNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.topOffsetNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bottomOffsetNumericUpDown)).EndInit();
            this.markerSettingsGroupBox.ResumeLayout(false);
            this.markerSettingsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.reportColorPictureBox)).EndInit();
            this.activeGridSettingsGroupBox.ResumeLayout(false);
            this.activeGridSettingsGroupBox.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}

/*
 * Options panel for choosing whether the parser favours speed or memory. The constructor builds
 * the controls and then checks the radio button matching the saved "Optimization" setting.
 * Clicking a button only changes the description text. Refresh later pushes the checked choice to
 * the parser service. Resizing stretches the group box and label to the panel's width.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Support
{
    internal sealed class PerformanceOptionsControl : UserControl, ITitled
    {
        /// <summary>
        /// Serves both as the panel title and as the property group the setting is read from.
        /// </summary>
        private const string groupName = "Performance";

        #region GUI Variables

        private GroupBox configureForGroupBox;
        private RadioButton performanceRadioButton;
        private RadioButton memoryUseRadioButton;
        private Label descriptionLabel;

        #endregion

        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Resolved during field initialization, before the constructor body runs, so
        /// LoadConfiguration can use it.
        /// </summary>
        private IPropertyService propService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));


        public PerformanceOptionsControl()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because it sets Checked on buttons created there.
            LoadConfiguration();
        }


        #region ITitled Members

        public string Title
        {
            get { return groupName; }
        }

        #endregion


        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Forms Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.configureForGroupBox = new GroupBox();
            this.performanceRadioButton = new RadioButton();
            this.memoryUseRadioButton = new RadioButton();
            this.descriptionLabel = new Label();

            this.SuspendLayout();

            // configureForGroupBox
            this.configureForGroupBox.Location = new Point(18, 16);
            this.configureForGroupBox.Name = "ConfigureForGroupBox";
            this.configureForGroupBox.Size = new Size(360, 55);
            this.configureForGroupBox.Text = " Configure for: ";
            this.configureForGroupBox.TabIndex = 8;

            // performanceRadioButton
            this.performanceRadioButton.Checked = true;
            this.performanceRadioButton.Location = new Point(18, 23);
            this.performanceRadioButton.Name = "PerformanceRadioButton";
            this.performanceRadioButton.Size = new Size(140, 22);
            this.performanceRadioButton.TabIndex = 9;
            this.performanceRadioButton.Text = "&Best Performance";
            this.performanceRadioButton.Click += new EventHandler(performanceRadioButton_Click);

            // memoryUseRadioButton
            this.memoryUseRadioButton.Checked = false;
            this.memoryUseRadioButton.Location = new Point(210, 23);
            this.memoryUseRadioButton.Name = "MemoryUseRadioButton";
            this.memoryUseRadioButton.Size = new Size(140, 22);
            this.memoryUseRadioButton.TabIndex = 10;
            this.memoryUseRadioButton.Text = "&Memory Optimization";
            this.memoryUseRadioButton.Click += new EventHandler(memoryUseRadioButton_Click);

            // descriptionLabel
            this.descriptionLabel.Location = new Point(36, 80);
            this.descriptionLabel.Name = "DescriptionLabel";
            this.descriptionLabel.Size = new Size(200, 88);
            this.descriptionLabel.TabIndex = 11;

            this.Controls.Add(this.configureForGroupBox);
            this.configureForGroupBox.Controls.Add(this.performanceRadioButton);
            this.configureForGroupBox.Controls.Add(this.memoryUseRadioButton);
            this.Controls.Add(this.descriptionLabel);

            this.Dock = DockStyle.Fill;
            this.Font = new Font("Tahoma", 8.25F);
            this.Name = "PerformancePanel";
            this.Resize += new EventHandler(PerformancePanel_Resize);
            this.Size = new Size(424, 280);

            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScaleDimensions = new SizeF(6F, 13F);

            this.ResumeLayout(false);
        }

        private void memoryUseRadioButton_Click(object sender, EventArgs e)
        {
            descriptionLabel.Text = "Configure for low memory consumption but slower performance. Recommended for large solutions.";
        }

        private void performanceRadioButton_Click(object sender, EventArgs e)
        {
            descriptionLabel.Text = "Configure for better performance and higher memory consumption. Recommended for small and medium size solutions.";
        }

        private void PerformancePanel_Resize(object sender, EventArgs e)
        {
            // With the designer values this is 23, keeping the memory button on the same row as
            // the performance button.
            int dy = performanceRadioButton.Location.Y;

            memoryUseRadioButton.Location = new Point(memoryUseRadioButton.Location.X, dy);
            // Keeps an 18-pixel right margin; at the designer width of 424 this gives 424 - 18 -
            // 18 = 388.
            configureForGroupBox.Width = this.Width - configureForGroupBox.Location.X - 18;
            // At width 424 the label becomes 424 - 36 - 18 = 370.
            descriptionLabel.Width = this.Width - descriptionLabel.Location.X - 18;
        }
        #endregion


        #region ITitled Members

        /// <summary>
        /// Declared with new, so a call through a Control reference reaches the base Refresh, not
        /// this one.
        /// </summary>
        public new void Refresh()
        {
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

            // If neither button is checked, the parser's current setting is kept.
            if(performanceRadioButton.Checked)
            {
                parserService.Optimization = OptimizeFor.Speed;
            }
            else if(memoryUseRadioButton.Checked)
            {
                parserService.Optimization = OptimizeFor.Memory;
            }
        }
        #endregion


        private void LoadConfiguration()
        {
            string optimize = propService.GetProperty("Optimization", groupName);

            // Case-insensitive; a missing or unrecognized value leaves the designer default of
            // best performance.
            if(string.Compare(optimize, "Performance", true) == 0)
            {
                performanceRadioButton.Checked = true;
                return;
            }
            if(string.Compare(optimize, "Memory", true) == 0)
            {
                // Both buttons share the group box, so checking this one clears the performance
                // button.
                memoryUseRadioButton.Checked = true;
            }            
        }
    }
}

/*
 * Lays out a wizard page as a left image pane holding the step navigation panel and a fill-docked
 * center panel that derived pages reach through CenterPanel.
 */
namespace TalreLio.CodeItRight.Gui.Wizards
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Resources;
    using System.Windows.Forms;
    using Support;

    public class CommonPage : WizardPage
    {
        private PictureBox picLeftPane;
        private StepNavigationPanel StepNavigation;
        private Panel _centerPanel;
        private Container components;

        public CommonPage()
        {
            InitializeComponent();
        }

        protected internal Panel CenterPanel
        {
            get { return _centerPanel; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    ((IDisposable) (components)).Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The center panel is added before the left pane, so the left-docked pane, later in the
        /// collection, is docked first and Fill takes the remaining width.
        /// </summary>
        private void InitializeComponent()
        {
            ResourceManager resources = new ResourceManager(typeof (CommonPage));
            picLeftPane = new PictureBox();
            StepNavigation = new StepNavigationPanel();
            _centerPanel = new Panel();
            _centerPanel.SuspendLayout();
            SuspendLayout();

            StepNavigation.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte) (204)));
            StepNavigation.Location = new Point(17, 124);
            StepNavigation.Name = "StepNavigation";
            StepNavigation.Size = new Size(150, 240);
            StepNavigation.TabStop = false;

            picLeftPane.Dock = DockStyle.Left;
            picLeftPane.BackgroundImage =
                ((Bitmap) (resources.GetObject("picLeftPane.BackgroundImage")));
            picLeftPane.SizeMode = PictureBoxSizeMode.Zoom;
            picLeftPane.Name = "picLeftPane";
            picLeftPane.Size = new Size(175, 400);
            picLeftPane.TabStop = false;
            picLeftPane.Controls.Add(StepNavigation);

            _centerPanel.Dock = DockStyle.Fill;
            _centerPanel.BackColor = Color.FromArgb(243, 242, 238);
            _centerPanel.Name = "_centerPanel";
            _centerPanel.TabStop = false;

            Controls.Add(_centerPanel);
            Controls.Add(picLeftPane);
            Name = "CommonPage";
            Size = new Size(620, 394);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScaleDimensions = new SizeF(6F, 13F);
            _centerPanel.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}

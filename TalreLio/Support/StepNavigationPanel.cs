/*
 * Rebuilds the wizard's list of step captions beside a VerticalProgressBar each time the panel's
 * visibility changes. It scans the owning form's direct child controls for WizardPage instances,
 * adds one styled label per page, records each label's vertical center as a progress offset, then
 * sizes and sets the bar so its pointer lands on the current page. It expects to sit inside a
 * control whose parent is a WizardPage, as CommonPage places it inside its left picture box.
 */
namespace Support
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using TalreLio.CodeItRight.Gui.Wizards;

    internal sealed class StepNavigationPanel : UserControl
    {
        private Container components;
        private VerticalProgressBar progressBarStep;

        public StepNavigationPanel()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.FromArgb(0, SystemColors.MenuHighlight);

            InitializeComponent();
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

        #region Component Designer generated code

        /// <summary>
        /// The bar sits at X 4 and labels start at X 26, leaving a column for the bar left of the
        /// captions.
        /// </summary>
        private void InitializeComponent()
        {
            progressBarStep = new VerticalProgressBar();
            SuspendLayout();
            progressBarStep.Location = new Point(4, 0);
            progressBarStep.Size = new Size(13, 100);
            Controls.Add(progressBarStep);
            Font = new Font("Tahoma", 10F, FontStyle.Regular, GraphicsUnit.Point, ((Byte) (204)));
            Name = "VerticalStepNavigationControl";
            Size = new Size(404, 50);
            VisibleChanged += new EventHandler(OnVisibleChanged);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScaleDimensions = new SizeF(6F, 13F);
            ResumeLayout(false);
        }

        #endregion

        private void OnVisibleChanged(object sender, EventArgs e)
        {
            Form owningForm = FindForm();
            // The grandparent WizardPage's PageIndex marks which step is current.
            int currentPageIndex = ((WizardPage) (Parent.Parent)).PageIndex;
            if (owningForm == null)
                return;
            // Pages are listed in the form's Controls order, not sorted by PageIndex.
            int count = owningForm.Controls.Count;
            SuspendLayout();
            // Labels added on a previous visibility change are removed before the new set is added.
            for (int i = Controls.Count - 1; i >= 0; i--)
            {
                if (Controls[i] is Label)
                {
                    Control oldStep = Controls[i];
                    Controls.RemoveAt(i);
                    oldStep.Dispose();
                }
            }
            int top = 0, labelHeight = 0;
            ArrayList valueOffsets = new ArrayList();
            int wizardPages = 0;
            for (int i = 0; i < count; i++)
            {
                Control wizardPageCandidate = owningForm.Controls[i];
                if (wizardPageCandidate is WizardPage)
                {
                    Label step = new Label();
                    // Labels are 26 pixels narrower than the panel because they start at X 26.
                    step.Size = new Size((Size.Width - 26), 32);
                    // Earlier pages are muted gray, the current page uses window text color, later
                    // pages ControlDark; all share bold Tahoma.
                    if (((WizardPage)wizardPageCandidate).PageIndex < currentPageIndex)
                    {
                        step.ForeColor = Color.FromArgb(87, 102, 106);
                        step.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((Byte)(204)));
                    }
                    else if (((WizardPage)wizardPageCandidate).PageIndex == currentPageIndex)
                    {
                        step.ForeColor = SystemColors.WindowText;
                        step.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((Byte)(204)));
                    }
                    else
                    {
                        step.ForeColor = SystemColors.ControlDark;
                        step.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((Byte)(204)));
                    }
                    step.Location = new Point(26, top);
                    labelHeight = CalculateLabelHeight(step);
                    // Offset is the label's top plus half the font height; e.g. top 32 with a
                    // 14-pixel font gives 39.
                    valueOffsets.Add((step.Location.Y + labelHeight/2));
                    // Taller fonts advance by the 32-pixel label height plus 16, otherwise by 32;
                    // e.g. a 14-pixel font gives tops 0, 32, 64.
                    if (labelHeight > 16)
                        top = ((step.Location.Y) + (step.Height + 16));
                    else
                        top = ((step.Location.Y) + (32));
                    step.Text = ((WizardPage) wizardPageCandidate).PageCaption;
                    Controls.Add(step);
                    wizardPages++;
                }
            }
            // Bar height is the position after the last label plus one font height; with three
            // 14-pixel steps, 96 + 14 = 110.
            progressBarStep.Size = new Size(12, (top + labelHeight));
            int[] valueOffsetArray = new int[wizardPages];
            valueOffsets.CopyTo(valueOffsetArray, 0);
            progressBarStep.SetValueOffsets(valueOffsetArray);
            progressBarStep.Minimum = 0;
            // Maximum is the page count; the bar's offset lookup clamps that to the last index.
            progressBarStep.Maximum = wizardPages;
            // Value indexes the offsets, so the pointer matches the current label only when
            // PageIndex values follow the form's page order starting at zero.
            progressBarStep.Value = currentPageIndex;
            ResumeLayout(false);
        }

        /// <summary>
        /// Returns the font's line height in pixels on the label's device, rounded to an int; the
        /// Graphics is disposed even if measuring throws.
        /// </summary>
        private static int CalculateLabelHeight(Label label)
        {
            Graphics graphics = label.CreateGraphics();
            try
            {
                return Convert.ToInt32(label.Font.GetHeight(graphics));
            }
            finally
            {
                if (graphics != null)
                {
                    graphics.Dispose();
                }
            }
        }
    }
}

namespace TalreLio.GhostDoc.Gui.Wizards
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;
	using System.ComponentModel;

	internal sealed class StepNavigationControl : UserControl
	{
		private IContainer components;

		public StepNavigationControl()
		{
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			this.BackColor = Color.FromArgb(0, Color.Transparent);

			this.InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Wiindows Forms Designer

		private void InitializeComponent()
		{
			this.verticalProgressBar = new TalreLio.GhostDoc.Gui.Wizards.VerticalProgressBar();
			this.SuspendLayout();
			// 
			// verticalProgressBar
			// 
			this.verticalProgressBar.Location = new Point(4, 0);
			this.verticalProgressBar.Size = new System.Drawing.Size(13, 100);
			// 
			// 
			// 
			this.Controls.Add(this.verticalProgressBar);
			this.Font = new System.Drawing.Font("Tahoma", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.Name = "VerticalStepNavigationControl";
			this.Size = new System.Drawing.Size(404, 50);
			Load += this.VerticalStepNavigationControl_Load;
			this.ResumeLayout(false);
		}

		#endregion

		private void VerticalStepNavigationControl_Load(object sender, EventArgs e)
		{
			Form form = this.FindForm();
			int currentStepIndex = ((WizardPage)this.Parent.Parent).PageIndex;

			if (form == null)
			{
				return;
			}

			int totalCount = form.Controls.Count;
			this.SuspendLayout();

			int offset = 0;
			int counter = 0;
			ArrayList stepOffsetsList = new ArrayList();
			int fontHeight = 0;

			for (int i = 0; i < totalCount; i++)
			{
				var wppg = form.Controls[i] as WizardPage;
				if (wppg == null)
				{
					continue;
				}

				var lblStep = new Label();
				lblStep.Size = new System.Drawing.Size(this.ClientSize.Width - 26, 32);

				if (wppg.PageIndex < currentStepIndex)
				{
					lblStep.ForeColor = Color.FromArgb(87, 102, 106);
					lblStep.Font = new System.Drawing.Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
				}
				else if (wppg.PageIndex == currentStepIndex)
				{
					lblStep.ForeColor = Color.DarkRed;
					lblStep.Font = new System.Drawing.Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
				}
				else
				{
					lblStep.ForeColor = Color.Black;
					lblStep.Font = new System.Drawing.Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
				}

				lblStep.Location = new System.Drawing.Point(26, offset);
				fontHeight = GetFontHeight(lblStep);

				stepOffsetsList.Add(lblStep.Top + fontHeight / 2);

				if (fontHeight > 16)
				{
					offset = lblStep.Top + lblStep.Height + 16;
				}
				else
				{
					offset = lblStep.Top + 32;
				}

				lblStep.Text = wppg.PageCaption;
				this.Controls.AddRange(new Control[] { lblStep });
				counter++;
			}

			this.verticalProgressBar.Size = new System.Drawing.Size(12, offset + fontHeight);

			int[] offsets = new int[counter];
			stepOffsetsList.CopyTo(offsets);
			this.verticalProgressBar.SetValueOffsets(offsets);
			this.verticalProgressBar.Minimum = 0;
			this.verticalProgressBar.Maximum = counter;
			this.verticalProgressBar.Value = currentStepIndex;

			this.ResumeLayout(false);
		}

		private static int GetFontHeight(Label lbl)
		{
			Graphics graphics = lbl.CreateGraphics();
			try
			{
				return Convert.ToInt32(lbl.Font.GetHeight(graphics));
			}
			finally
			{
				if (graphics != null)
				{
					graphics.Dispose();
				}
			}
		}

		private VerticalProgressBar verticalProgressBar;
	}
}

/*
 * Lets the user edit two sorted word lists kept in a rule configuration: the "of the" reordering
 * words and the prefix words used with them. The constructor builds the controls, loads both lists
 * into their editors and subscribes to the options dialog's ConfigurationChanged, which swaps in
 * the new configuration and reloads. Refresh writes the editors' contents back into the
 * configuration's collections. Resizing stretches both editors to the panel's right edge and
 * repositions the hint icon whose tooltip shows reordering help.
 */
#region Using

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TalreLio.GhostDoc;

#endregion


namespace DocumentationMaintenance
{
	internal class OfTheReorderingPanel: UserControl, IDescribable
	{
		private const string ControlName = @"""Of the"" Reordering";

		private TalreLio.GhostDoc.Gui.StringListEditBox OfTheWordsEditor;
		private System.Windows.Forms.Label OfTheWordsLabel;
		private TalreLio.GhostDoc.Gui.StringListEditBox OfTheWordAdjectivesEditor;
		private System.Windows.Forms.Label OfTheWordAdjectivesLabel;
		private System.Windows.Forms.PictureBox OfTheWordsHintPictureBox;
		private DevComponents.DotNetBar.SuperTooltip OfTheWordsSuperTooltip;
		private DevComponents.DotNetBar.SuperTooltipInfo OfTheWordsSuperTooltipInfo;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Read by both loading and Refresh; replaced whenever the dialog reports a new
		/// configuration.
		/// </summary>
		private RuleConfiguration ruleCfg;

		public OfTheReorderingPanel(OptionsDialog options, RuleConfiguration ruleCfg)
		{
			this.ruleCfg = ruleCfg;

			// Must run before loading, because the editors are created here.
			InitializeComponent();

			Options_GhostDocReordering_PropertyChanged(ruleCfg);
			options.ConfigurationChanged += new RuleConfigurationAction(Options_ConfigurationChanged);
		}

		public string Description2()
		{
			return ControlName;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.OfTheWordsEditor = new TalreLio.GhostDoc.Gui.StringListEditBox();
			this.OfTheWordsLabel = new System.Windows.Forms.Label();
			this.OfTheWordAdjectivesLabel = new System.Windows.Forms.Label();
			this.OfTheWordAdjectivesEditor = new TalreLio.GhostDoc.Gui.StringListEditBox();
			this.OfTheWordsHintPictureBox = new System.Windows.Forms.PictureBox();
			this.OfTheWordsSuperTooltip = new DevComponents.DotNetBar.SuperTooltip();
			this.SuspendLayout();
			// 
			// OfTheWordsLabel
			// 
			this.OfTheWordsLabel.AutoSize = true;
			this.OfTheWordsLabel.Location = new System.Drawing.Point(18, 10);
			this.OfTheWordsLabel.Name = "OfTheWordsLabel";
			this.OfTheWordsLabel.Size = new System.Drawing.Size(135, 16);
			this.OfTheWordsLabel.TabIndex = 0;
			this.OfTheWordsLabel.Text = "\"Of the\" reordering words:";
			// 
			// OfTheWordsEditor
			// 
			this.OfTheWordsEditor.Location = new System.Drawing.Point(18, 26);
			this.OfTheWordsEditor.Name = "OfTheWordsEditor";
			this.OfTheWordsEditor.Size = new System.Drawing.Size(286, 120);
			this.OfTheWordsEditor.Sorted = true;
			this.OfTheWordsEditor.TabIndex = 1;
			// 
			// OfTheWordAdjectivesLabel
			// 
			this.OfTheWordAdjectivesLabel.AutoSize = true;
			this.OfTheWordAdjectivesLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.OfTheWordAdjectivesLabel.Location = new System.Drawing.Point(18, 156);
			this.OfTheWordAdjectivesLabel.Name = "OfTheWordAdjectivesLabel";
			this.OfTheWordAdjectivesLabel.Size = new System.Drawing.Size(160, 16);
			this.OfTheWordAdjectivesLabel.TabIndex = 3;
			this.OfTheWordAdjectivesLabel.Text = "Prefix words for the reordering:";
			// 
			// OfTheWordAdjectivesEditor
			// 
			this.OfTheWordAdjectivesEditor.Location = new System.Drawing.Point(18, 172);
			this.OfTheWordAdjectivesEditor.Name = "OfTheWordAdjectivesEditor";
			this.OfTheWordAdjectivesEditor.Size = new System.Drawing.Size(286, 120);
			this.OfTheWordAdjectivesEditor.Sorted = true;
			this.OfTheWordAdjectivesEditor.TabIndex = 4;
			// 
			// OfTheWordsHintPictureBox
			// 
			this.OfTheWordsHintPictureBox.Location = new System.Drawing.Point(18, 9);
			this.OfTheWordsHintPictureBox.Name = "OfTheWordsHintPictureBox";
			this.OfTheWordsHintPictureBox.Size = new System.Drawing.Size(16, 16);
			this.OfTheWordsHintPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.OfTheWordsHintPictureBox.Image = UiResources.Hint;
			// 
			// OfTheWordsSuperTooltipInfo
			// 
			this.OfTheWordsSuperTooltipInfo = new DevComponents.DotNetBar.SuperTooltipInfo();
			this.OfTheWordsSuperTooltipInfo.FooterVisible = false;
			this.OfTheWordsSuperTooltipInfo.HeaderText = " ";
			this.OfTheWordsSuperTooltipInfo.HeaderVisible = true;
			this.OfTheWordsSuperTooltipInfo.BodyText = UiResources.HtmlOfTheReordering;
			// 
			// OfTheWordsSuperTooltip
			// 
			this.OfTheWordsSuperTooltip.SetSuperTooltip(this.OfTheWordsHintPictureBox, this.OfTheWordsSuperTooltipInfo);
			this.OfTheWordsSuperTooltip.AntiAlias = false;
			this.OfTheWordsSuperTooltip.DefaultFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.OfTheWordsSuperTooltip.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
			// 
			// OfTheReorderingPanel
			// 
			this.Controls.Add(this.OfTheWordAdjectivesEditor);
			this.Controls.Add(this.OfTheWordAdjectivesLabel);
			this.Controls.Add(this.OfTheWordsEditor);
			this.Controls.Add(this.OfTheWordsLabel);
			this.Controls.Add(this.OfTheWordsHintPictureBox);
			this.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.Name = "OfTheReorderingPanel";
			this.Resize += new System.EventHandler(this.OfTheReorderingPanel_Resize);
			this.Size = new System.Drawing.Size(424, 280);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ResumeLayout(false);

		}
		#endregion

		private void Options_ConfigurationChanged(RuleConfiguration ruleCfg)
		{
			this.ruleCfg = ruleCfg;
			Options_GhostDocReordering_PropertyChanged(ruleCfg);
		}

		private void Options_GhostDocReordering_PropertyChanged(RuleConfiguration ruleCfg)
		{
			StorableStringCollection strings = Options_GhostDocReordering.GetOfTheWordsStrings(ruleCfg);

			// When the configuration returns no list, the editor keeps whatever items it already
			// showed.
			if(strings != null)
			{
				OfTheWordsEditor.Items.Clear();
				OfTheWordsEditor.Items.SetRange(strings);
			}

			strings = Options_GhostDocReordering.GetOfTheWordsAdjectivesStrings(ruleCfg);

			if(strings != null)
			{
				OfTheWordAdjectivesEditor.Items.Clear();
				OfTheWordAdjectivesEditor.Items.SetRange(strings);
			}
		}

		public void Refresh()
		{
			StorableStringCollection strings = Options_GhostDocReordering.GetOfTheWordsStrings(ruleCfg);

			if(strings != null)
			{
				// Clears and refills the collection the configuration hands back instead of
				// assigning a new one.
				strings.Clear();
				strings.AddRange(OfTheWordsEditor.Items.GetStrings());
			}
			
			strings = Options_GhostDocReordering.GetOfTheWordsAdjectivesStrings(ruleCfg);

			if(strings != null)
			{
				strings.Clear();
				strings.AddRange(OfTheWordAdjectivesEditor.Items.GetStrings());
			}
		}

		private void OfTheReorderingPanel_Resize(object sender, EventArgs e)
		{
			// With the designer width of 424 and a left of 18, each editor becomes 406 wide.
			OfTheWordsEditor.Width = Width - OfTheWordsEditor.Left;
			OfTheWordAdjectivesEditor.Width = Width - OfTheWordAdjectivesEditor.Left;
			// This depends on the widths set just above. It keeps the hint icon flush with the
			// editor's right edge, level with the label.
			OfTheWordsHintPictureBox.Left = OfTheWordsEditor.Left + OfTheWordsEditor.TextBoxWidth - OfTheWordsHintPictureBox.Width;
			OfTheWordsHintPictureBox.Top = OfTheWordsLabel.Top;
			// Rebuilt on every resize so the help tooltip follows the current DPI scaling.
			OfTheWordsSuperTooltipInfo.CustomSize = new Size(TalreLio.Core.Utils.ControlScale.DPI(280), TalreLio.Core.Utils.ControlScale.DPI(315));
		}
	}
}

/*
 * Wizard page where the user checks rule targets in a tree shown below an instruction label.
 * PrepareData fills the tree from the hosting NewRuleWizard's Targets, and SaveData hands the
 * tree's value to SetTargets, so the wizard form holds the selection between pages. Both calls do
 * nothing when the page is not on a NewRuleWizard form, and ValidateData always reports success.
 */
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeItRight.Gui.Wizards;
using TalreLio.CodeItRight.RuleDesigner;

namespace Analysis
{
	#region TargetsPage class

	internal sealed class TargetPage : CommonPage
	{
		private System.Windows.Forms.Label InfoLabel;
		private TalreLio.CodeItRight.RuleDesigner.RuleTargetsCheckTree AvailableTargetsTreeView;

		public TargetPage()
		{
            Initialize();
            PageCaption = "Target";
        }

	    #region Visual Studio Form Designer Code

	    void Initialize()
	    {
            AvailableTargetsTreeView = new TalreLio.CodeItRight.RuleDesigner.RuleTargetsCheckTree();
            InfoLabel = new System.Windows.Forms.Label();
            CenterPanel.SuspendLayout();
            InfoLabel.Location = new System.Drawing.Point(10, 12);
            InfoLabel.Name = "InfoLabel";
            InfoLabel.Size = new System.Drawing.Size(350, 20);
            InfoLabel.TabIndex = 1;
            InfoLabel.Text = "Select targets from the list.";
            // The tree sits directly in CenterPanel with no framing panel and fills most of its
            // height: it starts at 48 and is 314 tall, ending at 362 of 394.
            AvailableTargetsTreeView.Location = new System.Drawing.Point(10, 48);
            AvailableTargetsTreeView.Name = "AvailableTargetsTreeView";
            AvailableTargetsTreeView.Size = new System.Drawing.Size(424, 314);
            AvailableTargetsTreeView.TabIndex = 2;
            CenterPanel.Controls.Add(InfoLabel);
            CenterPanel.Controls.Add(AvailableTargetsTreeView);
            CenterPanel.Location = new System.Drawing.Point(175, 0);
            CenterPanel.Name = "CenterPanel";
            CenterPanel.Size = new System.Drawing.Size(445, 394);
            Name = "TargetPage";
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            CenterPanel.ResumeLayout(false);
        }

	    #endregion

        #region UserControl Members

	    public override void PrepareData()
		{
			var wizard = FindForm() as NewRuleWizard;
			if (wizard != null)
			{
				AvailableTargetsTreeView.Value = wizard.Targets();
			}
		}

		public override void SaveData()
		{
			var wizard = FindForm() as NewRuleWizard;
			// When FindForm gives no NewRuleWizard, the user's checks are not stored anywhere.
			if (wizard != null)
			{
				wizard.SetTargets(AvailableTargetsTreeView.Value);
			}
		}

		public override bool ValidateData()
		{
			bool result = true;

			return result;
		}

	    #endregion
	}

	#endregion
}

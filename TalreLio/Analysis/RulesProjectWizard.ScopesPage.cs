/*
 * Wizard page that lets the user tick rule scopes in a check list hosted inside a flat panel.
 * PrepareData copies the scopes from the hosting NewRuleWizard form into the check list, and
 * SaveData writes the check list's value back through SetScopes. Both find the wizard through
 * FindForm, so they do nothing until the page sits on a NewRuleWizard form. ValidateData accepts
 * every state, so this page never blocks navigation.
 */
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeItRight.Gui.Wizards;
using TalreLio.CodeItRight.RuleDesigner;

namespace Analysis
{
	#region ScopesPage class

	internal sealed class ScopePage : CommonPage
	{
		private System.Windows.Forms.Label InfoLabel;
		private TalreLio.CodeItRight.Gui.FlatPanel ScopesPanel;
		private TalreLio.CodeItRight.RuleDesigner.RuleScopesCheckList ScopesCheckList;

		public ScopePage()
		{
            // Initialize runs before PageCaption is set; it builds the controls and places them
            // inside CenterPanel, which the base page supplies.
            Initialize();
            PageCaption = "Scope";
		}

	    #region Visual Studio Form Designer Code

	    void Initialize()
	    {
            InfoLabel = new System.Windows.Forms.Label();
            ScopesPanel = new TalreLio.CodeItRight.Gui.FlatPanel();
            ScopesCheckList = new TalreLio.CodeItRight.RuleDesigner.RuleScopesCheckList();
            // Layout of CenterPanel is suspended while children are added and sized, then resumed
            // at the end without forcing an immediate layout pass.
            CenterPanel.SuspendLayout();
            InfoLabel.Location = new System.Drawing.Point(10, 12);
            InfoLabel.Name = "InfoLabel";
            InfoLabel.Size = new System.Drawing.Size(350, 20);
            InfoLabel.TabIndex = 1;
            InfoLabel.Text = "Select scope from the list.";
            ScopesCheckList.Location = new System.Drawing.Point(8, 10);
            ScopesCheckList.Name = "ScopesCheckList";
            ScopesCheckList.Size = new System.Drawing.Size(412, 150);
            ScopesCheckList.TabIndex = 2;
            ScopesPanel.Location = new System.Drawing.Point(10, 48);
            ScopesPanel.Name = "ScopesPanel";
            ScopesPanel.Size = new System.Drawing.Size(424, 180);
            ScopesPanel.TabIndex = 1;
            // The check list goes into the flat panel's inner Panel, so its location (8, 10) is
            // measured from that panel, not from CenterPanel.
            ScopesPanel.Panel.Controls.Add(ScopesCheckList);
            CenterPanel.Controls.Add(ScopesPanel);
            CenterPanel.Controls.Add(InfoLabel);
            CenterPanel.Location = new System.Drawing.Point(175, 0);
            CenterPanel.Name = "CenterPanel";
            CenterPanel.Size = new System.Drawing.Size(445, 394);
            Name = "ScopePage";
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
				ScopesCheckList.Value = wizard.Scopes();
			}
		}

		public override void SaveData()
		{
			var wizard = FindForm() as NewRuleWizard;
			if (wizard != null)
			{
				wizard.SetScopes(ScopesCheckList.Value);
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

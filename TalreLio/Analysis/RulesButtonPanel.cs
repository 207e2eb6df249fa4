namespace Analysis
{
	using System;
	using System.Windows.Forms;

	using TalreLio.CodeItRight.Sdk.Core.Collections;
	using TalreLio.Core.Services;
	using TalreLio.CodeItRight.RulesEngine.Services;
	using TalreLio.CodeObjectModel.Reflection;

	/// <summary>
	/// The top panel of the excluded-rules page: its Add... button opens AddNewExcludedRulesForm
	/// and adds the chosen rules to the excluded list; the button is disabled once every rule of
	/// the profile is excluded.
	/// </summary>
	internal sealed class RulesButtonPanel : Panel
	{
		private Infragistics.Win.Misc.UltraButton addNewButton;

		public RulesButtonPanel()
		{
			this.addNewButton = new Infragistics.Win.Misc.UltraButton();
			this.addNewButton.Location = new System.Drawing.Point(20, 7);
			this.addNewButton.Name = "AddNewButton";
			this.addNewButton.Size = new System.Drawing.Size(85, 26);
			this.addNewButton.TabIndex = 1;
			this.addNewButton.Text = "&Add...";
			this.addNewButton.Click += new EventHandler(this.AddNewButton_Click);
			this.Controls.Add(this.addNewButton);
			this.RefreshButtonVisibility();
		}

		internal void RefreshButtonVisibility()
		{
			ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
			IProfileService profileService = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
			RulesCollection excluded = gridService != null ? gridService.ExcludedRules : null;
			RulesCollection defaults = profileService != null ? profileService.DefaultRuleInstances : null;
			this.addNewButton.Enabled = excluded == null || defaults == null || excluded.Count < defaults.Count;
		}

		private void AddNewButton_Click(object sender, EventArgs e)
		{
			TalreLio.Core.Utils.WinWrapper wrapper = new TalreLio.Core.Utils.WinWrapper();
			IAmbienceAddInService ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
			wrapper.applicationObject = ambienceService.ApplicationObject;
			using (AddNewExcludedRulesForm form = new AddNewExcludedRulesForm())
			{
				if (form.ShowDialog(wrapper) == DialogResult.OK)
				{
					RulesCollection rules = form.GetSelectedRules();
					if (rules.Count > 0)
					{
						ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
						gridService.AddExcludedRules(rules);
						this.RefreshButtonVisibility();
					}
				}
			}
		}
	}
}

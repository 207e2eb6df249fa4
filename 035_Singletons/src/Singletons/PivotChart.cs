/*
 * A panel with a single Add button that opens the exclusion dialog and merges the chosen projects
 * into the settings service's excluded set. The button stays enabled unless the excluded count
 * equals the solution's project count. UpdateAddButtonState recomputes this at construction and
 * after each successful merge. The panel subscribes to the theme service's ThemeChanged in the
 * constructor and unsubscribes in Dispose, reapplying its visual style on each change.
 */
namespace Singletons
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;
	using Infragistics.Win.Misc;

	using TalreLio.CodeItRight.Gui;
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.Services;
	using TalreLio.Core.Utils;

	internal sealed class PivotChart : UltraPanel
	{
		// the add button
		private UltraButton addButton;
    
		public PivotChart()
		{
			Infragistics.Win.Appearance btnAppearance = new Infragistics.Win.Appearance();
			btnAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
			btnAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;
			btnAppearance.ForeColor = SystemColors.ControlText;

			addButton = new UltraButton();
			addButton.Appearance = btnAppearance;
			addButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2013Button;
			addButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.True;
			addButton.Location = new Point(20, 7);
			addButton.Name = "AddNewButton";
			addButton.Font = Font;
			addButton.Size = new Size(85, 26);
			addButton.TabIndex = 1;
			addButton.Text = "&Add...";
			addButton.Click += new EventHandler(OnAddButtonClick);
			ClientArea.Controls.Add(addButton);

			UpdateAddButtonState();

			// The same service is looked up again in Dispose to remove this handler; while
			// subscribed, the service holds a reference to the panel.
			IThemeService2 styleService = (IThemeService2)ServiceManager.Services.GetService(typeof(IThemeService2));
	    
			if (styleService != null)
			{
				styleService.ThemeChanged += new EventHandler(OnStyleServiceThemeChanged);
			}	
      
			ApplyVisualStyle();
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			IThemeService2 styleService = (IThemeService2)ServiceManager.Services.GetService(typeof(IThemeService2));
	    
			if (styleService != null)
			{
				// Removing a newly created delegate works because delegate equality compares the
				// target and the method.
				styleService.ThemeChanged -= new EventHandler(OnStyleServiceThemeChanged);
			}			
		}

		internal void UpdateAddButtonState()
		{
			bool areCountersTheSame = false;

			TalreLio.CodeObjectModel.Reflection.IProjectService projectService = (TalreLio.CodeObjectModel.Reflection.IProjectService)ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));

			if (projectService != null)
			{
				ISolution solution = projectService.CurrentOpenSolution;

				if (solution != null && solution.Projects != null)
				{
					CodeReviewService settingsService = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
					TalreLio.CodeItRight.Sdk.Core.Collections.ProjectCollection excludedProjects = settingsService.ExcludedProjects as TalreLio.CodeItRight.Sdk.Core.Collections.ProjectCollection;				
					
					if (excludedProjects != null)
					{
						// Only the counts are compared, not the names: 3 projects with 3 excluded
						// disables the button, and 3 projects with 2 excluded enables it.
						if (excludedProjects.Count == solution.Projects.Count)
						{
							areCountersTheSame = true;
						}
					}
				}
			}

			if (areCountersTheSame)
			{
				// Enabled is written only when its value actually changes.
				if (addButton.Enabled)
				{
					addButton.Enabled = false;
				}
			}
			else
			{
				if (!addButton.Enabled)
				{
					addButton.Enabled = true;
				}
			}
		}

		private void OnAddButtonClick(object sender, EventArgs e)
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;

				// The wrapper carries the host's application object from the add-in service and is
				// passed to ShowDialog as the dialog's owner window.
				WinWrapper wrapper = new WinWrapper();

				TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService ambienceService = (TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService)ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService));

				wrapper.applicationObject = ambienceService.ApplicationObject;

				ExcludeProjectsDialog dlg = new ExcludeProjectsDialog();
				try
				{
					if (dlg.ShowDialog(wrapper) == DialogResult.OK)
					{
						TalreLio.CodeItRight.Sdk.Core.Collections.ProjectCollection projects = dlg.GetExcludedProjects();

						if (projects != null)
						{
							if (projects.Count > 0)
							{
								CodeReviewService settingsService = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
								settingsService.UseGlobalSettings = true;

								TalreLio.CodeItRight.Sdk.Core.Collections.ProjectCollection globalProjectList = settingsService.ExcludedProjects as TalreLio.CodeItRight.Sdk.Core.Collections.ProjectCollection;

								// With no stored collection, the dialog's collection becomes the
								// excluded set. Otherwise the selection is appended and the same
								// collection is assigned back, so the property setter runs either
								// way.
								if (globalProjectList == null)
								{
									settingsService.ExcludedProjects = projects;
								}
								else
								{
									globalProjectList.AddRange(projects);

									settingsService.ExcludedProjects = globalProjectList;
								}

								// Recomputed after the merge so the button disables once every
								// project is excluded.
								UpdateAddButtonState();
							}
						}
					}	
				}
				finally
				{
					if (dlg != null)
					{
						dlg.Dispose();
					}
				}
			}
			finally
			{
				// The wait cursor is reset in the outer finally, so it clears even if a service
				// lookup or the dialog throws.
				Cursor.Current = Cursors.Default;
			}
		}

		private void OnStyleServiceThemeChanged(object sender, EventArgs e)
		{
			ApplyVisualStyle();
		}

		private void ApplyVisualStyle()
		{
			// Styles the panel and then its button; this runs at construction and on every theme
			// change.
			UIHelper.SetVisualStyle(this, "TalreLio");
			UIHelper.SetVisualStyle(addButton, "TalreLio");
		}
	}
}

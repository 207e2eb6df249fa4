/*
 * Shows one Add button that opens ExcludedProjectsDialog and merges the projects picked there into
 * the Projects collection of ViolationViewGridService. The button's enabled state is recomputed
 * when the panel is built and again after each merge: it is disabled once that collection holds as
 * many entries as the open solution has projects. The panel subscribes to
 * ThemeService.ThemeChanged in the constructor and unsubscribes in Dispose, so SetColors runs
 * again whenever the theme changes. Every service is fetched through ServiceManager.Services at
 * the moment it is needed.
 */
namespace Analysis
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	using TalreLio.CodeItRight;
	using TalreLio.CodeItRight.Gui;
	using TalreLio.CodeItRight.Sdk.Core;
	using TalreLio.CodeItRight.Sdk.Core.Collections;
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.CodeObjectModel.Source.Document;
    using TalreLio.Core.Services;
    using TalreLio.Core.Utils;
    using Infragistics.Win.Misc;
	using Infragistics.Win;
    using TalreLio.CodeItRight.Sdk.Core.Utils;

	/// <summary>
	/// Panel with a button that opens the project exclusion dialog.
	/// </summary>
	internal sealed class AddProjectPanel : System.Windows.Forms.Panel
    {

		private Infragistics.Win.Misc.UltraButton AddNewButton;

		public AddProjectPanel() {
            // The appearance centres the caption and is filled in before the button exists, so it
            // is assigned to the button in one step.
            Infragistics.Win.Appearance appearance = new Infragistics.Win.Appearance(); appearance.TextHAlign = Infragistics.Win.HAlign.Center; appearance.TextVAlign = Infragistics.Win.VAlign.Middle; appearance.ForceApplyResources = TalreLio.CodeItRight.Sdk.Core.AppearenceManager.DefaultForceApplyResources;
            this.AddNewButton = new Infragistics.Win.Misc.UltraButton();
            this.AddNewButton.Appearance = appearance;
            TalreLio.CodeItRight.Sdk.AddInManagerService.AddInManagerUtils.SetFocusAndSelectOnUltraButton(this.AddNewButton, TalreLio.CodeItRight.Sdk.Core.AppearenceManager.DefaultForceApplyResources, TalreLio.CodeItRight.Sdk.Core.AppearenceManager.DefaultForceApplyResources);
            this.AddNewButton.Location = new System.Drawing.Point(20, 7);
            this.AddNewButton.Name = "AddNewButton";
			// The button takes the panel's font as it is at this point in construction.
			this.AddNewButton.Font = this.Font;
			this.AddNewButton.Size = new System.Drawing.Size(85, 26);
			this.AddNewButton.TabIndex = 1;
			// The ampersand makes Alt+A activate the button.
			this.AddNewButton.Text = "&Add...";
			this.AddNewButton.Click += new System.EventHandler(this.AddNewButton_Click);			
			this.Controls.Add(this.AddNewButton);

			// This must come after the button is created, because it reads and writes
			// AddNewButton.Enabled.
			this.UpdateAddButtonState();

			// If no theme service is registered, the colours are applied only once, by the
			// SetColors call below.
			ThemeService manager = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
			if(manager != null) {
				manager.ThemeChanged += new EventHandler(Manager_ThemeChanged);
			}
			this.SetColors();
		}

        protected override void Dispose(bool disposing)
        {
            base.Dispose( disposing );

			// Removing the handler stops the theme service from keeping a reference to the
			// disposed panel and calling SetColors on it.
			ThemeService manager = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
			if(manager != null) {
				manager.ThemeChanged -= new EventHandler(Manager_ThemeChanged);
			}
        }

		/// <summary>
		/// Only the counts are compared, not the names. For example, with 3 projects open and 3
		/// entries in the service's collection the button is disabled, and with 2 entries it is
		/// enabled. If the project service, the solution, its project list or a ProjectCollection
		/// is missing, the button is left enabled.
		/// </summary>
		internal void UpdateAddButtonState() {
			bool disbaled = false;
			IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
			if(projectService != null) {
				ISolution solution = projectService.CurrentOpenSolution;
				if(solution != null) {
					ProjectListDictionary openProjects = solution.Projects;
					if(openProjects != null) {
						ViolationViewGridService excluderService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
						// The as-cast yields null when Projects is not a ProjectCollection, and
						// that case keeps the button enabled.
						TalreLio.CodeItRight.Sdk.Core.Collections.ProjectCollection projColl = excluderService.Projects as TalreLio.CodeItRight.Sdk.Core.Collections.ProjectCollection;
						if(projColl != null) {
							if(projColl.Count == openProjects.Count) {
								disbaled = true;
							}
						}
					}
				}
			}
			// Enabled is written only when its value actually changes.
			if(disbaled) {
				if(this.AddNewButton.Enabled) {
					this.AddNewButton.Enabled = false; 
				}
			} else {
				if(!this.AddNewButton.Enabled) {
					this.AddNewButton.Enabled = true;
				}
			}
		}

		/// <summary>
		/// The wait cursor is shown while the dialog is open. The default cursor is put back in
		/// the outer finally, even if creating the owner window or the dialog throws.
		/// </summary>
		private void AddNewButton_Click(object sender, System.EventArgs e) {
			try {
				Cursor.Current = Cursors.WaitCursor;

                // The wrapper carries the host's application object and serves as the owner window
                // of the modal dialog.
                TalreLio.Core.Utils.WinWrapper wrapper = new TalreLio.Core.Utils.WinWrapper();
                IAmbienceAddInService ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                wrapper.applicationObject = ambienceService.ApplicationObject;

				ExcludedProjectsDialog form = new ExcludedProjectsDialog();
				try {
					// The dialog returns OK only when at least one project is selected, so a
					// cancel or close changes nothing.
					if(form.ShowDialog(wrapper) == DialogResult.OK) {
						TalreLio.CodeItRight.Sdk.Core.Collections.ProjectCollection projColl = form.ExcludedProjects;
						if(projColl != null) {
							if(projColl.Count > 0) {
								ViolationViewGridService service = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
								service.IsRefreshSuppressed = true;
								TalreLio.CodeItRight.Sdk.Core.Collections.ProjectCollection existing = service.Projects as TalreLio.CodeItRight.Sdk.Core.Collections.ProjectCollection;
								// With no existing collection, the dialog's collection becomes
								// Projects. Otherwise the new entries are appended, and the same
								// collection is assigned back so that the Projects setter still
								// runs.
								if(existing == null) {
									service.Projects = projColl;
								} else {
									existing.AddRange(projColl);
									service.Projects = existing;
								}
								// For example, with 3 projects open and 1 already listed, adding 2
								// gives 3 entries, which equals 3, so the button turns off.
								this.UpdateAddButtonState();
							}
						}
					}
				} finally {
                    if (null != form)
                    {
                        form.Dispose();
                    }
                }
			} finally {
				Cursor.Current = Cursors.Default;
			}
		}

		private void Manager_ThemeChanged(object sender, System.EventArgs e) {
			this.SetColors();
		}

		private void SetColors() {
			// The custom theme colours and button style are applied only when Version equals one
			// of these four strings. For any other value the button keeps its default styling.
			if(TalreLio.Core.Constants.Version.Equals("11.0") || TalreLio.Core.Constants.Version.Equals("12.0") || TalreLio.Core.Constants.Version.Equals("14.0") || TalreLio.Core.Constants.Version.Equals("15.0")) {
				this.AddNewButton.UseOsThemes = DefaultableBoolean.False; 
				ThemeService manager = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
				this.AddNewButton.Appearance.ForeColor = manager.GetPlainTextForeColor();
				this.AddNewButton.Appearance.BackColor = manager.GetButtonFaceColor();
				this.AddNewButton.ButtonStyle = UIElementButtonStyle.WindowsVistaButton; 
			}            
		}
	}
}

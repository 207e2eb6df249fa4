/*
 * A modal form that lists the open solution's projects which are not already in the settings
 * service's excluded set, and hands the user's selection back as a new project collection. The
 * constructor builds the controls and fills the sorted, multi-select list. It then runs the
 * selection handler once, so Exclude starts disabled. Double-clicking an item, or pressing Exclude
 * with at least one item selected, closes the form with OK. The caller then reads
 * GetExcludedProjects before disposing the form.
 */
namespace Singletons
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using Infragistics.Win.Misc;
	using TalreLio.CodeItRight.Gui;
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.Services;
	using TalreLio.Core.Utils;

	internal sealed class ExcludeProjectsDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label InfoLabel;
		private TalreLio.CodeItRight.Gui.FlatListBox ProjectsListBox;
		private Infragistics.Win.Misc.UltraButton OKButton;
		private Infragistics.Win.Misc.UltraButton CancelBtn;
		private System.ComponentModel.Container components;

		public ExcludeProjectsDialog()
		{
			InitializeComponent();
			UIHelper.SetFormFont(this, MarkerImages.App);
			InitializeProjects();
			ProjectsListBox_SelectedIndexChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Builds a fresh collection from the selected strings, adding each name with true and a
		/// null note; non-string items are skipped, and an empty selection gives an empty
		/// collection, not null.
		/// </summary>
		public TalreLio.CodeItRight.Sdk.Core.Collections.ProjectCollection GetExcludedProjects()
		{
			TalreLio.CodeItRight.Sdk.Core.Collections.ProjectCollection projects = new TalreLio.CodeItRight.Sdk.Core.Collections.ProjectCollection();

			if (ProjectsListBox != null)
			{
				ListBox.SelectedObjectCollection items = ProjectsListBox.ListBox.SelectedItems;

				if (items != null)
				{
					for (int i = items.Count, k = 0; k < i; k++)
					{
						string item = items[k] as string;

						if (item != null)
						{
							projects.Add(item, true, (TalreLio.CodeItRight.Sdk.Core.Rules.Note)null);
						}
					}
				}
			}

			return projects;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.OKButton = new Infragistics.Win.Misc.UltraButton();
			this.CancelBtn = new Infragistics.Win.Misc.UltraButton();
			this.InfoLabel = new System.Windows.Forms.Label();
			this.ProjectsListBox = new TalreLio.CodeItRight.Gui.FlatListBox();
			this.SuspendLayout();
			// 
			// OKButton
			// 
			this.OKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.OKButton.Location = new System.Drawing.Point(98, 271);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new System.Drawing.Size(74, 25);
			this.OKButton.TabIndex = 4;
			this.OKButton.Text = "Exclude";
			this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
			// 
			// CancelBtn
			// 
			this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.Location = new System.Drawing.Point(178, 271);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.Size = new System.Drawing.Size(74, 25);
			this.CancelBtn.TabIndex = 5;
			this.CancelBtn.Text = "Cancel";
			this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
			// 
			// InfoLabel
			// 
			this.InfoLabel.Location = new System.Drawing.Point(10, 12);
			this.InfoLabel.Name = "InfoLabel";
			this.InfoLabel.Size = new System.Drawing.Size(242, 42);
			this.InfoLabel.TabIndex = 1;
			this.InfoLabel.Text = "Select project(s) to exclude:\n(use Shift and Ctrl to select multiple items)";
			// 
			// ProjectsListBox
			// 
			this.ProjectsListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.ProjectsListBox.Location = new System.Drawing.Point(10, 48);
			this.ProjectsListBox.Name = "ProjectsListBox";
			this.ProjectsListBox.Size = new System.Drawing.Size(242, 212);
			this.ProjectsListBox.TabIndex = 2;
			this.ProjectsListBox.ListBox.Sorted = true;
			this.ProjectsListBox.ListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.ProjectsListBox.ListBox.SelectedIndexChanged += new System.EventHandler(this.ProjectsListBox_SelectedIndexChanged);
			this.ProjectsListBox.ListBox.DoubleClick += new System.EventHandler(this.ProjectsListBox_DoubleClick);
			// 
			// ExcludeProjectsDialog
			// 
			this.AcceptButton = this.OKButton;
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(261, 305);
			this.Controls.Add(this.ProjectsListBox);
			this.Controls.Add(this.InfoLabel);
			this.Controls.Add(this.OKButton);
			this.Controls.Add(this.CancelBtn);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Font = TalreLio.CodeItRight.Gui.FontProvider.GetControlFont("Tahoma", 8.25F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "AddNewExcludedProjectsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Exclude Project(s)";
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ResumeLayout(false);
		}

		private void ProjectsListBox_DoubleClick(object sender, EventArgs e)
		{
			OKButton.PerformClick();
		}

		private void ProjectsListBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Exclude is enabled only while at least one item is selected; a null selection
			// collection counts as none.
			OKButton.Enabled = ProjectsListBox.ListBox.SelectedItems != null ? ProjectsListBox.ListBox.SelectedItems.Count > 0 : false;
		}

		private void CancelBtn_Click(object sender, EventArgs e)
		{
			// CancelBtn also carries DialogResult.Cancel, so closing here reports Cancel to
			// ShowDialog.
			Close();
		}

		private void OKButton_Click(object sender, EventArgs e)
		{
			// The selection is checked again here, so an empty selection leaves the dialog open
			// with its result unset.
			if (ProjectsListBox.ListBox.SelectedItems.Count > 0)
			{
				DialogResult = DialogResult.OK;

				Close();
			}			
		}

		private void InitializeProjects()
		{
			SuspendLayout();

			try
			{
				ProjectsListBox.ListBox.Items.Clear();

				// A null anywhere along this chain (project service, solution, project dictionary,
				// settings service) leaves the list empty. A null excluded set lists every
				// project. For example, projects A, B and C with A excluded list only B and C.
				TalreLio.CodeObjectModel.Reflection.IProjectService projectService = (TalreLio.CodeObjectModel.Reflection.IProjectService)ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));

				if (projectService != null)
				{
					ISolution solution = projectService.CurrentOpenSolution;

					if (solution != null)
					{
						ProjectListDictionary projectDictionary = solution.Projects;

						if (projectDictionary != null)
						{
							CodeReviewService settingsService = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));

							if (settingsService != null)
							{
								TalreLio.CodeItRight.Sdk.Core.Collections.ProjectCollection excludedProjects = settingsService.ExcludedProjects as TalreLio.CodeItRight.Sdk.Core.Collections.ProjectCollection;

								for (int i = projectDictionary.Count, k = 0; k < i; k++)
								{
									IProject project = projectDictionary[k];

									if (project != null)
									{
										if (excludedProjects != null)
										{
											if (excludedProjects.ContainsKey(project.Name))
											{
												continue;
											}
										}

										ProjectsListBox.ListBox.Items.Add(project.Name);
									}
								}					
							}					
						}
					}
				}	        
			}
			finally
			{
				// Layout resumes in finally, so a throwing service call cannot leave the form with
				// its layout suspended.
				ResumeLayout(false);
			}
		}
	}
}

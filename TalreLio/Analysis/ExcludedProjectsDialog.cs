/*
 * Lists the names of the open solution's projects that are not already keys in
 * ViolationViewGridService.Projects, and lets the user select several of them. The Exclude button
 * is enabled only while something is selected. The OK result is set only in OKButton_Click, and
 * double-clicking an item goes through that same handler. The caller reads ExcludedProjects after
 * ShowDialog returns OK and before it disposes the form.
 */
namespace Analysis
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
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
    

	/// <summary>
	/// Dialog that lets the user pick open projects to exclude.
	/// </summary>
	internal sealed class ExcludedProjectsDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label InfoLabel;
		private TalreLio.CodeItRight.Gui.FlatListBox ProjectsListBox;
		private UltraButton OKButton;
		private UltraButton CancelBtn;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		public ExcludedProjectsDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            this.Icon = IconResources.App;
			// The list is filled first, so the forced handler call then finds no selection and
			// disables Exclude.
			PopulateProjectList();
			ProjectsListBox_SelectedIndexChanged(this, System.EventArgs.Empty);
		}

		/// <summary>
		/// Each read builds a new collection from the current selection, so the value must be read
		/// before the form is disposed. With nothing selected it returns an empty collection, not
		/// null.
		/// </summary>
		public TalreLio.CodeItRight.Sdk.Core.Collections.ProjectCollection ExcludedProjects {
			get {
				TalreLio.CodeItRight.Sdk.Core.Collections.ProjectCollection results = new TalreLio.CodeItRight.Sdk.Core.Collections.ProjectCollection();
				if(this.ProjectsListBox != null) {
					ListBox.SelectedObjectCollection selectedCol = this.ProjectsListBox.ListBox.SelectedItems;
					if(selectedCol != null) {
	                    for (int i = selectedCol.Count, j = 0; j < i; j++)
	                    {
							// Items are added as project-name strings in PopulateProjectList, so
							// anything else is skipped.
							string item = selectedCol[j] as string;
							if(item != null) {
								results.Add(item, true, null);
							}
						}
					}
				}
				return results;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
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
			this.ProjectsListBox.ListBox.IntegralHeight = true;
			this.ProjectsListBox.ListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.ProjectsListBox.ListBox.SelectedIndexChanged += new System.EventHandler(this.ProjectsListBox_SelectedIndexChanged);
			this.ProjectsListBox.ListBox.DoubleClick += new System.EventHandler(this.ProjectsListBox_DoubleClick);
			// 
			// ExcludedProjectsDialog
			// 
			this.AcceptButton = this.OKButton;
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(261, 305);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.ProjectsListBox,
																		  this.InfoLabel,
																		  this.OKButton,
																		  this.CancelBtn});
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "AddNewExcludedProjectsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Exclude Project(s)";
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ResumeLayout(false);

		}
		#endregion

		private void ProjectsListBox_DoubleClick(object sender, System.EventArgs e)
		{
			// Double-clicking reuses the Exclude path rather than closing the form directly.
			this.OKButton.PerformClick();
		}

		private void ProjectsListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The button is enabled when one or more items are selected, and disabled when the
			// selection is cleared.
			this.OKButton.Enabled = (this.ProjectsListBox.ListBox.SelectedItems != null && this.ProjectsListBox.ListBox.SelectedItems.Count > 0);
		}

		private void CancelBtn_Click(object sender, System.EventArgs e)
		{
			// CancelBtn.DialogResult is Cancel, so ShowDialog returns Cancel.
			this.Close();
		}

		private void OKButton_Click(object sender, System.EventArgs e) {
			// This check ensures an OK result is never produced with an empty selection.
			if(this.ProjectsListBox.ListBox.SelectedItems.Count > 0) {
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		/// <summary>
		/// The list is cleared and then refilled in solution order. For example, with A, B and C
		/// open and B already a key in the service's collection, the list shows A and C. If any
		/// service, the solution or its project list is missing, the list stays empty.
		/// </summary>
		private void PopulateProjectList() {
			this.SuspendLayout();
			try {
				this.ProjectsListBox.ListBox.Items.Clear();
				IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
				if(projectService != null) {
                    ISolution solution = projectService.CurrentOpenSolution;
					if(solution != null) {
						ProjectListDictionary openProjects = solution.Projects;
						if(openProjects != null) {
							ViolationViewGridService excluderService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
							if(excluderService != null) {								
								TalreLio.CodeItRight.Sdk.Core.Collections.ProjectCollection selectedProjects = excluderService.Projects as TalreLio.CodeItRight.Sdk.Core.Collections.ProjectCollection;
                                for (int i = openProjects.Count, j = 0; j < i; j++)
                                {
									IProject proj = openProjects[j];
									if(proj != null) {
										if(selectedProjects != null) {
											if(selectedProjects.ContainsKey(proj.Name)) {
												continue;
											}
										}
										this.ProjectsListBox.ListBox.Items.Add(proj.Name);
									}
								}
							}
						}
					}
				}
			}
			finally {
				// Layout resumes in the finally block, so a throwing service call cannot leave the
				// form's layout suspended.
				this.ResumeLayout(false);
			}
		}
	}
}

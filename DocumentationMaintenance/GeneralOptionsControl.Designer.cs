using System;
using System.Drawing;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
	internal partial class GeneralOptionsControl
	{
		private const string PanelName = "General";
		private System.Windows.Forms.CheckBox SearchInheritedCommentsOnlyWithinProjectCheckBox;
		private System.Windows.Forms.PictureBox SearchInheritedCommentsOnlyWithinProjectHintPictureBox;
		private System.Windows.Forms.CheckBox UseInheritdocTagCheckBox;
		private System.Windows.Forms.PictureBox UseInheritdocTagPictureBox;
		private DevComponents.DotNetBar.SuperTooltip SuperTooltip;
		private DevComponents.DotNetBar.SuperTooltipInfo SearchInheritedCommentsOnlyWithinProjectTooltipInfo;
		private DevComponents.DotNetBar.SuperTooltipInfo UseInheritdocTooltipInfo;
		private System.ComponentModel.IContainer components;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
		
		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SearchInheritedCommentsOnlyWithinProjectCheckBox = new System.Windows.Forms.CheckBox();
			this.SearchInheritedCommentsOnlyWithinProjectHintPictureBox = new System.Windows.Forms.PictureBox();
			this.UseInheritdocTagCheckBox = new System.Windows.Forms.CheckBox();
			this.UseInheritdocTagPictureBox = new System.Windows.Forms.PictureBox();
			this.SuperTooltip = new DevComponents.DotNetBar.SuperTooltip();
			this.SuspendLayout();
			// 
			// SearchInheritedCommentsOnlyWithinProjectCheckBox
			// 
			this.SearchInheritedCommentsOnlyWithinProjectCheckBox.AutoSize = true;
			this.SearchInheritedCommentsOnlyWithinProjectCheckBox.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.SearchInheritedCommentsOnlyWithinProjectCheckBox.Location = new System.Drawing.Point(18, 18);
			this.SearchInheritedCommentsOnlyWithinProjectCheckBox.Name = "SearchInheritedCommentsOnlyWithinProjectCheckBox";
			this.SearchInheritedCommentsOnlyWithinProjectCheckBox.Size = new System.Drawing.Size(400, 22);
			this.SearchInheritedCommentsOnlyWithinProjectCheckBox.TabIndex = 1;
			this.SearchInheritedCommentsOnlyWithinProjectCheckBox.Text = "Search for inherited comments only within the project";
			// 
			// SearchInheritedCommentsOnlyWithinProjectHintPictureBox
			// 
			this.SearchInheritedCommentsOnlyWithinProjectHintPictureBox.Location = new System.Drawing.Point(18, 9);
			this.SearchInheritedCommentsOnlyWithinProjectHintPictureBox.Name = "SearchInheritedCommentsOnlyWithinProjectHintPictureBox";
			this.SearchInheritedCommentsOnlyWithinProjectHintPictureBox.Size = new System.Drawing.Size(16, 16);
			this.SearchInheritedCommentsOnlyWithinProjectHintPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.SearchInheritedCommentsOnlyWithinProjectHintPictureBox.Image = UiResources.Hint;
			this.SearchInheritedCommentsOnlyWithinProjectTooltipInfo = new DevComponents.DotNetBar.SuperTooltipInfo();
			this.SearchInheritedCommentsOnlyWithinProjectTooltipInfo.HeaderVisible = false;
			this.SearchInheritedCommentsOnlyWithinProjectTooltipInfo.FooterText = " ";
			this.SearchInheritedCommentsOnlyWithinProjectTooltipInfo.FooterVisible = true;
			this.SearchInheritedCommentsOnlyWithinProjectTooltipInfo.BodyText = "<p>When turned ON, this allows to improve LorvoLor <b>Document This</b> performan" +
"ce executing first time on a large solution (at the expense of potentially missi" +
"ng base members outside of the project). The default behavior for LorvoLor to lo" +
"ok for base members within the complete solution.</p>";
			this.SuperTooltip.SetSuperTooltip(this.SearchInheritedCommentsOnlyWithinProjectHintPictureBox, this.SearchInheritedCommentsOnlyWithinProjectTooltipInfo);
			// 
			// UseInheritdocTagCheckBox
			// 
			this.UseInheritdocTagCheckBox.AutoSize = true;
			this.UseInheritdocTagCheckBox.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.UseInheritdocTagCheckBox.Location = new System.Drawing.Point(18, 38);
			this.UseInheritdocTagCheckBox.Name = "UseInheritdocTagCheckBox";
			this.UseInheritdocTagCheckBox.Size = new System.Drawing.Size(400, 22);
			this.UseInheritdocTagCheckBox.TabIndex = 1;
			this.UseInheritdocTagCheckBox.Text = "Use <inheritdoc /> tag for inherited comments";
			// 
			// UseInheritdocTagPictureBox
			// 
			this.UseInheritdocTagPictureBox.Location = new System.Drawing.Point(18, 29);
			this.UseInheritdocTagPictureBox.Name = "UseInheritdocTagPictureBox";
			this.UseInheritdocTagPictureBox.Size = new System.Drawing.Size(16, 16);
			this.UseInheritdocTagPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.UseInheritdocTagPictureBox.Image = UiResources.Hint;
			this.UseInheritdocTooltipInfo = new DevComponents.DotNetBar.SuperTooltipInfo();
			this.UseInheritdocTooltipInfo.HeaderVisible = false;
			this.UseInheritdocTooltipInfo.FooterText = " ";
			this.UseInheritdocTooltipInfo.FooterVisible = true;
			this.UseInheritdocTooltipInfo.BodyText = "<p>When checked, LorvoLor will insert the  &lt;inheritdoc /&gt; tag instead" +
" of copying the base member documentation.</p><p><b>Note:</b> &lt;inheritdoc /&g" +
"t; is a custom tag and you must use LorvoLor to generate help documentation and " +
"VS Intellisense files.</p>";
			this.SuperTooltip.SetSuperTooltip(this.UseInheritdocTagPictureBox, this.UseInheritdocTooltipInfo);
			// 
			// SuperTooltip
			// 
			this.SuperTooltip.AntiAlias = false;
			this.SuperTooltip.BodyFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.SuperTooltip.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
			// 
			// GeneralOptionsControl
			// 
			this.Controls.Add(this.SearchInheritedCommentsOnlyWithinProjectCheckBox);
			this.Controls.Add(this.SearchInheritedCommentsOnlyWithinProjectHintPictureBox);
			this.Controls.Add(this.UseInheritdocTagCheckBox);
			this.Controls.Add(this.UseInheritdocTagPictureBox);
			this.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.Name = "SolutionGeneralPanel";
			this.Size = new System.Drawing.Size(424, 280);
			this.Load += new System.EventHandler(this.OnLoad);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScroll = false;
		}


		#endregion

		private void OnLoad(object sender, EventArgs e)
		{
			SearchInheritedCommentsOnlyWithinProjectHintPictureBox.Left =
				SearchInheritedCommentsOnlyWithinProjectCheckBox.Left + SearchInheritedCommentsOnlyWithinProjectCheckBox.Width + TalreLio.Core.Utils.ControlScale.DPI(2);
			SearchInheritedCommentsOnlyWithinProjectHintPictureBox.Top = SearchInheritedCommentsOnlyWithinProjectCheckBox.Top;
			SearchInheritedCommentsOnlyWithinProjectTooltipInfo.CustomSize = new Size(TalreLio.Core.Utils.ControlScale.DPI(360), TalreLio.Core.Utils.ControlScale.DPI(100));

			UseInheritdocTagCheckBox.Top =
				SearchInheritedCommentsOnlyWithinProjectCheckBox.Top + SearchInheritedCommentsOnlyWithinProjectCheckBox.Height + TalreLio.Core.Utils.ControlScale.DPI(4);
			UseInheritdocTagPictureBox.Left =
				UseInheritdocTagCheckBox.Left + UseInheritdocTagCheckBox.Width + TalreLio.Core.Utils.ControlScale.DPI(2);
			UseInheritdocTagPictureBox.Top = UseInheritdocTagCheckBox.Top;
			UseInheritdocTooltipInfo.CustomSize = new Size(TalreLio.Core.Utils.ControlScale.DPI(360), TalreLio.Core.Utils.ControlScale.DPI(105));

		}

		public new void Refresh()
		{
			var spService = TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.Spelling.Services.SolutionPropertyService)) as TalreLio.Spelling.Services.SolutionPropertyService;
			if (spService != null) {
				spService.SetGeneralProperty("SearchInheritedCommentsOnlyWithinProject", new TalreLio.CodeObjectModel.Reflection.GeneralProperty("SearchInheritedCommentsOnlyWithinProject", SearchInheritedCommentsOnlyWithinProjectCheckBox.Checked.ToString(), "Search for inherited comments only within current project", "Boolean"));
				spService.SetGeneralProperty("UseInheritdocTag", new TalreLio.CodeObjectModel.Reflection.GeneralProperty("UseInheritdocTag", UseInheritdocTagCheckBox.Checked.ToString(), "Use &lt;inheritdoc /&gt; tag for inherited comments  instead of copying the base member documentation", "Boolean"));
			}
		}

        private void InitializeSettings()
        {
			if (((TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService))).CurrentOpenSolution == null) {
                SearchInheritedCommentsOnlyWithinProjectCheckBox.Enabled = false;
                UseInheritdocTagCheckBox.Enabled = false;
                return;
            }
			var spService = TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.Spelling.Services.SolutionPropertyService)) as TalreLio.Spelling.Services.SolutionPropertyService;
            if (spService != null) {
				SearchInheritedCommentsOnlyWithinProjectCheckBox.Checked = spService.GetGeneralProperty("SearchInheritedCommentsOnlyWithinProject", false);

                var inheritdocTagFlag = spService.GetGeneralProperty("UseInheritdocTag", false);
                if(!inheritdocTagFlag && spService.GetGeneralProperty("UseInheritdocTag", true))
                {
                    inheritdocTagFlag = (bool)((XmlUserSettingsService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(XmlUserSettingsService))).GetTypedProperty("UseInheritdocTag", false);
                }
                UseInheritdocTagCheckBox.Checked = inheritdocTagFlag;
            }
        }
	}
}

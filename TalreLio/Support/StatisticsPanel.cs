using System.Drawing;
using System.Windows.Forms;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Support 
{
	/// <summary>
	/// Summary description for StatisticsPanel.
	/// </summary>
	sealed class StatisticsPanel : UserControl, ITitled
	{
		CheckBox StatisticsCheckBox;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		System.ComponentModel.Container components = null;

        const string PanelTitle = "Statistics";
        /// <summary>
        /// The field initializer runs before the constructor body, so the service is available when
        /// LoadProperties runs.
        /// </summary>
        IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

		public StatisticsPanel()
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			// This must follow InitializeComponent, because the checkbox is created there and
			// would still be null before it.
			LoadProperties();
		}

		public string Title
		{
			get
			{
				return PanelTitle;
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
		
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		void InitializeComponent()
		{
			this.StatisticsCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// StatisticsCheckBox
			// 
			this.StatisticsCheckBox.Location = new System.Drawing.Point(18, 16);
			this.StatisticsCheckBox.Name = "StatisticsCheckBox";
			this.StatisticsCheckBox.Size = new System.Drawing.Size(200, 22);
			this.StatisticsCheckBox.TabIndex = 6;
			this.StatisticsCheckBox.Text = "&Collect local usage statistics";
			this.Controls.Add(this.StatisticsCheckBox);
			// 
			// StatisticsPanel
			// 
			this.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.Name = "GeneralPanel";
			this.Size = new System.Drawing.Size(424, 280);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ResumeLayout(false);
		}
		#endregion

        public void Refresh()
		{	
			// This writes under the same key that LoadProperties reads, so the saved state is what
			// the page shows next time.
			propertyService.SetProperty("SendStatistics", StatisticsCheckBox.Checked.ToString());
		}
		
		void LoadProperties()
		{
			// The checkbox starts checked when nothing is stored under this key. The cast throws
			// if the stored value is not a bool.
			StatisticsCheckBox.Checked = propertyService.GetProperty("SendStatistics", true);
		}
	}
}

/*
 * A WinForms options panel with six check boxes that mirror boolean settings held in the shared
 * property service. The constructor builds the controls and then loads each box from the service,
 * so the stored values show as soon as the panel exists. Refresh goes the other way and writes
 * every box's state back as the string from bool.ToString, so edits are kept only once a caller
 * invokes it. The keys read in ApplyDefaultSettings and written in Refresh must match for a
 * setting to round-trip.
 */
namespace Support
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	using ActiproSoftware.SyntaxEditor;

	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.Services;


	//========================================================
	/// <summary>
	/// Used to specify what to exclude in code analysis and styles.
	/// </summary>
	//========================================================
	internal sealed class AttributeUsagePanel : System.Windows.Forms.UserControl,
		ITitled
	{
		//--------------------------------------------------------
		// constants
		//--------------------------------------------------------

		private const string PanelName = "Exclude";

		//--------------------------------------------------------
		// member variables
		//--------------------------------------------------------
		
		private System.Windows.Forms.CheckBox checkBoxExcludeDesignerFiles;
		private System.Windows.Forms.CheckBox checkBoxPreserveWSInterface;
		private System.Windows.Forms.Label labelAttributes;
		private System.Windows.Forms.CheckBox checkBoxRequireExcludeComments;
		private System.Windows.Forms.CheckBox checkBoxSuppressMessageAttributeUsage;
		private System.Windows.Forms.CheckBox checkBoxCompilerGeneratedAttributeUsage;
		private System.Windows.Forms.CheckBox checkBoxGeneratedCodeAttributeUsage;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		
		// property service
		private IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(
			typeof(IPropertyService));
		
		#region Constructors

		/// <summary>
		/// InitializeComponent must run first, because ApplyDefaultSettings assigns to the check
		/// boxes and they are null until it creates them.
		/// </summary>
		public AttributeUsagePanel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// apply default settings
			this.ApplyDefaultSettings();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Caption for the ITitled contract; it returns the fixed PanelName constant whatever the
		/// current settings are.
		/// </summary>
		public string Title
		{
			get
			{
				return PanelName;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Owned components are released only when disposing is true, and the base control is
		/// disposed in every case.
		/// </summary>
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


		#region InitializeComponent

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.checkBoxExcludeDesignerFiles = new System.Windows.Forms.CheckBox();
			this.checkBoxPreserveWSInterface = new System.Windows.Forms.CheckBox();
			this.labelAttributes = new System.Windows.Forms.Label();
			this.checkBoxRequireExcludeComments = new System.Windows.Forms.CheckBox();
			this.checkBoxSuppressMessageAttributeUsage = new System.Windows.Forms.CheckBox();
			this.checkBoxCompilerGeneratedAttributeUsage = new System.Windows.Forms.CheckBox();
			this.checkBoxGeneratedCodeAttributeUsage = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// checkBoxExcludeDesignerFiles
			// 
			this.checkBoxExcludeDesignerFiles.Location = new System.Drawing.Point(18, 16);
			this.checkBoxExcludeDesignerFiles.Name = "ExcludeDesignerFilesCheckBox";
			this.checkBoxExcludeDesignerFiles.Size = new System.Drawing.Size(368, 22);
			this.checkBoxExcludeDesignerFiles.TabIndex = 1;
			this.checkBoxExcludeDesignerFiles.Text = "Exclude *.Designer files";
			// 
			// checkBoxPreserveWSInterface
			// 
			this.checkBoxPreserveWSInterface.Location = new System.Drawing.Point(18, 42);
			this.checkBoxPreserveWSInterface.Name = "PreserveWSInterfaceCheckBox";
			this.checkBoxPreserveWSInterface.Size = new System.Drawing.Size(368, 22);
			this.checkBoxPreserveWSInterface.TabIndex = 2;
			this.checkBoxPreserveWSInterface.Text = "Preserve Web Service interface and public methods";
			// 
			// checkBoxRequireExcludeComments
			// 
			this.checkBoxRequireExcludeComments.Location = new System.Drawing.Point(18, 68);
			this.checkBoxRequireExcludeComments.Name = "RequireExcludeCommentsCheckBox";
			this.checkBoxRequireExcludeComments.Size = new System.Drawing.Size(368, 22);
			this.checkBoxRequireExcludeComments.TabIndex = 3;
			this.checkBoxRequireExcludeComments.Text = "Require exclude comments";
			// 
			// labelAttributes
			// 
			this.labelAttributes.Location = new System.Drawing.Point(16, 110);
			this.labelAttributes.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			this.labelAttributes.Name = "AttributesLabel";
			this.labelAttributes.Size = new System.Drawing.Size(266, 22);
			this.labelAttributes.Text = "Attributes:";
			// 
			// checkBoxSuppressMessageAttributeUsage
			// 
			this.checkBoxSuppressMessageAttributeUsage.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.checkBoxSuppressMessageAttributeUsage.Location = new System.Drawing.Point(18, 138);
			this.checkBoxSuppressMessageAttributeUsage.Name = "SuppressMessageAttributeUsageCheckBox";
			this.checkBoxSuppressMessageAttributeUsage.Size = new System.Drawing.Size(368, 22);
			this.checkBoxSuppressMessageAttributeUsage.TabIndex = 4;
			this.checkBoxSuppressMessageAttributeUsage.Text = "Use &SuppressMessage attribute to exclude";
			// 
			// checkBoxCompilerGeneratedAttributeUsage
			// 
			this.checkBoxCompilerGeneratedAttributeUsage.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.checkBoxCompilerGeneratedAttributeUsage.Location = new System.Drawing.Point(18, 162);
			this.checkBoxCompilerGeneratedAttributeUsage.Name = "CompilerGeneratedAttributeUsageCheckBox";
			this.checkBoxCompilerGeneratedAttributeUsage.Size = new System.Drawing.Size(366, 22);
			this.checkBoxCompilerGeneratedAttributeUsage.TabIndex = 5;
			this.checkBoxCompilerGeneratedAttributeUsage.Text = "Use &CompilerGenerated attribute to exclude";
			// 
			// checkBoxGeneratedCodeAttributeUsage
			// 
			this.checkBoxGeneratedCodeAttributeUsage.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.checkBoxGeneratedCodeAttributeUsage.Location = new System.Drawing.Point(18, 186);
			this.checkBoxGeneratedCodeAttributeUsage.Name = "GeneratedCodeAttributeUsageCheckBox";
			this.checkBoxGeneratedCodeAttributeUsage.Size = new System.Drawing.Size(366, 22);
			this.checkBoxGeneratedCodeAttributeUsage.TabIndex = 6;
			this.checkBoxGeneratedCodeAttributeUsage.Text = "Use &GeneratedCode attribute to exclude";
			// 
			// AttributeUsagePanel
			// 
			this.Controls.Add(this.checkBoxExcludeDesignerFiles);
			this.Controls.Add(this.checkBoxPreserveWSInterface);
			this.Controls.Add(this.checkBoxRequireExcludeComments);
			this.Controls.Add(this.labelAttributes);
			this.Controls.Add(this.checkBoxGeneratedCodeAttributeUsage);
			this.Controls.Add(this.checkBoxCompilerGeneratedAttributeUsage);
			this.Controls.Add(this.checkBoxSuppressMessageAttributeUsage);
			this.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.Name = "AttributeUsagePanel";
			this.Size = new System.Drawing.Size(424, 280);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Stores the user interface to the settings model.
		/// </summary>
		public new void Refresh()
		{
			// store the values into the propertyService service
			propertyService.SetProperty("ExcludeDesignerFiles",
				checkBoxExcludeDesignerFiles.Checked.ToString());
			// Refresh hides Control.Refresh with new rather than overriding it, so only a call
			// through an AttributeUsagePanel reference runs this store; a call through a Control
			// reference runs the base method instead.
			propertyService.SetProperty("PreserveWSInterface",
				checkBoxPreserveWSInterface.Checked.ToString());
			propertyService.SetProperty("UseSuppressMessageToExclude",
				checkBoxSuppressMessageAttributeUsage.Checked.ToString());
			propertyService.SetProperty("UseCompilerGeneratedToExclude",
				checkBoxCompilerGeneratedAttributeUsage.Checked.ToString());
			propertyService.SetProperty("UseGeneratedCodeToExclude",
				checkBoxGeneratedCodeAttributeUsage.Checked.ToString());
			propertyService.SetProperty("RequireExcludeComments",
				checkBoxRequireExcludeComments.Checked.ToString());
		}

		/// <summary>
		/// Applies stored data from the settings model to the controls.
		/// </summary>
		private void ApplyDefaultSettings()
		{
			// set user interface elements
			checkBoxExcludeDesignerFiles.Checked = 
				propertyService.GetProperty("ExcludeDesignerFiles",
				true);
			checkBoxPreserveWSInterface.Checked = 
				propertyService.GetProperty("PreserveWSInterface",
				true);
			checkBoxSuppressMessageAttributeUsage.Checked =
				propertyService.GetProperty("UseSuppressMessageToExclude",
				true);
			checkBoxCompilerGeneratedAttributeUsage.Checked =
				propertyService.GetProperty("UseCompilerGeneratedToExclude",
				true);
			checkBoxGeneratedCodeAttributeUsage.Checked =
				propertyService.GetProperty("UseGeneratedCodeToExclude",
				true);
			// When nothing is stored, this box starts unchecked, since it is the only one of the
			// six given a default of false; the other five default to true.
			checkBoxRequireExcludeComments.Checked =
				propertyService.GetProperty("RequireExcludeComments",
				false);
		}

		#endregion
	}
}

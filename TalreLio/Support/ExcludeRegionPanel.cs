using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using TalreLio.CodeItRight.Gui;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Support
{
	/// <summary>
	/// Settings panel that edits a list of region names, kept as one newline-separated string under
	/// the "ExcludeRegions" property; Load fills the list when the panel is built and Refresh
	/// writes it back.
	/// </summary>
	sealed class ExcludeRegionPanel : System.Windows.Forms.UserControl, ITitled
	{
		#region Constants and Fields
		private const string panelName = "Exclude Regions";
		private const string messageCaption = "The region is already on the excluded list.";
		
		private System.Windows.Forms.Label excludeRegionLabel;
		private FlatTextBox excludeRegionTextBox;
		private FlatListBox excludedListBox;
		private Infragistics.Win.Misc.UltraButton addRegionButton;
		private Infragistics.Win.Misc.UltraButton editRegionButton;
		private Infragistics.Win.Misc.UltraButton removeRegionButton;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Fetched once when the field is set, and shared by Load and Refresh, which read and write
		/// the same "ExcludeRegions" key.
		/// </summary>
		IPropertyService properties = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
		#endregion
		
		#region Construction and Destruction
		public ExcludeRegionPanel()
		{
			InitializeComponent();
			// Runs after InitializeComponent because it fills the list box and sets button states,
			// which needs the controls to exist.
			Load();
		}
		
		public string Title
		{
			get
			{
				return ExcludeRegionPanel.panelName;
			}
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
		#endregion
		
		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.excludeRegionLabel = new System.Windows.Forms.Label();
			this.excludeRegionTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
			this.excludedListBox = new TalreLio.CodeItRight.Gui.FlatListBox();
			this.addRegionButton = new Infragistics.Win.Misc.UltraButton();
			this.editRegionButton = new Infragistics.Win.Misc.UltraButton();
			this.removeRegionButton = new Infragistics.Win.Misc.UltraButton();
			this.SuspendLayout();
			// 
			// excludeRegionLabel
			// 
			this.excludeRegionLabel.AutoSize = true;
			this.excludeRegionLabel.Location = new System.Drawing.Point(18, 16);
			this.excludeRegionLabel.Name = "AddRegionLabel";
			this.excludeRegionLabel.Size = new System.Drawing.Size(55, 22);
			this.excludeRegionLabel.TabIndex = 1;
			this.excludeRegionLabel.Text = "&Exclude Region:";
			// 
			// excludeRegionTextBox
			// 
			this.excludeRegionTextBox.Location = new System.Drawing.Point(18, 37);
			this.excludeRegionTextBox.Name = "AddRegionTextBox";
			this.excludeRegionTextBox.Size = new System.Drawing.Size(275, 22);
			this.excludeRegionTextBox.TabIndex = 2;
			this.excludeRegionTextBox.TextBox.Text = "";
			this.excludeRegionTextBox.TextBox.TextChanged += new System.EventHandler(this.ExcludeRegionTextBoxTextChanged);
			this.excludeRegionTextBox.TextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ExcludeRegionTextBoxKeyDown);
			// 
			// addRegionButton
			// 
			this.addRegionButton.Location = new System.Drawing.Point(299, 36);
			this.addRegionButton.Name = "AddRegionButton";
			this.addRegionButton.Size = new System.Drawing.Size(74, 25);
			this.addRegionButton.TabIndex = 4;
			this.addRegionButton.Text = "&Add";
			this.addRegionButton.Click += new System.EventHandler(this.AddRegionButtonClick);
			// 
			// excludedListBox
			// 
			this.excludedListBox.Location = new System.Drawing.Point(18, 66);
			this.excludedListBox.Name = "RegionsListBox";
			this.excludedListBox.Size = new System.Drawing.Size(275, 198);
			this.excludedListBox.ListBox.Sorted = true;
			this.excludedListBox.TabIndex = 3;
			this.excludedListBox.ListBox.SelectedIndexChanged += new System.EventHandler(this.RegionsListBoxSelectedIndexChanged);
			this.excludedListBox.ListBox.DoubleClick += new System.EventHandler(this.ExcludedListBoxDoubleClick);
			this.excludedListBox.ListBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ExcludedListBoxKeyDown);
			// 
			// editRegionButton
			// 
			this.editRegionButton.Location = new System.Drawing.Point(299, 65);
			this.editRegionButton.Name = "EditRegionButton";
			this.editRegionButton.Size = new System.Drawing.Size(74, 25);
			this.editRegionButton.TabIndex = 5;
			this.editRegionButton.Text = "&Edit...";
			this.editRegionButton.Click += new System.EventHandler(this.EditRegionButtonClick);
			// 
			// removeRegionButton
			// 
			this.removeRegionButton.Location = new System.Drawing.Point(299, 94);
			this.removeRegionButton.Name = "RemoveRegionButton";
			this.removeRegionButton.Size = new System.Drawing.Size(74, 25);
			this.removeRegionButton.TabIndex = 6;
			this.removeRegionButton.Text = "&Remove";
			this.removeRegionButton.Click += new System.EventHandler(this.RemoveRegionButtonClick);
			// 
			// ExcludeRegionPanel
			// 
			this.Controls.Add(this.excludeRegionLabel);
			this.Controls.Add(this.excludeRegionTextBox);
			this.Controls.Add(this.excludedListBox);
			this.Controls.Add(this.addRegionButton);
			this.Controls.Add(this.editRegionButton);
			this.Controls.Add(this.removeRegionButton);
			this.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.Name = "ExcludeRegionPanel";
			this.Size = new System.Drawing.Size(424, 280);
			this.Resize += new System.EventHandler(this.PreferenceControlResize);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ResumeLayout(false);
		}
		#endregion
		
		#region Private Methods
		void PreferenceControlResize(object sender, EventArgs e)
		{
			// Keeps the buttons 15 pixels from the right edge with a 6-pixel gap before them. At
			// width 424 with 74-wide buttons, wd = 424-15-74-6 = 329, the list and text box become
			// 329-18 = 311 wide, and the buttons move to 18+311+6 = 335, ending at 409.
			int wd = this.Width - 15 - addRegionButton.Width - 6;
			excludedListBox.Width = wd - excludedListBox.Location.X;
			excludeRegionTextBox.Width = excludedListBox.Width;
			
			addRegionButton.Left = excludeRegionTextBox.Left + excludeRegionTextBox.Width + 6;
			editRegionButton.Left = excludeRegionTextBox.Left + excludeRegionTextBox.Width + 6;
			removeRegionButton.Left = excludeRegionTextBox.Left + excludeRegionTextBox.Width + 6;
		}
		
		void ExcludeRegionTextBoxKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyValue == (int)Keys.Return)
			{
				// Marking the key handled keeps Enter from going on to other handlers after the
				// region is added.
				e.Handled = true;
				// simulate Add click
				AddRegionButtonClick(this, EventArgs.Empty);
			}
		}
		
		void ExcludedListBoxKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyValue == (int)Keys.Delete)
			{
				// Delete goes through the same confirmation prompt as the Remove button.
				e.Handled = true;
				RemoveRegionButtonClick(this, EventArgs.Empty);
			}
		}
		
		void ExcludedListBoxDoubleClick(object sender, EventArgs e)
		{
			this.EditRegionButtonClick(sender, e);
		}
		
		void ExcludeRegionTextBoxTextChanged(object sender, EventArgs e)
		{
			// Whitespace-only text counts as empty, so Add stays disabled until real characters
			// are typed.
			addRegionButton.Enabled = (this.excludeRegionTextBox.TextBox.Text.Trim().Length > 0);
		}
		
		void RegionsListBoxSelectedIndexChanged(object sender, EventArgs e)
		{
			// Edit and Remove both act on the selected item, so they are enabled only while an
			// item is selected.
			editRegionButton.Enabled = removeRegionButton.Enabled = (excludedListBox.ListBox.SelectedIndex >= 0);
		}
		
		void AddRegionButtonClick(object sender, EventArgs e)
		{
			// The match ignores case under the invariant culture, so "COM GUIDs" and "com guids"
			// count as the same region.
			if (RegionIsExcluded())
			{
				MessageBox.Show(this, messageCaption, this.FindForm().Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				this.excludeRegionTextBox.TextBox.SelectAll();
				this.excludeRegionTextBox.TextBox.Focus();
				return;
			}
			// The list is sorted, so Add returns the item's sorted position rather than the last
			// index; selecting that index highlights the new entry.
			int index = this.excludedListBox.ListBox.Items.Add(this.excludeRegionTextBox.TextBox.Text);
			this.excludedListBox.ListBox.SelectedIndex = index;
			this.excludeRegionTextBox.TextBox.Text = String.Empty;
			this.excludeRegionTextBox.TextBox.Focus();
		}
		
		void EditRegionButtonClick(object sender, EventArgs e)
		{
			if (excludedListBox.ListBox.SelectedIndex < 0)
			{
				return;
			}
			using (EditExcludeRegionForm excludeRegionDialog = new EditExcludeRegionForm())
			{
				// The dialog opens with the selected text, and on OK the item at that same index
				// is replaced.
				excludeRegionDialog.ExcludedRegion = excludedListBox.ListBox.Items[excludedListBox.ListBox.SelectedIndex] as string;
				
				if (excludeRegionDialog.ShowDialog(this) == DialogResult.OK)
				{
					excludedListBox.ListBox.Items[excludedListBox.ListBox.SelectedIndex] = excludeRegionDialog.ExcludedRegion;
				}
			}
		}
		
		void RemoveRegionButtonClick(object sender, EventArgs e)
		{
			if (this.excludedListBox.ListBox.SelectedIndex < 0)
			{
				return;
			}
			string message = "Are you sure want to remove this region?";
			IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
			
			if (messageService.AskQuestion(this, message, this.Text))
			{
				int index = this.excludedListBox.ListBox.SelectedIndex;
				this.excludedListBox.ListBox.Items.RemoveAt(index);
				// Selection moves to the item above the removed one. Removing index 3 selects 2;
				// removing index 0 selects the new first item if any remain; if the list is now
				// empty, focus goes back to the text box.
				if (index > 0)
				{
					this.excludedListBox.ListBox.SelectedIndex = index - 1;
					this.excludedListBox.ListBox.Focus();
				}
				else if (this.excludedListBox.ListBox.Items.Count > 0)
				{
					this.excludedListBox.ListBox.SelectedIndex = 0;
					this.excludedListBox.ListBox.Focus();
				}
				else
				{
					this.excludeRegionTextBox.TextBox.Focus();
				}
			}
		}
		#endregion
		
		#region ITitled Methods
		/// <summary>
		/// Hides Control.Refresh and saves the list. Each item gets a trailing newline, so items A
		/// and B are stored as "A\nB\n".
		/// </summary>
		public new void Refresh()
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0, n = this.excludedListBox.ListBox.Items.Count; i < n; i++)
			{
				sb.Append(this.excludedListBox.ListBox.Items[i].ToString());
				sb.Append('\n');
			}
			properties.SetProperty("ExcludeRegions", sb.ToString());
		}

		void Load()
		{
			// The built-in list of designer and generated-code region names is used only when the
			// property has no stored value.
			string regions = properties.GetProperty("ExcludeRegions", "Windows Form Designer generated code\n" +
				"Web Form Designer Generated Code\n" +
				"Component Designer Generated Code\n" +
				"Web Services Designer Generated Code\n" +
				"My.Settings Auto-Save Functionality\n" +
				"COM GUIDs\n" +
				"Assembly Attribute Accessors");
			
			if (regions != null)
			{
				if (regions.Length > 0)
				{
					// A trailing newline leaves an empty last piece after Split, and the
					// whitespace check below skips it.
					foreach (string value in regions.Split('\n'))
					{
						if (value != null)
						{
							if (value.Trim().Length > 0)
							{
								this.excludedListBox.ListBox.Items.Add(value);
							}
						}
					}
				}
			}
			// Calling both handlers directly sets the initial enabled state of all three buttons.
			RegionsListBoxSelectedIndexChanged(this, EventArgs.Empty);
			ExcludeRegionTextBoxTextChanged(this, EventArgs.Empty);
		}
		#endregion
		
		#region Helper
		bool RegionIsExcluded()
		{
			for (int i = 0, n = this.excludedListBox.ListBox.Items.Count; i < n; i++)
			{
				// Compares the text box text exactly as typed, without trimming, against each
				// listed item.
				if (StringComparer.InvariantCultureIgnoreCase.Compare(this.excludedListBox.ListBox.Items[i].ToString(), this.excludeRegionTextBox.TextBox.Text) == 0)
				{
					return true;
				}
			}
			return false;
		}
		#endregion
	}
}

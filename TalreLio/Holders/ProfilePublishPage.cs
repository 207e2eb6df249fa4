/*
 * Shows a wizard page listing the available rules profiles with checkboxes, for choosing which
 * ones to publish. PrepareData fills the list once from the profile service, pre-checking
 * unpublished profiles, and restores the shared-dictionary flag. The ItemCheck handler asks before
 * a published profile is checked again, and the ItemChecked handler enables the parent
 * PublishWizard's Next or Finish button. SaveData hands the checked profiles to the wizard. Mouse
 * moves show a tooltip with the full text of a truncated Name or Published cell, found through a
 * native subitem-bounds query.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using TalreLio.CodeItRight.Gui;
using TalreLio.CodeItRight.RuleDesigner;
using TalreLio.CodeItRight.RulesEngine;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Gui.Wizards;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core;


namespace Holders
{
	/// <summary>
	/// A wizard page implementation that provides code-analysis profile 
	/// publishing functionalities.
	/// </summary>
	internal sealed class ProfilePublishPage : CommonPage
	{
		/// <summary>
		/// Asked by listView_ItemChecking when an already published profile is checked; answering
		/// anything but yes reverts the check.
		/// </summary>
		private const string infoText = 
			"This profile has already been published into the target directory.\n\n"+
			"Do you want to overwrite the existing published profile?";

		/// <summary>
		/// Win32 list-view message that returns a subitem's bounding rectangle, used by
		/// GetSubItemAt.
		/// </summary>
		private const int LVM_GETSUBITEMRECT = 0x1038;

		private RulesProfile _targetProfile;
		private Label infoLabel;
		private FlatListView sdkListView;
		private ImageList imageList;
		private ToolTip toolTip;
		private System.Windows.Forms.CheckBox _publishDictionaryCheckBox;


		public ProfilePublishPage()
		{
			InitializeComponent();
			PageCaption = "Profiles";
		}

		/// <summary>
		/// Column order matters elsewhere: GetSubItemAt only offers tooltips for indices 0 (Name)
		/// and 3 (Published), and ItemContainsTruncatedString reads these column widths. Column
		/// reordering is disabled because the hit test scans subitems left to right by index.
		/// </summary>
		private void InitializeComponent()
		{
			this.toolTip = new ToolTip();
			System.Resources.ResourceManager res = new System.Resources.ResourceManager(typeof(OpenProfileForm));
			this.imageList = new System.Windows.Forms.ImageList();
			this.infoLabel = new System.Windows.Forms.Label();
			this.sdkListView = new FlatListView();
			this._publishDictionaryCheckBox = new System.Windows.Forms.CheckBox();
			this.CenterPanel.SuspendLayout();
			// 
			// infoLabel
			// 
			this.infoLabel.Location = new System.Drawing.Point(13, 12);
			this.infoLabel.Name = "InfoLabel";
			this.infoLabel.Size = new System.Drawing.Size(318, 24);
			this.infoLabel.TabIndex = 1;
			this.infoLabel.Text = "Select Profiles to publish from the list:";
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(res.GetObject("ProfileImageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// sdkListView
			// 
			this.sdkListView.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.sdkListView.Location = new System.Drawing.Point(13, 38);
			this.sdkListView.ListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.sdkListView.ListView.SmallImageList = this.imageList;
			System.Windows.Forms.ColumnHeader nameColumn = new System.Windows.Forms.ColumnHeader();
			nameColumn.Text = "Name";
			nameColumn.Width = 170;
			this.sdkListView.ListView.Columns.Add(nameColumn);
			System.Windows.Forms.ColumnHeader typeColumn = new System.Windows.Forms.ColumnHeader();
			typeColumn.Text = "Type";
			typeColumn.Width = 50;
			this.sdkListView.ListView.Columns.Add(typeColumn);
			System.Windows.Forms.ColumnHeader lastModifiedColumn = new System.Windows.Forms.ColumnHeader();
			lastModifiedColumn.Text = "Last Modified";
			lastModifiedColumn.Width = 82;
			this.sdkListView.ListView.Columns.Add(lastModifiedColumn);
			System.Windows.Forms.ColumnHeader publishedColumn = new System.Windows.Forms.ColumnHeader();
			publishedColumn.Text = "Published";
			publishedColumn.Width = 82;
			this.sdkListView.ListView.Columns.Add(publishedColumn);
			System.Windows.Forms.ColumnHeader descriptionColumn = new System.Windows.Forms.ColumnHeader();
			descriptionColumn.Text = "Description";
			descriptionColumn.Width = 190;
			this.sdkListView.ListView.Columns.Add(descriptionColumn);
			System.Windows.Forms.ColumnHeader authorColumn = new System.Windows.Forms.ColumnHeader();
			authorColumn.Text = "Author";
			authorColumn.Width = 70;
			this.sdkListView.ListView.Columns.Add(authorColumn);
			this.sdkListView.ListView.View = System.Windows.Forms.View.Details;
			this.sdkListView.ListView.AllowColumnReorder = false;
			this.sdkListView.ListView.CheckBoxes = true;
			this.sdkListView.Name = "SdkListView";
			this.sdkListView.Size = new System.Drawing.Size(419, 257);
			this.sdkListView.TabIndex = 2;
			this.sdkListView.ListView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.sdkListView_ListView_MouseMove);
			this.sdkListView.ListView.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listView_ItemChecked);
			// 
			// _publishDictionaryCheckBox
			// 
			this._publishDictionaryCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this._publishDictionaryCheckBox.CheckState = System.Windows.Forms.CheckState.Unchecked;
			this._publishDictionaryCheckBox.Location = new System.Drawing.Point(13, 324);
			this._publishDictionaryCheckBox.Name = "_publishDictionaryCheckBox";
			this._publishDictionaryCheckBox.Size = new System.Drawing.Size(400, 21);
			this._publishDictionaryCheckBox.TabIndex = 3;
			this._publishDictionaryCheckBox.Text = "&Publish Shared Dictionary";
			this._publishDictionaryCheckBox.CheckedChanged += new System.EventHandler(this.publishDictionaryCheckBox_CheckedChanged);
			// 
			// CenterPanel
			// 
			this.CenterPanel.Controls.Add(this.sdkListView);
			this.CenterPanel.Controls.Add(this._publishDictionaryCheckBox);
			this.CenterPanel.Controls.Add(this.infoLabel);
			this.CenterPanel.Location = new System.Drawing.Point(175, 0);
			this.CenterPanel.Name = "CenterPanel";
			this.CenterPanel.Size = new System.Drawing.Size(445, 394);
			// 
			// ProfilesPage
			// 
			this.Name = "ProfilesPage";
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.CenterPanel.ResumeLayout(false);

		}
		
		/// <summary>
		/// Only an Unchecked to Checked change on a published profile is questioned; unchecking, or
		/// checking an unpublished profile, passes through untouched.
		/// </summary>
		private void listView_ItemChecking(object sender, ItemCheckEventArgs e)
		{
			//Get checked item
			ListView.ListViewItemCollection items = this.sdkListView.ListView.Items;

			ListViewItem item = items[e.Index] as ListViewItem;
			RulesProfile profile = item.Tag as RulesProfile;
			if(profile!=null)
			{
				if(e.CurrentValue==CheckState.Unchecked)
				{
					//User is checking a published profile
					if(e.NewValue==CheckState.Checked)
					{
						if(profile.IsPublished()==true)
						{
							IMessageService msgService = ServiceManager.Services.GetService(typeof(IMessageService)) as IMessageService;
							if(msgService!=null)
							{
								bool res = msgService.AskQuestion(
									this,infoText,TalreLio.Core.Constants.ApplicationShortName,MessageBoxButtons.YesNoCancel);

								// AskQuestion is shown with Yes/No/Cancel buttons but yields a
								// bool, so any false answer cancels the check by rewriting
								// NewValue before it is applied.
								if(res==false)
								{
									//Undo check change
									e.NewValue = CheckState.Unchecked;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// As soon as one checked item is found, the method returns. If GetHasUpdates is true it
		/// enables Next, otherwise Finish. Next is never disabled here.
		/// </summary>
		private void listView_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			PublishWizard page = this.Parent as PublishWizard;
			if(page!=null)
			{
				bool isDupPage = page.GetHasUpdates();

				//Check count
				ListView.ListViewItemCollection items = this.sdkListView.ListView.Items;
				int count = items.Count;
				if(count>0)
				{
					for(int i=0;i<count;i++)
					{
						ListViewItem item = items[i] as ListViewItem;
						if(item.Checked==true)
						{
							if(page!=null)
							{
								if(isDupPage==true)
								{
									page.NextButtonEnabled = true;
								}
								else
								{
									page.FinishButtonEnabled = true;
								}
							}

							return;
						}
					}
				}
				//No item checked
				if(page!=null)
				{
					// With updates pending and nothing checked, the button state is left as it
					// was.
					if(isDupPage==true)
					{
						return;
					}
					else
					{
						page.FinishButtonEnabled = false;
					}
				}
			}
		}

		private void sdkListView_ListView_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			ListViewItem item = this.sdkListView.ListView.GetItemAt(e.X,e.Y);
			if(item!=null)
			{
				ListViewItem.ListViewSubItem subItem = this.GetSubItemAt(new Point(e.X,e.Y));
				if(subItem!=null)
				{
					this.toolTip.SetToolTip(this.sdkListView.ListView,subItem.Text);
				}
				else
				{
					this.toolTip.RemoveAll();
				}
			}
			else
			{
				this.toolTip.RemoveAll();
			}
		}

		/// <summary>
		/// Stores the flag as the text of a bool ("True" or "False"), read back in PrepareData with
		/// a default of false.
		/// </summary>
		private void publishDictionaryCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			IPropertyService ps = ServiceManager.Services.GetService(typeof(IPropertyService)) as IPropertyService;
			ps.SetProperty("PublishSharedDictionary",this._publishDictionaryCheckBox.Checked.ToString());
		}
	
		/// <summary>
		/// Called by the containing wizard to initialize the current page with
		/// the necessary wizard data.
		/// </summary>
		public override void PrepareData()
		{
			PublishWizard page = this.Parent as PublishWizard;
			if(page!=null)
			{
				this._targetProfile = page.GetProfile();
				//Load profiles info only if listview is empty
				if(this.sdkListView.ListView.Items.Count==0)
				{
					this.LoadProfilesInfo();
					//Load PublishSharedDictionary prop value
					IPropertyService ps = ServiceManager.Services.GetService(typeof(IPropertyService)) as IPropertyService;
					// Setting Checked here raises CheckedChanged when the value differs, which
					// writes the same value back to the property service.
					this._publishDictionaryCheckBox.Checked = ps.GetProperty("PublishSharedDictionary",false);
				}
			}
			// Removing the handler before adding it keeps a single subscription when the wizard
			// calls PrepareData more than once.
			this.sdkListView.ListView.ItemCheck -= new ItemCheckEventHandler(this.listView_ItemChecking);
			this.sdkListView.ListView.ItemCheck += new ItemCheckEventHandler(this.listView_ItemChecking);
		}

		/// <summary>
		/// Called by the containing wizard to check the validness of the page
		/// data before performing certain actions like navigating to the
		/// previous peer page.
		/// </summary>
		/// <returns>
		/// Returns true if the page data is valid and no error has occurred;
		/// otherwise false
		/// </returns>
		public override bool ValidateData()
		{
			//No validation needed on this page
			return true;
		}

		/// <summary>
		/// Called by the containing wizard to save the current page data to
		/// any source or perform any required post-page-navigation operations.
		/// </summary>
		public override void SaveData()
		{
			PublishWizard page = this.Parent as PublishWizard;
			if(page!=null)
			{
				ListView.ListViewItemCollection items = this.sdkListView.ListView.Items;
				//Check count
				int count = items.Count;
				// SetProfiles is skipped when the list is empty; if items exist but none is
				// checked, an empty array is passed.
				if(count>0)
				{
					//Fill checked items list
					ArrayList checkedItems = new ArrayList();
					for(int i=0;i<count;i++)
					{
						ListViewItem item = items[i] as ListViewItem;
						if(item.Checked==true)
						{
							checkedItems.Add((RulesProfile)items[i].Tag);
						}
					}
					
					//Build RulesProfile[]
					RulesProfile[] toPublish = new RulesProfile[checkedItems.Count];
					checkedItems.CopyTo(toPublish,0);

					//Pass RulesProfile[] to page
					page.SetProfiles(toPublish);
				}
			}
		}

		/// <summary>
		/// Loops once for each name from GetProfileNames and takes Profiles[i] at the same index
		/// for each row.
		/// </summary>
		private void LoadProfilesInfo()
		{
			//Load all profiles from the profile directory
			IProfileService profService = ServiceManager.Services.GetService(typeof(IProfileService)) as IProfileService;
			string[] profiles = profService.GetProfileNames();
			if(profiles!=null)
			{
				int count = profiles.Length;
				for(int i=0;i<count;i++)
				{
					RulesProfile profile = profService.Profiles[i];
					// The type cell formats with an empty argument and trims, so it reads "[User]"
					// or "[Built-in]".
					string[] items = new string[]{
						profile.Name,
						(profile.IsBuiltInProfile==false ? string.
							Format("[User] {0}",string.Empty).Trim():string.
							Format("[Built-in] {0}",string.Empty).Trim()),
						profile.LastUpdated,
						profile.PublishedDate,
						profile.Description,
						profile.Author
					};

					ListViewItem lvItem = new ListViewItem(items,0);
					lvItem.Tag = profile;
					// Unpublished profiles start checked, and published ones start unchecked so
					// that re-publishing goes through the overwrite question.
					lvItem.Checked = !profile.IsPublished();
					this.sdkListView.ListView.Items.Add(lvItem);
				}
			}
		}


		/// <summary>
		/// Returns a subitem only when the point lies in column 0 or 3 and that cell's text is
		/// truncated; otherwise it returns null.
		/// </summary>
		private ListViewItem.ListViewSubItem GetSubItemAt(Point point)
		{
			ListViewItem.ListViewSubItem result = null;
			int activeColumn = -1;
			ListView lv = this.sdkListView.ListView;
			ListViewItem lvItem = lv.GetItemAt(point.X,point.Y);
			if(lvItem!=null)
			{
				for(int i=lvItem.SubItems.Count,j=1;j<i;j++)
				{
					result = lvItem.SubItems[j];
					NativeMethods.RECT rect = new NativeMethods.RECT();
					// For LVM_GETSUBITEMRECT, rect.Top carries the subitem index and rect.Left the
					// kind of rectangle wanted; 0 asks for the full bounds. The message writes the
					// subitem's bounds back into rect.
					rect.Top = j;
					rect.Left = 0;
					int sendResult = 
						NativeMethods.SendMessage(lv.Handle,LVM_GETSUBITEMRECT,
						lvItem.Index,ref rect);
					// Subitems are checked in index order, so a point left of subitem 1 must lie
					// in column 0. For example, with Name 170 wide, X=100 falls before column 1's
					// left edge and resolves to Name.
					if(point.X < rect.Left)
					{
						result = lvItem.SubItems[0];
						activeColumn = 0;
						break;
					}
					if(point.X >= rect.Left)
					{
						if(point.X <= rect.Right)
						{
							activeColumn = j;
							break;
						}
					}

					// The point is right of this subitem, so the result is cleared and the scan
					// moves on. If no column matches, the result stays null.
					result = null;
				}
			}
			if(result==null || lvItem==null)
			{
				activeColumn = -1;
			}
			if(activeColumn>=0)
			{
				if(activeColumn < lvItem.SubItems.Count)
				{
					if(activeColumn==0 || activeColumn==3)
					{
						if(this.ItemContainsTruncatedString(lvItem,activeColumn)==true)
						{
							return lvItem.SubItems[activeColumn];
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Column 0 loses the 16-pixel image width before comparing. For example, a 170-wide Name
		/// column leaves 154, so text measuring 160 counts as truncated.
		/// </summary>
		private bool ItemContainsTruncatedString(ListViewItem item,int column)
		{
			string text = item.SubItems[column].Text;
			int columnWidth = item.ListView.Columns[column].Width;
			Size imageSize;
			if(column==0)
			{
				imageSize = this.imageList.ImageSize;
				columnWidth -= imageSize.Width;
			}

			Graphics g = item.ListView.CreateGraphics();
			try
			{
				SizeF size = g.MeasureString(text,item.ListView.Font);
				int textWidth = (int)size.Width;
				// A width exactly equal to the available space also counts as truncated.
				return textWidth >= columnWidth;
			}
			finally
			{
				if(g!=null)
				{
					g.Dispose();
				}
			}
		}
	}
}

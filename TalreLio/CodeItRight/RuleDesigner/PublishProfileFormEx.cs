/*
 * Shows a dialog that lists the service's profiles with checkboxes, checks the caller's current
 * profile in advance, and returns the checked profiles through PublishedProfiles when Publish is
 * clicked. The constructor fills the source list first, and ResolveSourceProfile then marks the
 * current profile by reusing the list index, so the two must run in that order against the same
 * service. Moving the mouse over either list shows a tooltip with the full text of a cell whose
 * text is wider than its column, found by asking the native list view for subitem bounds. The
 * shared publish folder is shown shortened by the shell path-compaction call.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using TalreLio.CodeItRight.RulesEngine;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Gui;
using static TalreLio.Core.Constants;
using TalreLio.Core.Services;
using System.Text;
using System.Runtime.InteropServices;

namespace TalreLio.CodeItRight.RuleDesigner
{
	public sealed class PublishProfileFormEx : Form
	{	
		/// <summary>
		/// ResolveSourceProfile indexes the items that LoadBuiltInProfiles added, and UpdateUI runs
		/// last so the add button sees the selection made for the current profile. The folder label
		/// stays empty when SharedFolder is null or empty.
		/// </summary>
		public PublishProfileFormEx( Icon formIcon, RulesProfile currentProfile )
		{			
			this.currentProfile = currentProfile;
			
			InitializeComponent();

			this.Icon = formIcon;
		
			LoadBuiltInProfiles();
			ResolveSourceProfile();

			if( Folder.SharedFolder != null )
			{
				if( Folder.SharedFolder.Length > 0 )
					publishDirInfoLabel.Text = GetCompactPath( Folder.SharedFolder, 95 );
			}			

			UpdateUI();
		}		
	
		/// <summary>
		/// Null until Publish is clicked with a non-empty source list; after that it holds the
		/// checked profiles in list order, possibly none.
		/// </summary>
		public RulesProfile[] PublishedProfiles
		{
			get { return publishedProfiles;	}			
		}

		#region [DLLImports]
		/// <summary>
		/// Writes path into buffer, shortened with an ellipsis so it fits in max characters
		/// including the terminator.
		/// </summary>
		[DllImport("shlwapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool PathCompactPathEx( StringBuilder buffer,
														string path,
														int max,
														int r );

		[DllImport("user32.dll")]
		private static extern int SendMessage( IntPtr hWnd,
												int msg,
												int wParam,
												ref SubItemRect lParam );

		/// <summary>
		/// List-view message that fills a RECT with a subitem's bounds; LvirBounds asks for the
		/// whole cell.
		/// </summary>
		private const int LvmGetSubItemRect = 0x1038;
		private const int LvirBounds = 0;

		/// <summary>
		/// Matches the Win32 RECT layout; when the message is sent, Top carries the subitem index
		/// and Left the kind of bounds.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct SubItemRect
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
		}
		#endregion

		#region [Component Designer generated code]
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

		/// <summary>
		/// Builds two three-column detail lists with the same columns; only the source list has
		/// checkboxes, and those checks are what Publish reads. Both lists feed the same mouse-move
		/// handler.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ResourceManager resources = 
				new ResourceManager( typeof(OpenProfileForm) );

			this.toolTip = new System.Windows.Forms.ToolTip( components );			
			this.profileImageList = new System.Windows.Forms.ImageList( components );

			this.addButton = new UltraButton();
			this.removeButton = new UltraButton();
			this.okButton = new UltraButton();
			this.cancelButton = new UltraButton();
			this.publishDirLabel = new Label();
			this.publishDirInfoLabel = new Label();
			this.infoLabel = new Label();
			this.sourceProfileListView = new FlatListView();
			this.destProfileListView = new FlatListView();
			this.SuspendLayout();
			// 
			// profileImageList
			// 
			this.profileImageList.ImageSize = new System.Drawing.Size(16, 16);

			this.profileImageList.ImageStream = 
				((ImageListStreamer)(resources.GetObject("ProfileImageList.ImageStream")));

			this.profileImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// sourceProfileListView
			// 
			this.sourceProfileListView.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left) 
				| AnchorStyles.Right)));
			this.sourceProfileListView.Location = new System.Drawing.Point(10, 90);

			this.sourceProfileListView.ListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.sourceProfileListView.ListView.SmallImageList = profileImageList;

			ColumnHeader publishedCh = new ColumnHeader();
			ColumnHeader typeCh = new ColumnHeader();			
			ColumnHeader descCh = new ColumnHeader();
			
			publishedCh.Text = "Name";
			typeCh.Text = "Type";
			descCh.Text = "Description";

			publishedCh.Width = 170;
			typeCh.Width = 50;
			descCh.Width = 190;
			
			this.sourceProfileListView.ListView.Columns.AddRange( 
										new ColumnHeader[]{ publishedCh, 
															typeCh, 
															descCh } );

			this.sourceProfileListView.ListView.AllowColumnReorder = true;
			this.sourceProfileListView.ListView.View = System.Windows.Forms.View.Details;			
			this.sourceProfileListView.ListView.FullRowSelect = true;			
			this.sourceProfileListView.ListView.MultiSelect = false;
			this.sourceProfileListView.ListView.CheckBoxes = true;
			this.sourceProfileListView.Name = "SdkListView";
			this.sourceProfileListView.Size = new System.Drawing.Size(365, 212);
			this.sourceProfileListView.TabIndex = 4;
			
			this.sourceProfileListView.ListView.MouseMove += 
				new MouseEventHandler( this.OnListViewMouseMove );
			// 
			// destProfileListView
			// 
			this.destProfileListView.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left) 
				| AnchorStyles.Right)));
			this.destProfileListView.Location = new System.Drawing.Point(505, 90);

			this.destProfileListView.ListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.destProfileListView.ListView.SmallImageList = profileImageList;

			ColumnHeader publishedCh1 = new ColumnHeader();
			ColumnHeader typeCh1 = new ColumnHeader();			
			ColumnHeader descCh1 = new ColumnHeader();
			
			publishedCh1.Text = "Name";
			typeCh1.Text = "Type";
			descCh1.Text = "Description";

			publishedCh1.Width = 170;
			typeCh1.Width = 50;
			descCh1.Width = 190;
			this.destProfileListView.ListView.Columns.AddRange( 
										new ColumnHeader[]{ publishedCh1, 
															typeCh1, 
															descCh1 } );

			this.destProfileListView.ListView.AllowColumnReorder = true;
			this.destProfileListView.ListView.View = System.Windows.Forms.View.Details;			
			this.destProfileListView.ListView.FullRowSelect = true;			
			this.destProfileListView.ListView.MultiSelect = false;
			this.destProfileListView.ListView.CheckBoxes = false;
			this.destProfileListView.Name = "DestProfileListView";
			this.destProfileListView.Size = new System.Drawing.Size(365, 212);
			this.destProfileListView.TabIndex = 7;

			this.destProfileListView.ListView.MouseMove += 
				new MouseEventHandler( this.OnListViewMouseMove );
			// 
			// addButton
			// 
			this.addButton.Location = new System.Drawing.Point( 395, 160 );
			this.addButton.Name = "AddButton";
			this.addButton.Size = new System.Drawing.Size(94, 25);
			this.addButton.TabIndex = 5;
			this.addButton.Text = "&Add >>";
			this.addButton.Click += new EventHandler( this.OnAddButtonClick );
			this.addButton.Enabled = false;
			// 
			// removeButton
			// 
			this.removeButton.Location = new System.Drawing.Point( 395, 195 );
			this.removeButton.Name = "RemoveButton";
			this.removeButton.Size = new System.Drawing.Size(94, 25);			
			this.removeButton.TabIndex = 6;
			this.removeButton.Text = "<< &Remove";
			this.removeButton.Click += new EventHandler( this.OnRemoveButtonClick );
			this.removeButton.Enabled = false;
			// 
			// okButton
			// 
			this.okButton.Anchor = ((AnchorStyles) (AnchorStyles.Bottom | AnchorStyles.Right));
			this.okButton.Location = new System.Drawing.Point(365, 320);
			this.okButton.Name = "OKButton";
			this.okButton.Size = new System.Drawing.Size(74, 25);
			this.okButton.TabIndex = 8;
			this.okButton.Text = "Publish";
			this.okButton.Click += new EventHandler( this.OnOKButtonClick );
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((AnchorStyles) (AnchorStyles.Bottom | AnchorStyles.Right));
			this.cancelButton.DialogResult = DialogResult.Cancel;			
			this.cancelButton.Location = new System.Drawing.Point(445, 320);
			this.cancelButton.Name = "CancelBtn";
			this.cancelButton.Size = new System.Drawing.Size(74, 25);			
			this.cancelButton.TabIndex = 9;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Click += new EventHandler( this.OnCancelButtonClick );
			// 
			// publishDirLabel
			// 
			this.publishDirLabel.Location = new System.Drawing.Point(10, 12);
			this.publishDirLabel.Name = "PublishDirLabel";
			this.publishDirLabel.Size = new System.Drawing.Size(318, 20);			
			this.publishDirLabel.TabIndex = 1;
			this.publishDirLabel.Text = "You are publishing profiles to directory:";
			//
			// publishDirInfoLabel
			//
			this.publishDirInfoLabel.Location = new System.Drawing.Point(10, 36);
			this.publishDirInfoLabel.Name = "PublishDirInfoLabel";
			this.publishDirInfoLabel.Size = new System.Drawing.Size(800, 20);			
			this.publishDirInfoLabel.TabIndex = 2;
			this.publishDirInfoLabel.Font = new System.Drawing.Font( this.Font.FontFamily,
                                                        this.Font.Size,
                                                        FontStyle.Bold );
			this.publishDirInfoLabel.Text = "";
			// 
			// infoLabel
			// 
			this.infoLabel.Location = new System.Drawing.Point(10, 64);
			this.infoLabel.Name = "InfoLabel";
			this.infoLabel.Size = new System.Drawing.Size(318, 20);
			
			this.infoLabel.TabIndex = 3;
			this.infoLabel.Text = "Select Profiles from list for publishing:";
			// 
			// PublishProfileFormEx
			// 
			this.AcceptButton = okButton;
			this.CancelButton = cancelButton;

			this.Controls.AddRange(new Control[] { this.sourceProfileListView, 
													this.destProfileListView,
													this.infoLabel,
													this.publishDirLabel,
													this.publishDirInfoLabel,
													this.okButton, 
													this.cancelButton,
													this.addButton,
													this.removeButton} );

			this.ResumeLayout( false );
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.Name = "PublishProfileFormEx";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Publish Profiles";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.AutoScaleMode = AutoScaleMode.Font;			
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(883, 357);
			this.MinimizeBox = false;						
		}
		#endregion
		
		#region [Private Methods / Funcs]
		/// <summary>
		/// Coordinates are always hit-tested against the source list. The tooltip shows the cell
		/// text only when GetSubitemAtPoint reports it truncated; otherwise every tooltip is
		/// cleared.
		/// </summary>
		private void OnListViewMouseMove( object sender, MouseEventArgs e )
		{
			ListViewItem itemUnderMouse = 
				this.sourceProfileListView.ListView.GetItemAt( e.X,e.Y );

			if( itemUnderMouse != null )
			{
				ListViewItem.ListViewSubItem subItem = 
					GetSubitemAtPoint( new Point(e.X, e.Y) );
				
				if( subItem != null )
				{	
					this.toolTip.SetToolTip( this.sourceProfileListView.ListView,
						subItem.Text );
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

		private void OnAddButtonClick( object sender, EventArgs e )
		{
		}
		
		private void OnRemoveButtonClick( object sender, EventArgs e )
		{
		}

		private void OnCancelButtonClick( object sender, EventArgs e )
		{
			this.Close();
		}

		/// <summary>
		/// Walks all items, not only selected ones, and collects the Tag profile of each checked
		/// item. With no items the click does nothing and the dialog stays open; with items but
		/// none checked it still closes with OK and an empty array.
		/// </summary>
		private void OnOKButtonClick( object sender, EventArgs e )
		{
			ListView.ListViewItemCollection selItems =						
				this.sourceProfileListView.ListView.Items;			
						
			int selItemsCount = selItems.Count;

			if( selItemsCount > 0 )
			{
				ArrayList alPublishedProfiles = new ArrayList();

				for( int i = 0; i < selItemsCount; i++ )
				{
					ListViewItem curItem = selItems[ i ];

					if( curItem.Checked )
					{
						RulesProfile curProfile =						
							(RulesProfile) selItems[ i ].Tag;					
						alPublishedProfiles.Add( curProfile );						
					}					
				}
				
				publishedProfiles = 
					new RulesProfile[ alPublishedProfiles.Count ];

				alPublishedProfiles.CopyTo( publishedProfiles, 0 );
				
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		/// <summary>
		/// Profiles is read by the same index as the names array, so it needs at least as many
		/// entries. Each row's Tag keeps its profile for OnOKButtonClick, and TrimEnd turns the
		/// type cell into "[Built-in]" or "[User]".
		/// </summary>
		private void LoadBuiltInProfiles()
		{
			IProfileService profileService = 
				(IProfileService) ServiceManager.Services.GetService(typeof(IProfileService));
			
			string[] profileNames = profileService.GetProfileNames();

			if( profileNames != null )
			{				
				for( int i = 0, size = profileNames.Length; i < size; i++ )
				{	
					RulesProfile curProfile = profileService.Profiles[ i ];
					
					ListViewItem newLvItem;
					newLvItem = new ListViewItem(
									new string[]
									{
										curProfile.Name,
										curProfile.IsBuiltInProfile
										   ? $"[Built-in] {string.Empty}".TrimEnd() : $"[User] {string.Empty}".TrimEnd(),
										curProfile.Description
									} , 0 );
										
					newLvItem.Tag = curProfile;					
					
					ListViewItem addedItem =
						this.sourceProfileListView.ListView.Items.Add( newLvItem );
				}
			}
		}

		/// <summary>
		/// Finds the first profile equal under == to currentProfile and checks, selects and focuses
		/// the item at the same index. If nothing matches, every item stays unchecked.
		/// </summary>
		private void ResolveSourceProfile()
		{
			IProfileService profileService = 
				(IProfileService) ServiceManager.Services.GetService(typeof(IProfileService));
			
			string[] profileNames = profileService.GetProfileNames();

			if( profileNames != null )
			{				
				for( int i = 0, size = profileNames.Length; i < size; i++ )
				{	
					RulesProfile curProfile = profileService.Profiles[ i ];
					
					if( curProfile == currentProfile )
					{
						ListViewItem item =  
							this.sourceProfileListView.ListView.Items[ i ];
						ListViewItem curItem = item;

						ListViewItem seledetItem = item;

						item.Checked = true;
						seledetItem.Selected = true;
						curItem.Focused = true;

						break;
					}
				}
			}
		}

		/// <summary>
		/// For subitem 0 the native call returns the whole row, so the loop starts at 1 and counts
		/// a point left of a subitem's Left as column 0. With widths 170, 50 and 190 and no
		/// scrolling, X 100 lies left of 170 and gives column 0, while X 200 lies within 170 to 220
		/// and gives column 1. A cell is returned only when its text does not fit its column.
		/// </summary>
		private ListViewItem.ListViewSubItem GetSubitemAtPoint( Point p )
		{	
			ListViewItem.ListViewSubItem owner = null;
			int subDex = -1;		
			ListView lwItems = this.sourceProfileListView.ListView;
			ListViewItem lvItem = 
				lwItems.GetItemAt( p.X, p.Y );

			if( lvItem != null )
			{	
				int subCount = lvItem.SubItems.Count;
			
				for( int j=1; j < subCount; j++ )
				{
					owner = lvItem.SubItems[j];
					SubItemRect subItemRect = new SubItemRect();
					subItemRect.Top = j;
					subItemRect.Left = LvirBounds;
					SendMessage(
								lwItems.Handle, 
								LvmGetSubItemRect, 
									lvItem.Index, 
										ref subItemRect);

					if (p.X < subItemRect.Left)
					{
						owner = lvItem.SubItems[0];					
						subDex = 0;
						break;				
					}
					else if ( p.X >= subItemRect.Left )
					{
						if (p.X <= subItemRect.Right)
						{					
							subDex=j;
							break;
						}
					}
					// The point is right of this cell, so owner is cleared and a loop that ends
					// without a match returns null.
					owner=null;
				}
			}
			if ( (owner == null) || (lvItem == null) )
			{
				 subDex = -1;
			}
			if (subDex >= 0)
			{			
				if (subDex < lvItem.SubItems.Count)
				{
					if ((subDex == 0) || (subDex == 3))
					{
						if ( !IsSubitemTextFitToSubitemColumn(lvItem, subDex) )
						{ 
							return lvItem.SubItems[ subDex ];
						}
					}
				}
			}
			return null;
		}
	
		/// <summary>
		/// The available width is the column width, minus the icon width for column 0: 170 minus 16
		/// leaves 154, so text measuring 160 does not fit. Text exactly as wide as the space also
		/// counts as not fitting.
		/// </summary>
		private bool IsSubitemTextFitToSubitemColumn( ListViewItem item, int subItemDex )
		{
			string itemTextValue =
				item.SubItems[ subItemDex ].Text;

			int textWidth = Convert.ToInt32(item.ListView.Columns[subItemDex].Width);

			if (subItemDex == 0)
			{
				textWidth = 
					textWidth - 
					this.profileImageList.ImageSize.Width;				
			}

			Graphics gr = 
				item.ListView.CreateGraphics();

			try
			{				
				int sizeData =
				(int)gr.MeasureString( 
				itemTextValue, 
				item.ListView.Font ).Width;		

				return ( sizeData < textWidth );			
			}
			finally
			{
				gr.Dispose();
			}
		}
		
		/// <summary>
		/// The 260-character buffer matches the shell path limit; the constructor passes 95 as the
		/// maximum length.
		/// </summary>
		public static string GetCompactPath( string originalPath, int length )
		{
			StringBuilder stringBuilder = new StringBuilder( 260 );
			bool flag = PathCompactPathEx( stringBuilder, 
				originalPath, length, 0 );

			return stringBuilder.ToString();
		}

		/// <summary>
		/// Add is enabled only when the source list has a selection, and Remove only when the
		/// destination list has one; once ResolveSourceProfile has selected a match, Add starts
		/// enabled.
		/// </summary>
		private void UpdateUI()
		{
			this.addButton.Enabled = 
				( this.sourceProfileListView.ListView.SelectedItems != null ) 
				? 
				  ( ( this.sourceProfileListView.ListView.SelectedItems.Count > 0 ) 
					? true 
					: 
					false 
				  ) 
					: false;

			this.removeButton.Enabled =
				( 
					( this.destProfileListView.ListView.SelectedItems != null ) && 
					(
						( this.destProfileListView.ListView.SelectedItems.Count > 0 ) 
					)
				);
		}	
		#endregion

		#region [Private Members]
		/// <summary>
		/// Compared with == in ResolveSourceProfile to choose the row that starts checked.
		/// </summary>
		private RulesProfile currentProfile;
		private RulesProfile[] publishedProfiles;
		private Label infoLabel;
		private Label publishDirLabel;
		private Label publishDirInfoLabel;
		private FlatListView sourceProfileListView;
		private FlatListView destProfileListView;
		private UltraButton addButton;
		private UltraButton removeButton; 
		private UltraButton okButton;
		private UltraButton cancelButton;
		private ImageList profileImageList;
		private System.Windows.Forms.ToolTip toolTip;
		private System.ComponentModel.Container components;			
		#endregion
	}
}

/*
 * Shows every rules profile from the profile service as a checkbox row, pre-checks the profile
 * passed in, and on Publish returns the checked profiles through PublishedProfiles with
 * DialogResult.OK. The ItemChecked handler keeps Publish enabled only while at least one row is
 * checked. When the pointer is over a Name or Description cell whose text is wider than its
 * column, a tooltip shows the full text. The column under the pointer is found with a native
 * list-view message.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeItRight.RulesEngine;
using TalreLio.Core;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.Core.Services;
using Holders;

namespace TalreLio.CodeItRight.RuleDesigner
{
    public sealed class PublishProfileForm : Form
    {
        /// <summary>
        /// This Win32 list-view message fills a RECT with a subitem's rectangle, and LVIR_BOUNDS
        /// asks for the whole cell.
        /// </summary>
        private const int LVM_GETSUBITEMRECT = 0x1038;
        private const int LVIR_BOUNDS = 0;

        /// <summary>
        /// Set only by okButton_Click, so it stays null when the dialog is cancelled.
        /// </summary>
        RulesProfile[] publishedProfiles;
        RulesProfile currentProfile;

        UltraButton okButton;
        UltraButton cancelButton;
        Label infoLabel;

        FlatListView sdkListView;
        ImageList profileImageList;
        ToolTip toolTip;

        private IContainer components;

        /// <summary>
        /// The order matters: the list view must exist before LoadProfileList adds rows, and rows
        /// must exist before SetSelectedProfile checks one by index.
        /// </summary>
        public PublishProfileForm(Icon formIcon, RulesProfile currentProfile)
        {
            this.currentProfile = currentProfile;

            this.InitializeComponent();

            this.Icon = formIcon;

            this.LoadProfileList();
            this.SetSelectedProfile();
        }

        public RulesProfile[] PublishedProfiles
        {
            get { return this.publishedProfiles; }
        }

        protected override void Dispose(bool disposing)
        {
            if( disposing )
            {
                if( components != null )
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            toolTip = new ToolTip(components);
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OpenProfileForm));
            profileImageList = new ImageList(components);
            okButton = new UltraButton();
            cancelButton = new UltraButton();
            infoLabel = new Label();
            sdkListView = new FlatListView();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.okButton.Location = new System.Drawing.Point(420, 271);
            this.okButton.Name = "OKButton";
            this.okButton.Size = new System.Drawing.Size(74, 25);
            this.okButton.TabIndex = 3;
            this.okButton.Text = "Publish";
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(500, 271);
            this.cancelButton.Name = "CancelBtn";
            this.cancelButton.Size = new System.Drawing.Size(74, 25);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // infoLabel
            // 
            this.infoLabel.Location = new System.Drawing.Point(10, 12);
            this.infoLabel.Name = "InfoLabel";
            this.infoLabel.Size = new System.Drawing.Size(318, 24);
            this.infoLabel.TabIndex = 1;
            this.infoLabel.Text = "Select Profiles from list for publishing.";
            // 
            // profileImageList
            // 
            this.profileImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.profileImageList.ImageStream = ((ImageListStreamer)(resources.GetObject("ProfileImageList.ImageStream")));
            this.profileImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // sdkListView
            // 
            this.sdkListView.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.sdkListView.Location = new System.Drawing.Point(10, 48);
            this.sdkListView.ListView.CheckBoxes = true;
            this.sdkListView.ListView.Columns.AddRange(new ColumnHeader[] {
            new ColumnHeader { Text = "Name", Width = 170 },
            new ColumnHeader { Text = "Type", Width = 50 },
            new ColumnHeader { Text = "Last Modified", Width = 82 },
            new ColumnHeader { Text = "Description", Width = 190 },
            new ColumnHeader { Text = "Author", Width = 70 }
            });
            this.sdkListView.ListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.sdkListView.ListView.MultiSelect = false;
            this.sdkListView.ListView.SmallImageList = profileImageList;
            this.sdkListView.ListView.View = System.Windows.Forms.View.Details;
            this.sdkListView.ListView.MouseMove += new MouseEventHandler(sdkListView_MouseMove);
            this.sdkListView.ListView.ItemChecked += new ItemCheckedEventHandler(sdkListView_ItemChecked);
            this.sdkListView.Name = "SdkListView";
            this.sdkListView.Size = new System.Drawing.Size(564, 212);
            this.sdkListView.TabIndex = 2;
            // 
            // PublishProfileForm
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(583, 305);
            this.Controls.Add(this.sdkListView);
            this.Controls.Add(this.infoLabel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "PublishProfileForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Publish Profiles";
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// ItemChecked fires after the state changes, so every row's Checked is current. The first
        /// checked row enables Publish, while an empty list or no checked rows disables it.
        /// </summary>
        private void sdkListView_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            ListView.ListViewItemCollection items = this.sdkListView.ListView.Items;
            int count = items.Count;
            if( count > 0 )
            {
                for( int i = 0; i < count; i++ )
                {
                    ListViewItem item = items[i];
                    if( item.Checked )
                    {
                        this.okButton.Enabled = true;
                        return;
                    }
                }
            }
            this.okButton.Enabled = false;
        }

        /// <summary>
        /// The tooltip is replaced with the full cell text for a cut-off cell and cleared
        /// everywhere else.
        /// </summary>
        private void sdkListView_MouseMove(object sender, MouseEventArgs e)
        {
            ListViewItem item = this.sdkListView.ListView.GetItemAt(e.X, e.Y);
            if( item != null )
            {
                ListViewItem.ListViewSubItem field = this.GetClickedSubItem(new Point(e.X, e.Y));
                if( field != null )
                {
                    this.toolTip.SetToolTip(this.sdkListView.ListView, field.Text);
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

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Checked rows are collected in list order from their Tag. An empty list leaves the dialog
        /// open with no result.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            ListView.ListViewItemCollection items = this.sdkListView.ListView.Items;
            int count = items.Count;
            if( count > 0 )
            {
                ArrayList profileList = new ArrayList();
                for( int i = 0; i < count; i++ )
                {
                    ListViewItem item = items[i];
                    if( item.Checked )
                    {
                        profileList.Add((RulesProfile)items[i].Tag);
                    }
                }
                this.publishedProfiles = new RulesProfile[profileList.Count];
                profileList.CopyTo(this.publishedProfiles, 0);

                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void LoadProfileList()
        {
            // The profile service comes from the global ServiceManager and is cast without a
            // check.
            IProfileService ps = (IProfileService)( ServiceManager.Services.GetService(typeof(IProfileService)));
            string[] profileNames = ps.GetProfileNames();
            if( profileNames != null )
            {
                int count = profileNames.Length;
                for( int i = 0;i < count;i++ )
                {
                    // Row i is filled from Profiles[i], so row indexes match profile indexes,
                    // which SetSelectedProfile relies on.
                    RulesProfile profile = ps.Profiles[i];
                    // For the Type column, formatting with an empty string and calling TrimEnd
                    // with no characters strips the trailing space, giving "[Built-in]" or
                    // "[User]".
                    string[] items = { profile.Name, (profile.IsBuiltInProfile ? String.Format("[Built-in] {0}", string.Empty).TrimEnd(new char[0]) : String.Format("[User] {0}", string.Empty).TrimEnd(new char[0])), profile.LastUpdated, profile.Description, profile.Author };
                    ListViewItem lvItem = new ListViewItem(items, 0);
                    // The Tag lets okButton_Click recover the profile object from a checked row.
                    lvItem.Tag = profile;
                    ListViewItem insert = this.sdkListView.ListView.Items.Add(lvItem);
                }
            }
        }

        private void SetSelectedProfile()
        {
            IProfileService ps = (IProfileService)( ServiceManager.Services.GetService(typeof(IProfileService)));
            string[] profileNames = ps.GetProfileNames();
            if( profileNames != null )
            {
                int count = profileNames.Length;
                for( int i = 0;i < count;i++ )
                {
                    RulesProfile profile = ps.Profiles[i];
                    // When a match is found, the row at the same index i is checked. This fires
                    // ItemChecked and enables Publish.
                    if( profile == currentProfile )
                    {
                        ListViewItem item = this.sdkListView.ListView.Items[i];
                        item.Checked = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Subitems are walked from index 1, and each one's cell rectangle is requested. A pointer
        /// left of subitem 1's left edge is in column 0. For example, with a Name width of 170 and
        /// a Type width of 50, X=100 gives column 0 and X=200 falls in 170..220, giving column 1.
        /// Only columns 0 and 3 return a subitem, and only when IsFieldCut is true.
        /// </summary>
        private ListViewItem.ListViewSubItem GetClickedSubItem(Point p)
        {
            ListViewItem.ListViewSubItem cs = null;
            int col = -1;
            ListView lv = this.sdkListView.ListView;
            ListViewItem item = lv.GetItemAt(p.X, p.Y);
            if( item != null )
            {
                for( int i = 1; i < item.SubItems.Count; i++ )
                {
                    cs = item.SubItems[i];
                    NativeMethods.RECT rcs = new NativeMethods.RECT();
                    // The message reads Top as the subitem index and Left as the rectangle type,
                    // then overwrites the RECT with the result.
                    rcs.Top = i;
                    rcs.Left = LVIR_BOUNDS;
                    NativeMethods.SendMessage(lv.Handle, LVM_GETSUBITEMRECT, item.Index, ref rcs);
                    if( p.X < rcs.Left )
                    {
                        cs = item.SubItems[0];
                        col = 0;
                        break;
                    }
                    else if( p.X >= rcs.Left && p.X <= rcs.Right )
                    {
                        col = i;
                        break;
                    }
                    // This reset makes a pointer right of the last column end with cs null and col
                    // -1.
                    cs = null;
                }
            }
            if( cs == null || item == null )
            {
                col = -1;
            }
            if( col >= 0 )
            {
                if( col < item.SubItems.Count )
                {
                    if( col == 0 || col == 3 )
                    {
                        if( this.IsFieldCut(item, col) )
                        {
                            return item.SubItems[col];
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The measured text width is compared with the column width, minus the 16-pixel icon for
        /// column 0. For example, a 170-wide Name column leaves 154 pixels, so text measuring 160
        /// counts as cut. The Graphics object is released in finally even if measuring throws.
        /// </summary>
        private bool IsFieldCut(ListViewItem item,int col)
        {
            string text = item.SubItems[col].Text;
            int itemWidth = this.sdkListView.ListView.Columns[col].Width;
            if( col == 0 )
            {
                itemWidth -= this.profileImageList.ImageSize.Width;
            }
            Graphics g = this.sdkListView.ListView.CreateGraphics();
            try
            {
                int textWidth = (int)g.MeasureString(text, this.sdkListView.ListView.Font).Width;
                return textWidth >= itemWidth;
            }
            finally
            {
                if( g != null )
                {
                    g.Dispose();
                }
            }
        }
    }
}

namespace TalreLio.CodeItRight.RuleDesigner
{
    #region Imports

    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Resources;
    using System.Windows.Forms;

    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;
    using TalreLio.CodeItRight.Gui;
    using TalreLio.CodeItRight.RulesEngine;
    using TalreLio.CodeItRight.RulesEngine.Services;

    using Infragistics.Win.Misc;

    #endregion

    public sealed class OpenProfileForm : Form
    {
        /// <summary>
        /// Row index of the profile the user confirmed. Rows are added in the same order as the
        /// profile service's Profiles list, so it can be used as an index into that list. It stays
        /// 0 until OK, a double-click on a row, or a successful New sets it.
        /// </summary>
        private int selectedProfileIndex;
        private UltraButton cancelBtn;
        private UltraButton okBtn;
        private UltraButton newBtn;
        private UltraButton editBtn;
        private Label infoLabel;
        private FlatListView sdkListView;
        private ImageList profileImageList;
        private ToolTip tooltip;
        /// <summary>
        /// Owns the tooltip and image list, so disposing it in Dispose releases both.
        /// </summary>
        private Container components;

        /// <summary>
        /// When displayNewEditButtons is false, New and Edit are hidden and the title stays "Open
        /// Profile". The list is filled before UpdateControls runs, so OK and Edit start disabled
        /// because nothing is selected yet.
        /// </summary>
        public OpenProfileForm(bool displayNewEditButtons)
        {
            this.InitializeComponent();

            // The icon is loaded from the profiles editor's resources, so both dialogs share one
            // icon.
            ResourceManager rm = new ResourceManager(typeof(ProfilesEditorForm));
            this.Icon = (Icon)rm.GetObject("$this.Icon");

            this.PopulateList();

            if (!displayNewEditButtons)
            {
                this.editBtn.Visible = false;
                this.newBtn.Visible = false;
            }
            else
            {
                this.Text = "CodeIt.Right - Open Profile";
            }

            this.UpdateControls(this, EventArgs.Empty);
        }

        /// <summary>
        /// Runs the other constructor first, so the list is already filled. It then preselects the
        /// first row whose Name column begins with profileName, ignoring subitems and starting at
        /// row 0. If nothing matches, no row is selected and OK stays disabled.
        /// </summary>
        public OpenProfileForm(string profileName, bool displayNewEditButtons) : this(displayNewEditButtons)
        {
            IProfileService profileService = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));

            if (this.sdkListView.ListView.Items.Count > 0)
            {
                ListViewItem item = this.sdkListView.ListView.FindItemWithText(profileName, false, 0);
                if (item != null)
                {
                    item.Selected = true;
                    this.sdkListView.ListView.Focus();
                }
            }
        }

        /// <summary>
        /// Read by the caller after the dialog returns OK. It is a plain field, so it stays
        /// readable after the form is disposed.
        /// </summary>
        public int SelectedProfileIndex
        {
            get
            {
                return this.selectedProfileIndex;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Enter maps to OK and Escape to Cancel through AcceptButton and CancelButton. The list's
        /// SelectedIndexChanged event feeds UpdateControls, so OK and Edit follow the current
        /// selection.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.tooltip = new ToolTip(this.components);
            ResourceManager manager = new ResourceManager(typeof(OpenProfileForm));
            this.cancelBtn = new UltraButton();
            this.okBtn = new UltraButton();
            this.newBtn = new UltraButton();
            this.editBtn = new UltraButton();
            this.infoLabel = new Label();
            this.sdkListView = new FlatListView();
            this.profileImageList = new ImageList(this.components);
            this.SuspendLayout();
            this.newBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.newBtn.Location = new Point(10, 0x10f);
            this.newBtn.Name = "NewProfileButton";
            this.newBtn.Size = new Size(0x4a, 0x19);
            this.newBtn.TabIndex = 3;
            this.newBtn.Text = "New...";
            this.newBtn.Click += new EventHandler(this.newBtn_Click);
            this.editBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.editBtn.Location = new Point(0x5e, 0x10f);
            this.editBtn.Name = "EditProfileButton";
            this.editBtn.Size = new Size(0x4a, 0x19);
            this.editBtn.TabIndex = 3;
            this.editBtn.Text = "Edit...";
            this.editBtn.Click += new EventHandler(this.editBtn_Click);
            this.okBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.okBtn.Location = new Point(420, 0x10f);
            this.okBtn.Name = "OKButton";
            this.okBtn.Size = new Size(0x4a, 0x19);
            this.okBtn.TabIndex = 4;
            this.okBtn.Text = "OK";
            this.okBtn.Click += new EventHandler(this.okBtn_Click);
            this.cancelBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cancelBtn.DialogResult = DialogResult.Cancel;
            this.cancelBtn.Location = new Point(500, 0x10f);
            this.cancelBtn.Name = "CancelBtn";
            this.cancelBtn.Size = new Size(0x4a, 0x19);
            this.cancelBtn.TabIndex = 5;
            this.cancelBtn.Text = "Cancel";
            this.cancelBtn.Click += new EventHandler(this.cancelBtn_Click);
            this.infoLabel.Location = new Point(10, 12);
            this.infoLabel.Name = "InfoLabel";
            this.infoLabel.Size = new Size(0x13e, 0x18);
            this.infoLabel.TabIndex = 1;
            this.infoLabel.Text = "Select existing Profile from list.";
            this.profileImageList.ImageSize = new Size(0x10, 0x10);
            this.profileImageList.ImageStream = (ImageListStreamer)manager.GetObject("ProfileImageList.ImageStream");
            this.profileImageList.TransparentColor = Color.Magenta;
            this.sdkListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.sdkListView.Location = new Point(10, 0x30);
            this.sdkListView.ListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.sdkListView.ListView.SmallImageList = this.profileImageList;
            this.sdkListView.ListView.HideSelection = false;
            ColumnHeader nameColumnHeader = new ColumnHeader();
            nameColumnHeader.Text = "Name";
            nameColumnHeader.Width = 170;
            ColumnHeader typeColumnHeader = new ColumnHeader();
            typeColumnHeader.Text = "Type";
            typeColumnHeader.Width = 50;
            ColumnHeader lastModifiedColumnHeader = new ColumnHeader();
            lastModifiedColumnHeader.Text = "Last Modified";
            lastModifiedColumnHeader.Width = 82;
            ColumnHeader descriptionColumnHeader = new ColumnHeader();
            descriptionColumnHeader.Text = "Description";
            descriptionColumnHeader.Width = 190;
            ColumnHeader authorColumnHeader = new ColumnHeader();
            authorColumnHeader.Text = "Author";
            authorColumnHeader.Width = 70;
            this.sdkListView.ListView.Columns.AddRange(new ColumnHeader[] { nameColumnHeader, typeColumnHeader, lastModifiedColumnHeader, descriptionColumnHeader, authorColumnHeader });
            this.sdkListView.ListView.FullRowSelect = true;
            this.sdkListView.ListView.View = View.Details;
            this.sdkListView.Name = "SdkListView";
            this.sdkListView.Size = new Size(0x234, 0xd4);
            this.sdkListView.TabIndex = 2;
            this.sdkListView.ListView.DoubleClick += new EventHandler(this.sdkListView_DoubleClick);
            this.sdkListView.ListView.SelectedIndexChanged += new EventHandler(this.UpdateControls);
            this.sdkListView.ListView.Click += new EventHandler(this.sdkListView_Click);
            this.sdkListView.ListView.MouseMove += new MouseEventHandler(this.sdkListView_MouseMove);
            this.CancelButton = this.cancelBtn;
            this.AcceptButton = this.okBtn;
            this.ClientSize = new Size(0x247, 0x131);
            this.Controls.Add(this.sdkListView);
            this.Controls.Add(this.infoLabel);
            this.Controls.Add(this.editBtn);
            this.Controls.Add(this.newBtn);
            this.Controls.Add(this.cancelBtn);
            this.Controls.Add(this.okBtn);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Font = new Font("Tahoma", 8.25f);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "OpenProfileForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Open Profile";
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Both buttons need at least one selected row. OK and Edit both work on SelectedItems[0].
        /// </summary>
        private void UpdateControls(object sender, EventArgs eargs)
        {
            this.editBtn.Enabled = ((this.sdkListView.ListView.SelectedItems != null)) && (this.sdkListView.ListView.SelectedItems.Count > 0);
            this.okBtn.Enabled = (this.sdkListView.ListView.SelectedItems != null) && (this.sdkListView.ListView.SelectedItems.Count > 0);
        }

        /// <summary>
        /// Shows a tooltip with a cell's full text only when the pointer is over a Name or
        /// Description cell whose text does not fit its column. Anywhere else, any existing tooltip
        /// is cleared.
        /// </summary>
        private void sdkListView_MouseMove(object sender, MouseEventArgs e)
        {
            ListViewItem item = this.sdkListView.ListView.GetItemAt(e.X, e.Y);
            if (item != null)
            {
                ListViewItem.ListViewSubItem subitem = this.HitTestSubItems(new Point(e.X, e.Y));
                if (subitem != null)
                {
                    this.tooltip.SetToolTip(this.sdkListView.ListView, subitem.Text);
                }
                else
                {
                    this.tooltip.RemoveAll();
                }
            }
            else
            {
                this.tooltip.RemoveAll();
            }
        }

        /// <summary>
        /// Uses the current mouse position rather than the selection. A click that lands on no row
        /// disables Edit, even if UpdateControls had enabled it.
        /// </summary>
        private void sdkListView_Click(object sender, EventArgs eargs)
        {
            Point position = this.sdkListView.ListView.PointToClient(Control.MousePosition);
            ListViewItem item = this.sdkListView.ListView.GetItemAt(position.X, position.Y);

            this.editBtn.Enabled = item != null;
        }

        /// <summary>
        /// The hit test checks that the double-click landed on a row before SelectedItems[0] is
        /// read. It then ends the dialog the same way OK does.
        /// </summary>
        private void sdkListView_DoubleClick(object sender, EventArgs eargs)
        {
            Point position = this.sdkListView.ListView.PointToClient(Control.MousePosition);
            ListViewItem item = this.sdkListView.ListView.GetItemAt(position.X, position.Y);
            if (item != null)
            {
                this.selectedProfileIndex = this.sdkListView.ListView.SelectedItems[0].Index;
                this.DialogResult = DialogResult.OK;
                this.Dispose();
            }
        }

        /// <summary>
        /// Makes the selected profile current so the editor opens on it. After the editor closes,
        /// the list is rebuilt and the row at the service's current index is reselected. Finally
        /// the profile that was current before the click is restored by display name. Any exception
        /// goes to the handled-exception service.
        /// </summary>
        private void editBtn_Click(object sender, EventArgs eargs)
        {
            IHandledExceptionService exhandler = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
            try
            {
                IProfileService profileService = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
                string currentProfileName = profileService.CurrentProfile.DisplayName;

                if (this.sdkListView.ListView.SelectedItems != null)
                {
                    if (this.sdkListView.ListView.SelectedItems.Count > 0)
                    {
                        profileService.SetCurrentProfile(this.sdkListView.ListView.SelectedItems[0].Index);
                    }
                }

                using (ProfilesEditorForm dlg = new ProfilesEditorForm())
                {
                    if (!dlg.IsDisposed)
                    {
                        dlg.ShowDialog(this);
                        this.PopulateList();
                        if (this.sdkListView.ListView.Items.Count > 0)
                        {
                            // The rebuilt list has one row per profile in service order, so
                            // CurrentProfileIndex lines up with a row index.
                            this.sdkListView.ListView.Items[profileService.CurrentProfileIndex].Selected = true;
                            this.sdkListView.ListView.Focus();
                        }
                    }
                    else
                    {
                        exhandler.LogHandler("ProfilesEditorForm was disposed unexpectedly.");
                    }
                }

                // Restores the profile that was current before the click, so opening the editor
                // from here leaves the service's current profile unchanged.
                profileService.SetCurrentProfile(currentProfileName);
            }
            catch (Exception ex)
            {
                exhandler.HandledExceptionHandler(ex);
            }
        }
        
        /// <summary>
        /// Like Edit, it temporarily makes the selected profile current while the details dialog is
        /// open, then restores the earlier current profile by name. The details dialog starts with
        /// "My Profile" as its proposed name.
        /// </summary>
        private void newBtn_Click(object sender, EventArgs eargs)
        {
            try
            {
                IProfileService profileService = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
                string currentProfileName = profileService.CurrentProfile.DisplayName;

                if (this.sdkListView.ListView.SelectedItems != null)
                {
                    if (this.sdkListView.ListView.SelectedItems.Count > 0)
                    {
                        profileService.SetCurrentProfile(this.sdkListView.ListView.SelectedItems[0].Index);
                    }
                }
                
                using (ProfileDetailsForm dlg = new ProfileDetailsForm(null, this.Icon, "My Profile"))
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        RulesProfile newProfile = profileService.CreateNewOrUpdateProfile(
                            dlg.ProfileName, dlg.Description, dlg.Author, dlg.BaseProfileIndex);

                        // The service's current index, read after CreateNewOrUpdateProfile,
                        // becomes both the selected row and the value SelectedProfileIndex
                        // returns.
                        this.selectedProfileIndex = profileService.CurrentProfileIndex;
                        this.PopulateList();
                        if (this.sdkListView.ListView.Items.Count > 0)
                        {
                            this.sdkListView.ListView.Items[this.selectedProfileIndex].Selected = true;
                            this.sdkListView.ListView.Focus();
                        }
                    }
                }

                profileService.SetCurrentProfile(currentProfileName);
            }
            catch (Exception ex)
            {
                IHandledExceptionService exhandler = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exhandler.HandledExceptionHandler(ex);
            }
        }

        private void cancelBtn_Click(object sender, EventArgs eargs)
        {
            this.Dispose();
        }

        /// <summary>
        /// Does nothing without a selection. This can still be reached through Enter, because
        /// AcceptButton ignores whether OK is enabled.
        /// </summary>
        private void okBtn_Click(object sender, EventArgs eargs)
        {
            if (this.sdkListView.ListView.SelectedItems.Count > 0)
            {
                this.selectedProfileIndex = this.sdkListView.ListView.SelectedItems[0].Index;
                this.DialogResult = DialogResult.OK;
                this.Dispose();
            }
        }

        /// <summary>
        /// Rebuilds every row from scratch, so selection is lost and callers reselect afterwards.
        /// The row count comes from GetProfileNames, and each row's data comes from Profiles[i].
        /// Cells follow the column order Name, Type, Last Modified, Description, Author, and every
        /// row uses image 0.
        /// </summary>
        private void PopulateList()
        {
            this.SuspendLayout();
            this.sdkListView.ListView.Items.Clear();
            IProfileService profileService = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));

            string[] profileNames = profileService.GetProfileNames();
            if (profileNames != null)
            {
                for (int i = 0; i < profileNames.Length; ++i)
                {
                    RulesProfile profile = profileService.Profiles[i];

                    // Formatting an empty string and trimming the end leaves exactly "[User]" or
                    // "[Built-in]" in the Type column.
                    ListViewItem item = new ListViewItem(
                        new string[] {
                            profile.Name, (!profile.IsBuiltInProfile ? String.Format("[User] {0}", String.Empty) : String.Format("[Built-in] {0}", String.Empty)).TrimEnd(),
                            profile.LastUpdated, profile.Description, profile.Author 
                        }, 0);
            
                    this.sdkListView.ListView.Items.Add(item);
                }
            }

            this.ResumeLayout(false);
        }

        /// <summary>
        /// Finds which cell of the row under the point was hit and returns it only if it is column
        /// 0 or 3 and its text is truncated; otherwise it returns null. Subitem bounds are scanned
        /// from column 1 upward, and a point left of a subitem's left edge counts as column 0. For
        /// example, with widths 170, 50, 82, 190, 70, X = 100 lies left of column 1 (starting near
        /// 170), so Name is hit. X = 350 lies within column 3, which spans about 302–492.
        /// </summary>
        private ListViewItem.ListViewSubItem HitTestSubItems(Point location)
        {
            ListViewItem.ListViewSubItem hitSubItem = null;
            int hitIndex = -1;
        
            ListView view = this.sdkListView.ListView;
            ListViewItem rowItem = view.GetItemAt(location.X, location.Y);
        
            if (rowItem != null)
            {
                if (rowItem.SubItems.Count > 1)
                {
                    int i;
                    for (i = 1; i < rowItem.SubItems.Count; i++)
                    {
                        hitSubItem = rowItem.SubItems[i];
                        Rectangle subItemBounds = rowItem.SubItems[i].Bounds;
                        if ((location.X < subItemBounds.Left))
                        {
                            hitSubItem = rowItem.SubItems[0];
                            hitIndex = 0;
                            break;
                        }
                        if ((location.X >= subItemBounds.Left))
                        {
                            if ((location.X <= subItemBounds.Right))
                            {
                                hitIndex = i;
                                break;
                            }
                        }
                        // Clears the candidate when the point lies right of this subitem, so that
                        // if no column matches, the method returns null.
                        hitSubItem = null;
                    }
                }
            }
            if ((hitSubItem == null) || (rowItem == null))
            {
                hitIndex = -1;
            }
        
            if ((hitIndex >= 0))
            {
                if ((hitIndex < rowItem.SubItems.Count))
                {
                    // Only Name and Description are checked, the two widest text columns.
                    if ((hitIndex == 0) || (hitIndex == 3))
                    {
                        if (IsSubItemTextTruncated(rowItem, hitIndex))
                        {
                            return rowItem.SubItems[hitIndex];
                        }
                    }
                }
            }

            return null;
        }
        
        /// <summary>
        /// Compares the measured text width, in the list's font, against the column width. For
        /// Name, the 16-pixel icon width is subtracted first. For example, a 160-pixel name in the
        /// 170-wide Name column leaves 154 pixels of room, so it counts as truncated.
        /// </summary>
        private bool IsSubItemTextTruncated(ListViewItem item, int columnIndex)
        {
            string text = item.SubItems[columnIndex].Text;

            int columnWidth = this.sdkListView.ListView.Columns[columnIndex].Width;
            if (columnIndex == 0)
                columnWidth -= this.profileImageList.ImageSize.Width;

            // The Graphics object is created on each call, so the finally block must dispose it.
            Graphics g = item.ListView.CreateGraphics();

            try
            {
                int textWidth = (int)g.MeasureString(text, item.ListView.Font).Width;
                return textWidth >= columnWidth;
            }
            finally
            {
                if (g != null)
                    g.Dispose();
            }
        }

    }
}

/*
 * Shows a modal dialog listing modified profile names with checkboxes, all initially checked, so
 * the user can choose which to save. The caller reads ModifiedProfiles after the dialog closes,
 * and the Yes, No or Cancel button sets the dialog result. Checking or unchecking an item decides
 * whether Yes is enabled, and resizing keeps the single column as wide as the list.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using TalreLio.CodeItRight.Gui;

namespace TalreLio.CodeItRight.RuleDesigner {
    public sealed class SaveModifiedProfiles : Form {
        private IContainer components;
        private Label lblHeader;
        private FlatListView profilesListView;
        private ColumnHeader columnHeader1;
        private UltraButton yesButton;
        private UltraButton noButton;
        private UltraButton cancelButton;

        public SaveModifiedProfiles(string[] modifiedProfiles) {
            InitializeComponent();

            for (int i = modifiedProfiles.Length, j = 0; j < i; j++) {
                ListViewItem item = new ListViewItem(modifiedProfiles[j]);

                item.Checked = true;
                profilesListView.ListView.Items.Add(item);
            }

            // The Resize handler is called directly so the column fits the list before the first
            // resize happens; the designer's width of 372 is replaced here.
            profilesListView_Resize(profilesListView.ListView, EventArgs.Empty);
        }

        /// <summary>
        /// The array is rebuilt from the list on every read and holds the checked item texts in
        /// display order. It is empty, not null, when nothing is checked.
        /// </summary>
        public string[] ModifiedProfiles {
            get {
                ArrayList list = new ArrayList();
                ListView.ListViewItemCollection items = profilesListView.ListView.Items;
                int itemCount, j;

                if (items != null) {
                    for (itemCount = items.Count, j = 0; j < itemCount; j++) {
                        ListViewItem item = items[j];

                        if (item.Checked) {
                            int pos = list.Add(item.Text);
                        }
                    }
                }

                string[] value = new string[list.Count];

                list.CopyTo(value);

                return value;
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            lblHeader = new Label();
            profilesListView = new FlatListView();
            columnHeader1 = new ColumnHeader();
            yesButton = new UltraButton();
            noButton = new UltraButton();
            cancelButton = new UltraButton();
            SuspendLayout();
            lblHeader.Location = new Point(10, 12);
            lblHeader.Name = "HeaderLabel";
            lblHeader.Size = new Size(378, 24);
            lblHeader.TabIndex = 1;
            lblHeader.Text = "Do you want to save changes to the modified profiles?";
            var anchorStyle1 = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right;
            profilesListView.Anchor = anchorStyle1;
            profilesListView.ListView.CheckBoxes = true;
            profilesListView.ListView.Columns.AddRange(new ColumnHeader[] {columnHeader1});
            profilesListView.Location = new Point(10, 48);
            profilesListView.ListView.FullRowSelect = false;
            profilesListView.Name = "ProfilesListView";
            profilesListView.Size = new Size(430, 120);
            profilesListView.TabIndex = 2;
            profilesListView.ListView.View = View.Details;
            profilesListView.ListView.Resize += new EventHandler(profilesListView_Resize);
            profilesListView.ListView.ItemChecked += new ItemCheckedEventHandler(profilesListView_ItemChecked);
            columnHeader1.Text = "Profiles to be saved";
            columnHeader1.Width = 372;
            yesButton.DialogResult = DialogResult.Yes;
            var anchorStyle2 = AnchorStyles.Bottom | AnchorStyles.Right;
            yesButton.Anchor = anchorStyle2;
            yesButton.Location = new Point(207, 179);
            yesButton.Name = "YesButton";
            yesButton.Size = new Size(74, 25);
            yesButton.TabIndex = 3;
            yesButton.Text = "&Yes";
            yesButton.Click += new EventHandler(YesButton_Click);
            noButton.DialogResult = DialogResult.No;
            var anchorStyle3 = AnchorStyles.Bottom | AnchorStyles.Right;
            noButton.Anchor = anchorStyle3;
            noButton.Location = new Point(287, 179);
            noButton.Name = "NoButton";
            noButton.Size = new Size(74, 25);
            noButton.TabIndex = 4;
            noButton.Text = "&No";
            cancelButton.DialogResult = DialogResult.Cancel;
            var anchorStyle4 = AnchorStyles.Bottom | AnchorStyles.Right;
            cancelButton.Anchor = anchorStyle4;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(367, 179);
            cancelButton.Name = "CanclButton";
            cancelButton.Size = new Size(74, 25);
            cancelButton.TabIndex = 5;
            cancelButton.Text = "Cancel";
            CancelButton = cancelButton;
            AcceptButton = yesButton;
            ClientSize = new Size(450, 213);
            Controls.Add(cancelButton);
            Controls.Add(noButton);
            Controls.Add(yesButton);
            Controls.Add(profilesListView);
            Controls.Add(lblHeader);
            Name = "SaveModifiedProfiles";
            MaximumSize = new Size(450, 213);
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Save Modified Profiles";
            AutoScaleMode = AutoScaleMode.Font;
            AutoScaleDimensions = new SizeF(6f, 13f);
            ResumeLayout(false);
        }

        private void profilesListView_ItemChecked(object sender, ItemCheckedEventArgs e) {
            string[] selectedProfiles = ModifiedProfiles;

            // Unchecking every profile yields an empty array, which disables Yes.
            yesButton.Enabled = selectedProfiles != null && selectedProfiles.Length > 0;
        }

        private void profilesListView_Resize(object sender, EventArgs e) {
            ColumnHeader colHeader = profilesListView.ListView.Columns[0];
            Size size = profilesListView.Size;

            // The width is based on the outer FlatListView rather than the sender, so a 430-pixel
            // list gives a 428-pixel column.
            colHeader.Width = size.Width - 2;
        }

        private void YesButton_Click(object sender, EventArgs e) {
            Close();
        }
    }
}

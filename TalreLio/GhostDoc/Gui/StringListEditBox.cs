/*
 * A user control for editing a list of strings, with a text box for new entries, a list box bound
 * to a StringCollection, and Add and Remove buttons. As the user types, the nearest matching entry
 * is selected. Enter or Add trims the text and raises AddingItem so handlers can cancel or rewrite
 * it. Empty or duplicate entries are refused; otherwise the entry is inserted (in order when
 * Sorted) and Changed is raised. Delete or Remove drops the selected entry, and AdjustButtons
 * re-evaluates which buttons are enabled after each step.
 */
namespace TalreLio.GhostDoc.Gui
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public sealed class StringListEditBox : UserControl
    {
        /// <summary>
        /// Single backing store, shared with Items and bound as the list box's DataSource on load;
        /// every edit goes through it and reaches the screen only via RefreshBinding.
        /// </summary>
        private StringCollection stringList;
        private StringListEditBoxItems items;
        private bool sorted;
        /// <summary>
        /// Set while AddItem clears the text box, so the TextChanged handler skips its search and
        /// events.
        /// </summary>
        private bool internalChange;
        /// <summary>
        /// True when the text box holds text not found in the list; exposed as
        /// HasEnteredTextPending.
        /// </summary>
        private bool inputAvailable;

        private NonBeepingTextBox c_edtNewItem;
        private Button c_btnAddItem;
        private ListBox c_lstItems;
        private Button c_btnRemoveItem;
        private Panel c_pnlButtons;
        private Label c_lblDivider2;
        private Panel c_pnlInputFields;
        private Label c_lblDivider1;

        private Container components;

        /// <summary>
        /// Raised after every user edit of the text box, but not when AddItem clears it.
        /// </summary>
        public event EventHandler EditingText;

        /// <summary>
        /// Raised after an add or remove made through this control's own UI.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Raised before an add; handlers may cancel it or change the text to add.
        /// </summary>
        public event StringListEditBoxCancelEventHandler AddingItem;

        public StringListEditBox()
        {
            this.InitializeComponent();

            this.stringList = new StringCollection();
            this.items = new StringListEditBoxItems(this.stringList);
            // Edits made through Items re-sort when needed and refresh the list box via
            // OnItemsChanged.
            this.items.Changed += this.OnItemsChanged;

            // Dividers take the control's background so they appear as plain gaps between the text
            // box, list and buttons.
            this.c_lblDivider1.BackColor = this.BackColor;
            this.c_lblDivider2.BackColor = this.BackColor;
        }

        private void InitializeComponent()
        {
            this.c_edtNewItem = new NonBeepingTextBox();
            this.c_btnAddItem = new Button();
            this.c_lstItems = new ListBox();
            this.c_btnRemoveItem = new Button();
            this.c_pnlButtons = new Panel();
            this.c_lblDivider2 = new Label();
            this.c_pnlInputFields = new Panel();
            this.c_lblDivider1 = new Label();
            this.c_pnlButtons.SuspendLayout();
            this.c_pnlInputFields.SuspendLayout();
            this.SuspendLayout();

            //
            // c_edtNewItem
            //
            this.c_edtNewItem.Dock = DockStyle.Top;
            this.c_edtNewItem.Location = new Point(0, 2);
            this.c_edtNewItem.Name = "c_edtNewItem";
            this.c_edtNewItem.Size = new Size(197, 20);
            this.c_edtNewItem.TabIndex = 0;
            this.c_edtNewItem.EnterPressed += this.c_edtNewItem_EnterPressed;
            this.c_edtNewItem.TextChanged += this.c_edtNewItem_TextChanged;

            //
            // c_btnAddItem
            //
            this.c_btnAddItem.Dock = DockStyle.Top;
            this.c_btnAddItem.FlatStyle = FlatStyle.System;
            this.c_btnAddItem.Location = new Point(0, 0);
            this.c_btnAddItem.Name = "c_btnAddItem";
            this.c_btnAddItem.Size = new Size(75, 23);
            this.c_btnAddItem.TabIndex = 1;
            this.c_btnAddItem.Text = "Add";
            this.c_btnAddItem.Click += this.c_btnAddItem_Click;

            //
            // c_lstItems
            //
            this.c_lstItems.Dock = DockStyle.Fill;
            this.c_lstItems.IntegralHeight = false;
            this.c_lstItems.Location = new Point(0, 26);
            this.c_lstItems.Name = "c_lstItems";
            this.c_lstItems.Size = new Size(197, 198);
            this.c_lstItems.TabIndex = 2;
            this.c_lstItems.KeyDown += this.c_lstItems_KeyDown;

            //
            // c_btnRemoveItem
            //
            this.c_btnRemoveItem.Dock = DockStyle.Top;
            this.c_btnRemoveItem.FlatStyle = FlatStyle.System;
            this.c_btnRemoveItem.Location = new Point(0, 27);
            this.c_btnRemoveItem.Name = "c_btnRemoveItem";
            this.c_btnRemoveItem.Size = new Size(75, 23);
            this.c_btnRemoveItem.TabIndex = 3;
            this.c_btnRemoveItem.Text = "Remove";
            this.c_btnRemoveItem.Click += this.c_btnRemoveItem_Click;

            //
            // c_pnlButtons
            //
            this.c_pnlButtons.Controls.Add(this.c_btnRemoveItem);
            this.c_pnlButtons.Controls.Add(this.c_lblDivider2);
            this.c_pnlButtons.Controls.Add(this.c_btnAddItem);
            this.c_pnlButtons.Dock = DockStyle.Right;
            this.c_pnlButtons.Location = new Point(205, 0);
            this.c_pnlButtons.Name = "c_pnlButtons";
            this.c_pnlButtons.Size = new Size(75, 224);
            this.c_pnlButtons.TabIndex = 4;

            //
            // c_lblDivider2
            //
            this.c_lblDivider2.BackColor = Color.FromArgb(255, 224, 192);
            this.c_lblDivider2.Dock = DockStyle.Top;
            this.c_lblDivider2.Location = new Point(0, 23);
            this.c_lblDivider2.Name = "c_lblDivider2";
            this.c_lblDivider2.Size = new Size(75, 4);
            this.c_lblDivider2.TabIndex = 4;

            //
            // c_pnlInputFields
            //
            this.c_pnlInputFields.Controls.Add(this.c_lstItems);
            this.c_pnlInputFields.Controls.Add(this.c_lblDivider1);
            this.c_pnlInputFields.Controls.Add(this.c_edtNewItem);
            this.c_pnlInputFields.Dock = DockStyle.Fill;
            this.c_pnlInputFields.Location = new Point(0, 0);
            this.c_pnlInputFields.Name = "c_pnlInputFields";
            this.c_pnlInputFields.Padding = new Padding(0, 2, 8, 0);
            this.c_pnlInputFields.Size = new Size(205, 224);
            this.c_pnlInputFields.TabIndex = 5;

            //
            // c_lblDivider1
            //
            this.c_lblDivider1.BackColor = Color.FromArgb(255, 224, 192);
            this.c_lblDivider1.Dock = DockStyle.Top;
            this.c_lblDivider1.Location = new Point(0, 22);
            this.c_lblDivider1.Name = "c_lblDivider1";
            this.c_lblDivider1.Size = new Size(197, 4);
            this.c_lblDivider1.TabIndex = 5;

            //
            // StringListEditBox
            //
            this.Controls.Add(this.c_pnlInputFields);
            this.Controls.Add(this.c_pnlButtons);
            this.Name = "StringListEditBox";
            this.Size = new Size(280, 224);
            this.c_pnlButtons.ResumeLayout(false);
            this.c_pnlInputFields.ResumeLayout(false);
            this.c_pnlInputFields.PerformLayout();
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        public int TextBoxWidth => this.c_edtNewItem.Width;

        /// <summary>
        /// The list box is bound here rather than in the constructor, and the buttons are set from
        /// the initial text and selection.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (this.stringList != null)
            {
                this.c_lstItems.DataSource = this.stringList;
            }

            this.AdjustButtons();
        }

        protected void OnEditingText(EventArgs e)
        {
            if (this.EditingText != null)
            {
                this.EditingText(this, e);
            }
        }

        protected void OnChanged(EventArgs e)
        {
            if (this.Changed != null)
            {
                this.Changed(this, e);
            }
        }

        protected void OnAddingItem(StringListEditBoxCancelEventArgs args)
        {
            if (this.AddingItem != null)
            {
                this.AddingItem(this, args);
            }
        }

        /// <summary>
        /// Buttons would otherwise inherit the parent's new background, so they are pinned to the
        /// system control color while the dividers follow the change.
        /// </summary>
        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);

            if (!this.DesignMode)
            {
                this.c_lblDivider1.BackColor = this.BackColor;
                this.c_lblDivider2.BackColor = this.BackColor;

                this.c_btnAddItem.BackColor = SystemColors.Control;
                this.c_btnRemoveItem.BackColor = SystemColors.Control;
            }
        }

        private void c_edtNewItem_TextChanged(object sender, EventArgs e)
        {
            // Skips while AddItem clears the box, so clearing neither moves the selection nor
            // raises EditingText.
            if (this.internalChange)
            {
                return;
            }

            if (this.c_edtNewItem.Text.Length > 0)
            {
                // The exact match on the trimmed text wins; failing that, the first entry starting
                // with it is chosen. For example, with entries alpha and beta, typing "be" selects
                // beta. No match leaves the selection as it is.
                string item = this.c_edtNewItem.Text.Trim();
                int oldIndex = this.c_lstItems.SelectedIndex;
                int newIndex = this.c_lstItems.FindStringExact(item);

                if (newIndex == -1)
                {
                    newIndex = this.c_lstItems.FindString(item);
                }

                if (newIndex != -1 && newIndex != oldIndex)
                {
                    this.c_lstItems.SelectedIndex = newIndex;
                }
            }

            this.AdjustButtons();

            this.OnEditingText(System.EventArgs.Empty);
        }

        private void c_btnAddItem_Click(object sender, EventArgs e)
        {
            if (this.AddItem())
            {
                this.AdjustButtons();
            }
        }

        private void c_btnRemoveItem_Click(object sender, EventArgs e)
        {
            if (this.RemoveItem())
            {
                this.AdjustButtons();
            }
        }

        /// <summary>
        /// Delete in the list box behaves the same as the Remove button.
        /// </summary>
        private void c_lstItems_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                if (this.RemoveItem())
                {
                    this.AdjustButtons();
                }
            }
        }

        private void c_edtNewItem_EnterPressed(object sender, EventArgs e)
        {
            if (this.AddItem())
            {
                this.AdjustButtons();
            }
        }

        /// <summary>
        /// Runs when Items changes the collection: it re-sorts if Sorted is set, then pushes the
        /// new contents to the list box.
        /// </summary>
        private void OnItemsChanged(object o, EventArgs e)
        {
            if (this.sorted)
            {
                this.SortList();
            }

            this.RefreshBinding();
            this.AdjustButtons();
        }

        /// <summary>
        /// A StringCollection raises no change notifications, so the list box's CurrencyManager is
        /// refreshed by hand after every edit.
        /// </summary>
        private void RefreshBinding()
        {
            CurrencyManager cmgr = this.c_lstItems.BindingContext[this.stringList] as CurrencyManager;
            if (cmgr != null)
            {
                cmgr.Refresh();
            }
        }

        /// <summary>
        /// Refills the same collection instead of replacing it, so the binding and Items keep
        /// pointing at it.
        /// </summary>
        private void SortList()
        {
            ArrayList arr = new ArrayList(this.stringList);
            arr.Sort();

            this.stringList.Clear();
            foreach (string s in arr)
            {
                this.stringList.Add(s);
            }
        }

        private void AdjustButtons()
        {
            bool texted = this.c_edtNewItem.Text.Length > 0;
            bool selectedText = this.c_lstItems.SelectedIndex != -1;

            // uniqueText is true when the untrimmed text already matches an entry, which disables
            // Add. Text such as " a" while "a" exists, or text that is only spaces, still enables
            // Add; AddItem then refuses it after trimming.
            bool uniqueText = false;
            if (texted)
            {
                uniqueText =
                    this.c_lstItems.FindStringExact(this.c_edtNewItem.Text) !=
                    -1;
            }

            this.inputAvailable = texted && !uniqueText;

            this.c_btnAddItem.Enabled = this.inputAvailable;
            this.c_btnRemoveItem.Enabled = selectedText;
        }

        private bool AddItem()
        {
            string item = this.c_edtNewItem.Text.Trim();
            // Handlers see the trimmed text and may replace it through Item before the checks
            // below.
            StringListEditBoxCancelEventArgs e = new StringListEditBoxCancelEventArgs(item);
            this.OnAddingItem(e);

            if (e.Cancel)
            {
                return false;
            }

            item = e.Item;
            if (item.Length == 0)
            {
                return false;
            }

            // The list box's exact match ignores case, so "Foo" is refused when "foo" exists.
            if (this.c_lstItems.FindStringExact(item) != -1)
            {
                return false;
            }

            if (!this.sorted)
            {
                this.stringList.Add(item);
            }
            else
            {
                // i counts the visited entries, and the item is inserted before the first entry
                // that sorts after it. For example, adding b to [a, c] inserts it at index 1.
                int i = -1;
                foreach (string s in this.stringList)
                {
                    i++;

                    if (string.Compare(s, item) > 0)
                    {
                        this.stringList.Insert(i, item);
                        break;
                    }
                }

                // No insert happened only if the list was empty (i is -1) or the loop ended at the
                // last index without finding a greater entry, so the item is appended. After an
                // insert, i is at most Count - 2.
                if (i == -1 || i == this.stringList.Count - 1)
                {
                    this.stringList.Add(item);
                }
            }

            // The refresh must come first so the list box can find and select the new entry.
            this.RefreshBinding();
            this.c_lstItems.SelectedIndex = this.c_lstItems.FindStringExact(item);

            this.internalChange = true;
            this.c_edtNewItem.Clear();
            this.internalChange = false;
            this.inputAvailable = false;
            this.OnChanged(System.EventArgs.Empty);

            return true;
        }

        /// <summary>
        /// The list box index equals the collection index, because the list box shows stringList
        /// directly.
        /// </summary>
        private bool RemoveItem()
        {
            int idx = this.c_lstItems.SelectedIndex;
            if (idx == -1)
            {
                return false;
            }

            this.stringList.RemoveAt(idx);

            this.RefreshBinding();

            this.OnChanged(new EventArgs());

            return true;
        }

        /// <summary>
        /// Wrapper over stringList whose changes re-sort and rebind via OnItemsChanged; it is
        /// hidden from the property grid.
        /// </summary>
        [Browsable(false)]
        public StringListEditBoxItems Items => this.items;

        /// <summary>
        /// Lets a host detect text that was typed but not yet added; it reflects the last
        /// AdjustButtons or AddItem.
        /// </summary>
        public bool HasEnteredTextPending => this.inputAvailable;

        [Description("A value indicating whether the items in the list are sorted.")]
        [DefaultValue(false)]
        public bool Sorted
        {
            get => this.sorted;

            // Turning sorting on re-sorts the existing entries. Turning it off keeps the current
            // order, and later adds are appended.
            set
            {
                if (this.sorted == value)
                {
                    return;
                }

                this.sorted = value;

                if (this.stringList == null || this.stringList.Count == 0)
                {
                    return;
                }

                if (this.sorted)
                {
                    this.SortList();
                    this.RefreshBinding();
                }
            }
        }

        [DefaultValue(75)]
        [Description("Width of the Add and Remove buttons")]
        public int ButtonWidth
        {
            get => this.c_pnlButtons.Width;

            set => this.c_pnlButtons.Width = value;
        }
    }
}

using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

namespace TalreLio.LorvoLor.Gui
{
    /// <summary>
    /// An edit box to edit a list of strings.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Can't avoid that")]
    public sealed class StringListEditBox : UserControl
    {
        #region Fields

        /// <summary>
        /// The actual item list.
        /// </summary>
        private StringCollection items;

        /// <summary>
        /// The wrapper class all calls go through.
        /// </summary>
        private StringListEditBoxItems editItems;

        /// <summary>
        /// Indicates whether we're editing an existing item.
        /// </summary>
        private bool isEditing;

        /// <summary>
        /// Indicates whether the list should be sorted.
        /// </summary>
        private bool sorted;

        /// <summary>
        /// Indicates whether we have a pending item.
        /// </summary>
        private bool hasEnteredTextPending;

        /// <summary>
        /// The text box where new items are entered.
        /// </summary>
        private NonBeepingTextBox itemBox;

        /// <summary>
        /// The add button.
        /// </summary>
        private Button addButton;

        /// <summary>
        /// The item list.
        /// </summary>
        private ListBox itemList;

        /// <summary>
        /// The remove button.
        /// </summary>
        private Button removeButton;

        /// <summary>
        /// The button panel.
        /// </summary>
        private Panel buttonPanel;

        /// <summary>
        /// First divider.
        /// </summary>
        private Label divider1;

        /// <summary>
        /// Second divider.
        /// </summary>
        private Label divider2;

        /// <summary>
        /// Input fields panel.
        /// </summary>
        private Panel inputFields;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private Container components;

        /// <summary>
        /// The <see cref="EditingText"/> event.
        /// </summary>
        private EventHandler editingText;

        /// <summary>
        /// The <see cref="Changed"/> event.
        /// </summary>
        private EventHandler changed;

        /// <summary>
        /// The <see cref="AddingItem"/> event.
        /// </summary>
        private StringListEditBoxCancelEventHandler addingItem;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StringListEditBox"/> class.
        /// </summary>
        public StringListEditBox()
        {
            InitializeComponent();

            // The wrapper is built over the same collection the list box binds to in OnLoad.
            // Changes made through Items therefore reach the display once FixListCursor refreshes
            // the binding.
            items = new StringCollection();
            editItems = new StringListEditBoxItems(items);
            // Host-side changes through Items come back here to be re-sorted and redisplayed,
            // because nothing else watches the collection.
            editItems.Changed += ItemsChanged;

            // Dividers take the control's back colour so they read as gaps rather than coloured
            // bars. The designer colour stays visible only at design time.
            divider1.BackColor = BackColor;
            divider2.BackColor = BackColor;
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.itemBox = new NonBeepingTextBox();
            this.addButton = new Button();
            this.itemList = new ListBox();
            this.removeButton = new Button();
            this.buttonPanel = new Panel();
            this.divider2 = new Label();
            this.inputFields = new Panel();
            this.divider1 = new Label();
            this.buttonPanel.SuspendLayout();
            this.inputFields.SuspendLayout();
            this.SuspendLayout();

            // itemBox
            this.itemBox.Dock = DockStyle.Top;
            this.itemBox.Location = new Point(0, 2);
            this.itemBox.Name = "c_edtNewItem";
            this.itemBox.Size = new Size(197, 20);
            this.itemBox.TabIndex = 0;
            this.itemBox.EnterPressed += new EventHandler(this.OnItemBoxEnterPressed);
            this.itemBox.TextChanged += new EventHandler(this.ItemTextChanged);

            // addButton
            this.addButton.Dock = DockStyle.Top;
            this.addButton.FlatStyle = FlatStyle.System;
            this.addButton.Location = new Point(0, 0);
            this.addButton.Name = "c_btnAddItem";
            this.addButton.Size = new Size(75, 23);
            this.addButton.TabIndex = 1;
            this.addButton.Text = "Add";
            this.addButton.Click += new EventHandler(this.OnAddNew);

            // itemList
            this.itemList.Dock = DockStyle.Fill;
            this.itemList.IntegralHeight = false;
            this.itemList.Location = new Point(0, 26);
            this.itemList.Name = "c_lstItems";
            this.itemList.Size = new Size(197, 198);
            this.itemList.TabIndex = 2;
            this.itemList.KeyDown += new KeyEventHandler(this.OnItemListKeyDown);

            // removeButton
            this.removeButton.Dock = DockStyle.Top;
            this.removeButton.FlatStyle = FlatStyle.System;
            this.removeButton.Location = new Point(0, 27);
            this.removeButton.Name = "c_btnRemoveItem";
            this.removeButton.Size = new Size(75, 23);
            this.removeButton.TabIndex = 3;
            this.removeButton.Text = "Remove";
            this.removeButton.Click += new EventHandler(this.OnRemoveSelected);

            // buttonPanel
            this.buttonPanel.Controls.Add(this.removeButton);
            this.buttonPanel.Controls.Add(this.divider2);
            this.buttonPanel.Controls.Add(this.addButton);
            this.buttonPanel.Dock = DockStyle.Right;
            this.buttonPanel.Location = new Point(205, 0);
            this.buttonPanel.Name = "c_pnlButtons";
            this.buttonPanel.Size = new Size(75, 224);
            this.buttonPanel.TabIndex = 4;

            // divider2
            this.divider2.BackColor = Color.FromArgb(255, 224, 192);
            this.divider2.Dock = DockStyle.Top;
            this.divider2.Location = new Point(0, 23);
            this.divider2.Name = "c_lblDivider2";
            this.divider2.Size = new Size(75, 4);
            this.divider2.TabIndex = 4;

            // inputFields
            this.inputFields.Controls.Add(this.itemList);
            this.inputFields.Controls.Add(this.divider1);
            this.inputFields.Controls.Add(this.itemBox);
            this.inputFields.Dock = DockStyle.Fill;
            this.inputFields.Location = new Point(0, 0);
            this.inputFields.Name = "c_pnlInputFields";
            this.inputFields.Padding = new Padding(0, 2, 8, 0);
            this.inputFields.Size = new Size(205, 224);
            this.inputFields.TabIndex = 5;

            // divider1
            this.divider1.BackColor = Color.FromArgb(255, 224, 192);
            this.divider1.Dock = DockStyle.Top;
            this.divider1.Location = new Point(0, 22);
            this.divider1.Name = "c_lblDivider1";
            this.divider1.Size = new Size(197, 4);
            this.divider1.TabIndex = 5;

            // StringListEditBox
            this.Controls.Add(this.inputFields);
            this.Controls.Add(this.buttonPanel);
            this.Name = "StringListEditBox";
            this.Size = new Size(280, 224);
            this.buttonPanel.ResumeLayout(false);
            this.inputFields.ResumeLayout(false);
            this.inputFields.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        #region IDisposable interface

        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> if managed resources should be disposed; otherwise, <c>false</c>.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Release any managed resources here
                if (components != null)
                {
                    components.Dispose();
                }
            }

            // Allow the base class to release its resources, if necessary
            base.Dispose(disposing);
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Width of the text box.
        /// </summary>
        public int TextBoxWidth
        {
            get { return itemBox.Width; }
        }
        #endregion

        #region Protected overriden UserControl methods

        /// <summary>
        /// Raises the <see cref="UserControl.Load"/> event.
        /// </summary>
        /// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The field is assigned in the constructor, so this check does not fail in practice.
            // The binding is set here, not in the constructor, so it happens once the control has
            // its BindingContext.
            if (this.items != null)
            {
                this.itemList.DataSource = this.items;
            }

            // Sets the starting button states: Add is disabled with an empty box, and Remove is
            // disabled with no selection.
            this.PerformButtonChecks();
        }
        #endregion

        #region Protected event handling methods

        /// <summary>
        /// Raises the <see cref="EditingText"/> event.
        /// </summary>
        /// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
        protected void OnEditingText(EventArgs e)
        {
            if (this.editingText != null)
            {
                editingText(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="Changed"/> event.
        /// </summary>
        /// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
        protected void OnChanged(EventArgs e)
        {
            if (this.changed != null)
            {
                changed(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="AddingItem"/> event.
        /// </summary>
        /// <param name="args">A <see cref="StringListEditBoxCancelEventArgs"/> that contains the event data.</param>
        protected void OnAddingItem(StringListEditBoxCancelEventArgs args)
        {
            if (this.addingItem != null)
            {
                this.addingItem(this, args);
            }
        }
        #endregion

        #region Protected overridden Control methods

        /// <summary>
        /// Raises the <see cref="Control.BackColorChanged"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);

            // Skipped in the designer so the coloured dividers stay visible while laying out the
            // control.
            if (!this.DesignMode)
            {
                this.divider1.BackColor = this.BackColor;
                this.divider2.BackColor = this.BackColor;

                // Without this the buttons would inherit the new BackColor like the other
                // children. Pinning them to the system colour keeps them looking like ordinary
                // buttons.
                this.addButton.BackColor = SystemColors.Control;
                this.removeButton.BackColor = SystemColors.Control;
            }
        }
        #endregion

        #region Private event handling methods

        /// <summary>
        /// Handles the <see cref="TextBox.TextChanged"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Complexity is okay here")]
        private void ItemTextChanged(object sender, EventArgs e)
        {
            // Set while AddNewInternal clears the box after a commit. Returning here stops the
            // cleared text from moving the selection or raising EditingText for a change the user
            // did not type.
            if (this.isEditing)
            {
                return;
            }

            if (this.itemBox.Text.Length > 0)
            {
                // The search uses trimmed text, but PerformButtonChecks tests the untrimmed text.
                // Only trailing or leading spaces make the two disagree.
                string tempString = this.itemBox.Text.Trim();
                int selectedIndex = this.itemList.SelectedIndex;
                // An exact match is preferred over a prefix match. For example, with "ab" and
                // "abc" in the list, typing "ab" selects "ab" rather than the first entry starting
                // with "ab".
                int index         = this.itemList.FindStringExact(tempString);

                if (index == -1)
                {
                    // A prefix match lets the selection follow the user while typing. Typing "ab"
                    // with only "abc" present selects "abc".
                    index = this.itemList.FindString(tempString);
                }

                // item matches an entry in the list
                if (index != -1)
                {
                    // select it in the list
                    if (index != selectedIndex)
                    {
                        this.itemList.SelectedIndex = index;
                    }
                }
            }

            // This runs even for an empty box, so Add is disabled again after the text is deleted.
            this.PerformButtonChecks();
            this.OnEditingText(EventArgs.Empty);
        }

        /// <summary>
        /// Handles the <see cref="Button.Click"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
        private void OnAddNew(object sender, EventArgs e)
        {
            if (AddNewInternal())
            {
                this.PerformButtonChecks();
            }
        }

        /// <summary>
        /// Handles the <see cref="Button.Click"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
        private void OnRemoveSelected(object sender, EventArgs e)
        {
            if (RemoveSelectedInternal())
            {
                this.PerformButtonChecks();
            }
        }

        /// <summary>
        /// Handles the <see cref="Control.KeyDown"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">A <see cref="KeyEventArgs"/> that contains the event data.</param>
        private void OnItemListKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Delete:   // delete -> remove selected item
                    if (RemoveSelectedInternal())
                    {
                        this.PerformButtonChecks();
                    }

                    break;
            }
        }

        /// <summary>
        /// Handles the <see cref="NonBeepingTextBox.EnterPressed"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
        private void OnItemBoxEnterPressed(object sender, EventArgs e)
        {
            if (this.AddNewInternal())
            {
                this.PerformButtonChecks();
            }
        }

        /// <summary>
        /// Handles the <see cref="StringListEditBoxItems.Changed"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
        private void ItemsChanged(object sender, EventArgs e)
        {
            // Items added through the wrapper are not placed in order, so the whole list is
            // re-sorted afterwards.
            if (this.sorted)
            {
                this.ResortData();
            }

            // StringCollection raises no change notifications to the binding. Without a refresh
            // the list box would keep showing the old rows.
            this.FixListCursor();
            this.PerformButtonChecks();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Refreshes the currency manager bound to the list so the list
        /// shows the current items.
        /// </summary>
        private void FixListCursor()
        {
            // The lookup is keyed by the same collection instance that was assigned as DataSource.
            // Before OnLoad has bound it, this may produce a manager that is not the one the list
            // box uses.
            CurrencyManager list = this.itemList.BindingContext[this.items] as CurrencyManager;
            if (list != null)
            {
                list.Refresh();
            }
        }

        /// <summary>
        /// Re-sorts the list.
        /// </summary>
        private void ResortData()
        {
            // A copy is sorted with the default comparer and written back. Clearing and re-adding
            // keeps the same collection instance, so the binding stays attached.
            ArrayList sortList = new ArrayList(this.items);

            sortList.Sort();
            this.items.Clear();

            foreach (string item in sortList)
            {
                this.items.Add(item);
            }
        }

        /// <summary>
        /// Performs checks on the state of buttons.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Can't avoid that")]
        private void PerformButtonChecks()
        {
            // check for new button state
            bool hasTextInItemBox = this.itemBox.Text.Length > 0;
            bool hasItemSelected  = this.itemList.SelectedIndex != -1;
            bool newItemAlreadyExists = false;

            if (hasTextInItemBox)
            {
                // A duplicate disables Add. AddNewInternal repeats the check, because Enter
                // reaches it regardless of button state.
                newItemAlreadyExists = (this.itemList.FindStringExact(this.itemBox.Text) != -1);
            }

            // Mirrors the Add button state. Hosts read it through HasEnteredTextPending, for
            // example to warn that typed text was not committed.
            this.hasEnteredTextPending =
                ((hasTextInItemBox) && (!newItemAlreadyExists));

            // the new button is enabled when the "new" item text box has any text
            // that is not in the list box and not empty.
            this.addButton.Enabled =
                (hasTextInItemBox) &&
                (!newItemAlreadyExists);

            // the remove button is enabled when an item in the list is selected
            this.removeButton.Enabled = hasItemSelected;
        }

        /// <summary>
        /// Adds a new item to the list.
        /// </summary>
        /// <returns><c>true</c> if successful; otherwise, <c>false</c>.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Anything can happen here, we don't care for the exceptions")]
        private bool AddNewInternal()
        {
            // new item text string
            string newItem = this.itemBox.Text.Trim();

            // let the outside world do something before an item is actually added. maybe
            // it even wants to cancel this
            StringListEditBoxCancelEventArgs canArgs =
                new StringListEditBoxCancelEventArgs(newItem);

            // The host may cancel the addition, or replace the text through canArgs.Item before
            // any check runs.
            this.OnAddingItem(canArgs);

            if (canArgs.Cancel)
            {
                return false;
            }

            // From here on only the host's value counts. The empty and duplicate checks apply to
            // it, not to what was typed.
            newItem = canArgs.Item;

            // do not add empty strings to the list
            if (newItem.Length == 0)
            {
                // Covers both whitespace-only input and a host that blanked the item.
                return false;
            }

            // already exists?
            if (this.itemList.FindStringExact(newItem) != -1)
            {
                // Duplicates are rejected silently. The typed text stays in the box and Changed is
                // not raised.
                return false;
            }

            if (!this.sorted)
            {
                // normal add new item
                this.items.Add(newItem);
            }
            else
            {
                // only iterate until we find an item that is greater
                int index = -1;

                // The new item is inserted before the first existing item that compares greater.
                // For example, with "a","c", adding "b" stops at index 1 and inserts there.
                foreach (string item in this.items)
                {
                    index++;

                    // string.Compare is culture-sensitive. This matches the default comparer used
                    // by ResortData, so both paths produce the same order.
                    if (string.Compare(item, newItem) > 0)
                    {
                        this.items.Insert(index, newItem);
                        break;
                    }
                }

                // we've reached the end of the list, this item is greater than all others
                // so append it to the end
                if ((index == -1) || (index == this.items.Count - 1))
                {
                    // Reached on an empty list (index stays -1), or when no item was greater. For
                    // example, with "a","c", adding "d" leaves index at 1, which equals Count-1,
                    // so "d" is appended.
                    this.items.Add(newItem);
                }
            }

            // the list has changed
            this.FixListCursor();

            // set correct selection and delete the new item text
            this.itemList.SelectedIndex = this.itemList.FindStringExact(newItem);
            // The flag must be set around Clear, because Clear raises TextChanged synchronously.
            this.isEditing = true;
            this.itemBox.Clear();
            this.isEditing = false;
            // Set directly because PerformButtonChecks runs only after this method returns true.
            this.hasEnteredTextPending = false;

            // Changed is raised only for user edits made here and in RemoveSelectedInternal.
            // Changes through Items do not raise it.
            this.OnChanged(EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Removes the selected item from the list.
        /// </summary>
        /// <returns><c>true</c> if successful; otherwise, <c>false</c>.</returns>
        private bool RemoveSelectedInternal()
        {
            int selectedIndex = this.itemList.SelectedIndex;

            // Covers Delete or Remove with nothing selected. The list and events are left
            // untouched.
            if (selectedIndex == -1)
            {
                return false;
            }

            // The list box is bound directly to the collection, so its selected index is also the
            // collection index.
            this.items.RemoveAt(selectedIndex);
            this.FixListCursor();

            this.OnChanged(EventArgs.Empty);
            return true;
        }
        #endregion

        #region Events

        /// <summary>
        /// Occurs when the user is editing the text in the text box.
        /// </summary>
        public event EventHandler EditingText
        {
            add { this.editingText += value; }
            remove { this.editingText -= value; }
        }

        /// <summary>
        /// Occurs when the state of the control has changed.
        /// </summary>
        public event EventHandler Changed
        {
            add { this.changed += value; }
            remove { this.changed -= value; }
        }

        /// <summary>
        /// Occurs when the user is manually adding an item and you can actually
        /// cancel the adding operation and manualy add items or correct the entered
        /// item.
        /// </summary>
        public event StringListEditBoxCancelEventHandler AddingItem
        {
            add { this.addingItem += value; }
            remove { this.addingItem -= value; }
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Gets an instance of <see cref="StringListEditBoxItems"/> as a wrapper
        /// around the string items collection.
        /// </summary>
        [Browsable(false)]
        public StringListEditBoxItems Items
        {
            get { return this.editItems; }
        }

        /// <summary>
        /// Gets a value indicating whether we have text in the item box that should
        /// be added but has not been committed to the list.
        /// </summary>
        public bool HasEnteredTextPending
        {
            get { return this.hasEnteredTextPending; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the items in the list are sorted.
        /// </summary>
        [Description("A value indicating whether the items in the list are sorted.")]
        [DefaultValue(false)]
        public bool Sorted
        {
            get { return this.sorted; }

            set
            {
                // Setting the same value does not re-sort.
                if (this.sorted == value)
                {
                    return;
                }

                this.sorted = value;

                // Only turning sorting on reorders the items. Turning it off keeps the current
                // order, and later additions are appended.
                if ((this.items != null) && (this.items.Count > 0))
                {
                    if (this.sorted)
                    {
                        this.ResortData();
                        this.FixListCursor();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the buttons.
        /// </summary>
        [Description("Width of the Add and Remove buttons")]
        [DefaultValue(75)]
        public int ButtonWidth
        {
            get { return this.buttonPanel.Width; }
            // The buttons are docked to the top of this panel, so they follow its width.
            set { this.buttonPanel.Width = value; }
        }
        #endregion
    }
}

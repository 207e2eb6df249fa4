using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace TalreLio.GhostDoc.Gui
{
	/// <summary>
	/// A user interface for editing a string list where all values come from a predefined
	/// set of items.
	/// </summary>
	[SuppressMessage("Microsoft.Usage", "CA2240:ImplementISerializableCorrectly")]
	public sealed class DualStringListEditBox : UserControl
	{
		/// <summary>
		/// Backing store for the included list. Both lists are kept sorted so InsertItem can place
		/// moved entries by a linear scan.
		/// </summary>
		private StringCollection includedObjects;
		private StringListEditBoxItems includedItems;

		private StringCollection excludedObjects;
		private StringListEditBoxItems excludedItems;

		private Panel m_pnlExcludedItems;
		private Label m_lblExcludedItems;
		private ListBox m_lstExcludedItems;
		private Panel m_pnlButtons;
		private Label m_lblButtonOffset;
		private Label m_lblButtons;
		private Button m_btnExcludeItem;
		private Label m_lblButtonDivider;
		private Button m_btnIncludeItem;
		private Panel m_pnlIncludedItems;
		private Label m_lblIncludedItems;
		private ListBox m_lstIncludedItems;

		private Container components = null;

		/// <summary>
		/// Occurs when the included or excluded items change.
		/// </summary>
		public event EventHandler Changed;

		/// <summary>
		/// Initializes a new instance of the DualStringListEditBox class.
		/// </summary>
		public DualStringListEditBox()
		{
			// The child controls must exist before the handlers wired below can refresh the lists
			// or update the buttons.
			InitializeComponent();

			includedObjects = new StringCollection();
			includedItems = new StringListEditBoxItems(includedObjects);
			// Changes made through IncludedItems re-sort and rebind the included list; see
			// Included_Changed.
			includedItems.Changed += new EventHandler(this.Included_Changed);

			excludedObjects = new StringCollection();
			excludedItems = new StringListEditBoxItems(excludedObjects);
			excludedItems.Changed += new EventHandler(this.Excluded_Changed);
		}

		/// <exclude /> 
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )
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
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Generated Code")]
		private void InitializeComponent()
		{
			this.m_lstIncludedItems = new ListBox();
			this.m_btnExcludeItem = new Button();
			this.m_pnlButtons = new Panel();
			this.m_btnIncludeItem = new Button();
			this.m_lblButtonDivider = new Label();
			this.m_lblButtons = new Label();
			this.m_lblButtonOffset = new Label();
			this.m_pnlIncludedItems = new Panel();
			this.m_lblIncludedItems = new Label();
			this.m_pnlExcludedItems = new Panel();
			this.m_lstExcludedItems = new ListBox();
			this.m_lblExcludedItems = new Label();
			this.m_pnlButtons.SuspendLayout();
			this.m_pnlIncludedItems.SuspendLayout();
			this.m_pnlExcludedItems.SuspendLayout();
			this.SuspendLayout();
			// 
			// c_lstIncludedItems
			// 
			this.m_lstIncludedItems.Dock = DockStyle.Fill;
			this.m_lstIncludedItems.HorizontalScrollbar = true;
			this.m_lstIncludedItems.IntegralHeight = false;
			this.m_lstIncludedItems.Location = new Point(4, 20);
			this.m_lstIncludedItems.Name = "c_lstIncludedItems";
			this.m_lstIncludedItems.SelectionMode = SelectionMode.MultiExtended;
			this.m_lstIncludedItems.Size = new Size(108, 204);
			this.m_lstIncludedItems.TabIndex = 0;
			this.m_lstIncludedItems.SelectedIndexChanged += new System.EventHandler(this.m_lstIncludedItems_SelectedIndexChanged);
			// 
			// c_btnExcludeItem
			// 
			this.m_btnExcludeItem.Dock = DockStyle.Top;
			this.m_btnExcludeItem.Location = new Point(0, 127);
			this.m_btnExcludeItem.Name = "c_btnExcludeItem";
            this.m_btnExcludeItem.TabIndex = 1;
			this.m_btnExcludeItem.Text = "<< Remove";
			this.m_btnExcludeItem.TextAlign = ContentAlignment.MiddleLeft;
			this.m_btnExcludeItem.Click += new EventHandler(this.OnExcludeItemClick);
			// 
			// c_pnlButtons
			// 
			this.m_pnlButtons.Controls.Add(this.m_btnExcludeItem);
			this.m_pnlButtons.Controls.Add(this.m_lblButtonDivider);
			this.m_pnlButtons.Controls.Add(this.m_btnIncludeItem);
			this.m_pnlButtons.Controls.Add(this.m_lblButtonOffset);
			this.m_pnlButtons.Controls.Add(this.m_lblButtons);
			this.m_pnlButtons.Dock = DockStyle.Right;
			this.m_pnlButtons.Location = new Point(93, 0);
			this.m_pnlButtons.Name = "c_pnlButtons";
			this.m_pnlButtons.Size = new Size(75, 224);
			this.m_pnlButtons.TabIndex = 4;
			// 
			// c_lblButtonDivider
			// 
			this.m_lblButtonDivider.BackColor = Color.FromArgb(255, 224, 192);
			this.m_lblButtonDivider.Dock = DockStyle.Top;
			this.m_lblButtonDivider.Location = new Point(0, 123);
			this.m_lblButtonDivider.Name = "c_lblButtonDivider";
			this.m_lblButtonDivider.Size = new Size(75, 4);
			this.m_lblButtonDivider.TabIndex = 4;
			// 
			// c_btnIncludeItem
			// 
			this.m_btnIncludeItem.Dock = DockStyle.Top;
			this.m_btnIncludeItem.Location = new Point(0, 100);
			this.m_btnIncludeItem.Name = "c_btnIncludeItem";
			this.m_btnIncludeItem.TabIndex = 0;
			this.m_btnIncludeItem.Text = "    Add >>";
			this.m_btnIncludeItem.Click += new EventHandler(this.OnIncludeItemClick);
			// 
			// c_lblButtonOffset
			// 
			this.m_lblButtonOffset.BackColor = Color.FromArgb(255, 255, 192);
			this.m_lblButtonOffset.Dock = DockStyle.Top;
			this.m_lblButtonOffset.Location = new Point(0, 20);
			this.m_lblButtonOffset.Name = "c_lblButtonOffset";
			this.m_lblButtonOffset.Size = new Size(75, 80);
			this.m_lblButtonOffset.TabIndex = 6;
			// 
			// c_lblButtons
			// 
			this.m_lblButtons.BackColor = Color.FromArgb(192, 255, 192);
			this.m_lblButtons.Dock = DockStyle.Top;
			this.m_lblButtons.Location = new Point(0, 0);
			this.m_lblButtons.Name = "c_lblButtons";
			this.m_lblButtons.Size = new Size(75, 20);
			this.m_lblButtons.TabIndex = 7;
			// 
			// c_pnlIncludedItems
			// 
			this.m_pnlIncludedItems.Controls.Add(this.m_lstIncludedItems);
			this.m_pnlIncludedItems.Controls.Add(this.m_lblIncludedItems);
			this.m_pnlIncludedItems.Dock = DockStyle.Right;
			this.m_pnlIncludedItems.DockPadding.Left = 4;
			this.m_pnlIncludedItems.Location = new Point(168, 0);
			this.m_pnlIncludedItems.Name = "c_pnlIncludedItems";
			this.m_pnlIncludedItems.Size = new Size(112, 224);
			this.m_pnlIncludedItems.TabIndex = 5;
			// 
			// c_lblIncludedItems
			// 
			this.m_lblIncludedItems.BackColor = Color.FromArgb(192, 255, 192);
			this.m_lblIncludedItems.Dock = DockStyle.Top;
			this.m_lblIncludedItems.Location = new Point(4, 0);
			this.m_lblIncludedItems.Name = "c_lblIncludedItems";
			this.m_lblIncludedItems.Size = new Size(108, 20);
			this.m_lblIncludedItems.TabIndex = 8;
			// 
			// c_pnlExcludedItems
			// 
			this.m_pnlExcludedItems.Controls.Add(this.m_lstExcludedItems);
			this.m_pnlExcludedItems.Controls.Add(this.m_lblExcludedItems);
			this.m_pnlExcludedItems.Dock = DockStyle.Fill;
			this.m_pnlExcludedItems.DockPadding.Right = 4;
			this.m_pnlExcludedItems.Location = new Point(0, 0);
			this.m_pnlExcludedItems.Name = "c_pnlExcludedItems";
			this.m_pnlExcludedItems.Size = new Size(93, 224);
			this.m_pnlExcludedItems.TabIndex = 6;
			// 
			// c_lstExcludedItems
			// 
			this.m_lstExcludedItems.Dock = DockStyle.Fill;
			this.m_lstExcludedItems.HorizontalScrollbar = true;
			this.m_lstExcludedItems.IntegralHeight = false;
			this.m_lstExcludedItems.Location = new Point(0, 20);
			this.m_lstExcludedItems.Name = "c_lstExcludedItems";
			this.m_lstExcludedItems.SelectionMode = SelectionMode.MultiExtended;
			this.m_lstExcludedItems.Size = new Size(89, 204);
			this.m_lstExcludedItems.TabIndex = 0;
			this.m_lstExcludedItems.SelectedIndexChanged += new System.EventHandler(this.OnExcludedItemsSelectedIndexChanged);
			// 
			// c_lblExcludedItems
			// 
			this.m_lblExcludedItems.BackColor = Color.FromArgb(192, 255, 192);
			this.m_lblExcludedItems.Dock = DockStyle.Top;
			this.m_lblExcludedItems.Location = new Point(0, 0);
			this.m_lblExcludedItems.Name = "c_lblExcludedItems";
			this.m_lblExcludedItems.Size = new Size(89, 20);
			this.m_lblExcludedItems.TabIndex = 3;
			// 
			// DualStringListEditBox
			// 
			this.Controls.Add(this.m_pnlExcludedItems);
			this.Controls.Add(this.m_pnlButtons);
			this.Controls.Add(this.m_pnlIncludedItems);
			this.Name = "DualStringListEditBox";
			this.Size = new Size(280, 224);
			this.m_pnlButtons.ResumeLayout(false);
			this.m_pnlIncludedItems.ResumeLayout(false);
			this.m_pnlExcludedItems.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Gets the collection of included items.
		/// </summary>
		[Browsable(false)]
		public StringListEditBoxItems IncludedItems
		{
			get { return this.includedItems; }
		}

		/// <summary>
		/// Gets the collection of excluded items.
		/// </summary>
		[Browsable(false)]
		public StringListEditBoxItems ExcludedItems
		{
			get { return this.excludedItems; }
		}

		/// <summary>
		/// Gets or sets the width of the Add and Remove buttons.
		/// </summary>
		[Description("Width of the Add and Remove buttons")]
		[DefaultValue(75)]
		public int ButtonWidth
		{
			get { return this.m_pnlButtons.Width; }
			set { this.m_pnlButtons.Width = value; }
		}

		/// <summary>
		/// Gets or sets the label for the list of included items.
		/// </summary>
		[DefaultValue("")]
		[Description("Label for the list of included items")]
		public string IncludedListLabel
		{
			get { return this.m_lblIncludedItems.Text; }
			set { this.m_lblIncludedItems.Text = value; }
		}

		/// <summary>
		/// Gets or sets the label for the list of excluded items.
		/// </summary>
		[DefaultValue("")]
		[Description("Label for the list of excluded items")]
		public string ExcludedListLabel
		{
			get { return this.m_lblExcludedItems.Text; }
			set { this.m_lblExcludedItems.Text = value; }
		}

		/// <summary>
		/// Handles the user interface initialization of this control.
		/// </summary>
		/// 
		/// <param name="e">
		/// The event data.
		/// </param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			// Binding waits until load, when the list boxes have a BindingContext. Until then,
			// edits only change the collections.
			if(this.includedObjects != null)
			{
				this.m_lstIncludedItems.DataSource = this.includedObjects;
			}

			if(this.excludedObjects != null)
			{
				this.m_lstExcludedItems.DataSource = this.excludedObjects;
			}

			this.UpdateButtonState();
		}

		/// <summary>
		/// Handles the user interface size control of this control.
		/// </summary>
		/// 
		/// <param name="e">
		/// The event data.
		/// </param>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);

			// The included panel takes half of the width left beside the buttons, and the excluded
			// panel fills the rest. For example, 280 wide with 75-wide buttons gives (280 - 75) /
			// 2 = 102. The value is clamped at zero when the control is narrower than the buttons.
			int finalMiddleWidth = (Width - m_pnlButtons.Width) /2;
			if(finalMiddleWidth < 0)
			{
				finalMiddleWidth = 0;
			}
			// The offset label pushes the Add and Remove buttons down to the vertical middle.
			// Height 224 with a 20 label, a 4 divider and two 23-high buttons gives (224 - 70) / 2
			// = 77.
			int belowButtonHeight = (Height - m_lblButtons.Height - m_btnIncludeItem.Height - m_lblButtonDivider.Height - m_btnExcludeItem.Height) /2;
			if(belowButtonHeight < 0)
			{
				belowButtonHeight = 0;
			}

			this.m_pnlIncludedItems.Width = finalMiddleWidth;
			this.m_lblButtonOffset.Height = belowButtonHeight;
		}
		#region Raise Events
		/// <summary>
		/// Raises the Changed event.
		/// </summary>
		protected void OnChanged(EventArgs e)
		{
			if(Changed != null)
			{
				Changed(this, e);
			}
		}
		#endregion
		#region UI Event Handlers
		private void OnExcludedItemsSelectedIndexChanged(object sender, EventArgs e)
		{
			this.UpdateButtonState();
		}

		private void m_lstIncludedItems_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.UpdateButtonState();
		}

		private void OnExcludeItemClick(object sender, EventArgs e)
		{
			if(RemoveItem())
			{
				this.UpdateButtonState();
			}
		}

		private void OnIncludeItemClick(object sender, EventArgs e)
		{
			if(AddItem())
			{
				this.UpdateButtonState();
			}
		}
		#endregion
		#region Private Utility Methods
		/// <summary>
		/// Handles changes in the collection of included items.
		/// </summary>
		/// 
		/// <param name="sender">
		/// The sender.
		/// </param>
		/// 
		/// <param name="e">
		/// The event data.
		/// </param>
		private void Included_Changed(object sender, EventArgs e)
		{
			// Sorting comes before the refresh so the list box never shows unsorted entries.
			this.SortCollection(this.includedObjects);
			this.RefreshIncludedList();
			this.UpdateButtonState();
		}

		/// <summary>
		/// Handles changes in the collection of excluded items.
		/// </summary>
		/// 
		/// <param name="sender">
		/// The sender.
		/// </param>
		/// 
		/// <param name="e">
		/// The event data.
		/// </param>
		private void Excluded_Changed(object sender, EventArgs e)
		{
			this.SortCollection(this.excludedObjects);
			this.RefreshExcludedList();
			this.UpdateButtonState();
		}
		/// <summary>
		/// Locates the correct position within a list for a value and then inserts it at that position.
		/// </summary>
		/// 
		/// <param name="list">
		/// The list into which to insert the value.
		/// </param>
		/// 
		/// <param name="value">
		/// The value to insert.
		/// </param>
		public void InsertItem(StringCollection list, string value)
		{
			// The list must already be sorted. The value goes before the first entry that compares
			// greater, so an equal value lands after existing equals.
			int i = -1;
			foreach(string s in list)
			{
				i++;
				if(string.Compare(s, value) > 0)
				{
					list.Insert(i, value);
					break;
				}
			}

			// Append when the list was empty (i is -1) or no entry was greater. After an insert
			// the count has grown past i + 1, so the value is never added twice.
			if(i == -1 || i == list.Count -1)
			{
				list.Add(value);
			}
		}

		/// <summary>
		/// Removes items from the "from" collection and inserts the items into the "to" collection.
		/// </summary>
		/// 
		/// <param name="from">
		/// The collection from which to remove the items.
		/// </param>
		/// 
		/// <param name="indices">
		/// The indices to move.
		/// </param>
		/// 
		/// <param name="to">
		/// The collection in which to insert the items.
		/// </param>
		private void RemoveAndInsertItems(StringCollection from, ListBox.SelectedIndexCollection indices, StringCollection to)
		{
			string s;
			int index;
			// Walking the selected indices from last to first means each RemoveAt leaves the lower
			// indices still to be moved unchanged.
			for(int i = indices.Count -1; i >= 0; i--)
			{
				index = indices[i];
				s = from[index];
				from.RemoveAt(index);
				this.InsertItem(to, s);
			}
		}


		/// <summary>
		/// Refreshes the included items list.
		/// </summary>
		private void RefreshIncludedList()
		{
			// StringCollection raises no list-change notifications, so the bound list box shows
			// changes only after its CurrencyManager is refreshed. A non-CurrencyManager binding
			// is left alone.
			CurrencyManager cm = this.m_lstIncludedItems.BindingContext[this.includedObjects] as CurrencyManager;
			if(cm != null)
			{
				cm.Refresh();
			}
		}

		/// <summary>
		/// Refreshes the excluded items list.
		/// </summary>
		private void RefreshExcludedList()
		{
			CurrencyManager cm = this.m_lstExcludedItems.BindingContext[this.excludedObjects] as CurrencyManager;
			if(cm != null)
			{
				cm.Refresh();
			}
		}

		/// <summary>
		/// Sorts a collection in place.
		/// </summary>
		/// <param name="list">The collection to sort.</param>
		private void SortCollection(StringCollection list)
		{
			// ArrayList.Sort uses the default comparer, which orders strings the same way as the
			// culture-sensitive string.Compare in InsertItem.
			ArrayList temporaryList = new ArrayList(list);
			temporaryList.Sort();
			list.Clear();
			foreach(string s in temporaryList)
			{
				list.Add(s);
			}
		}

		/// <summary>
		/// Enables or disables the Add and Remove buttons as appropriate.
		/// </summary>
		private void UpdateButtonState()
		{
			// Each button is enabled only while the list it moves from has a selection.
			bool enableRemove = this.m_lstIncludedItems.SelectedIndex != -1;
			bool enableAdd = this.m_lstExcludedItems.SelectedIndex != -1;
			this.m_btnExcludeItem.Enabled = enableRemove;
			this.m_btnIncludeItem.Enabled = enableAdd;
		}


		private bool RemoveItem()
		{
			ListBox.SelectedIndexCollection selectedItems = this.m_lstIncludedItems.SelectedIndices;
			this.RemoveAndInsertItems(this.includedObjects, selectedItems, this.excludedObjects);
			this.RefreshExcludedList();
			this.RefreshIncludedList();
			// Changed is raised only after both lists show the move.
			OnChanged(new EventArgs());
			return true;
		}

		private bool AddItem()
		{
			ListBox.SelectedIndexCollection selectedItems = this.m_lstExcludedItems.SelectedIndices;
			this.RemoveAndInsertItems(this.excludedObjects, selectedItems, this.includedObjects);
			this.RefreshIncludedList();
			this.RefreshExcludedList();
			OnChanged(new EventArgs());
			return true;
		}
		#endregion
	}
}

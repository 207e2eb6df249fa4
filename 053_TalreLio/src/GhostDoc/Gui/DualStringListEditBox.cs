/*
 * Provides a two-pane picker: a right-hand list of included strings and a left-hand list of
 * excluded strings, each bound directly to its own StringCollection, with Add and Remove buttons
 * between them. Callers fill or edit the lists through the IncludedItems and ExcludedItems
 * wrappers, whose Changed events re-sort the backing collection and refresh its list box binding.
 * The buttons move the selected strings to the other collection at their sorted position, refresh
 * both bindings and raise the control's Changed event. Button enablement follows the selections,
 * and resizing splits the width between the lists and centres the buttons vertically.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TalreLio.GhostDoc.Gui
{
	/// <summary>
	/// Two sorted string lists with buttons that move the selected items between them.
	/// </summary>
	public sealed class DualStringListEditBox : UserControl
	{
		#region instance fields

		/// <summary>
		/// Backing store of the included (right-hand) list; lstIncludedItems binds to it on load,
		/// and includedItems wraps it for callers.
		/// </summary>
		private StringCollection items;
		private StringListEditBoxItems includedItems;
		/// <summary>
		/// Backing store of the excluded (left-hand) list, bound to lstExcludedItems and wrapped by
		/// excludedItems.
		/// </summary>
		private StringCollection excludedItems2;
		private StringListEditBoxItems excludedItems;

		private System.Windows.Forms.Panel pnlButtons;
		private System.Windows.Forms.Label lblIncludedItems;
		private System.Windows.Forms.ListBox lstIncludedItems;
		private System.Windows.Forms.Panel pnlExcludedItems;
		private System.Windows.Forms.Label lblExcludedItems;
		private System.Windows.Forms.ListBox lstExcludedItems;
		private System.Windows.Forms.Button btnExcludeItem;
		private System.Windows.Forms.Label lblButtons;
		private System.Windows.Forms.Button btnIncludeItem;
		private System.Windows.Forms.Panel pnlIncludedItems;
		private System.Windows.Forms.Label lblButtonOffset;
		private System.Windows.Forms.Label lblButtonDivider;

		private System.ComponentModel.Container components = null;

		#endregion

		public DualStringListEditBox()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// create items list and collection
			items = new StringCollection();
			// The wrapper's Changed event re-sorts and re-binds its collection, so edits made
			// through the public properties show up in sorted order.
			includedItems = new StringListEditBoxItems(items);
			includedItems.Changed += new EventHandler(OnItemsChanged);

			// create excluded items list and collection
			excludedItems2 = new StringCollection();
			excludedItems = new StringListEditBoxItems(excludedItems2);
			excludedItems.Changed += new EventHandler(OnExcludedItemsChanged);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.lstIncludedItems = new System.Windows.Forms.ListBox();
			this.btnExcludeItem = new System.Windows.Forms.Button();
			this.pnlButtons = new System.Windows.Forms.Panel();
			this.lblButtonDivider = new System.Windows.Forms.Label();
			this.btnIncludeItem = new System.Windows.Forms.Button();
			this.lblButtonOffset = new System.Windows.Forms.Label();
			this.lblButtons = new System.Windows.Forms.Label();
			this.pnlIncludedItems = new System.Windows.Forms.Panel();
			this.lblIncludedItems = new System.Windows.Forms.Label();
			this.pnlExcludedItems = new System.Windows.Forms.Panel();
			this.lstExcludedItems = new System.Windows.Forms.ListBox();
			this.lblExcludedItems = new System.Windows.Forms.Label();
			this.pnlButtons.SuspendLayout();
			this.pnlIncludedItems.SuspendLayout();
			this.pnlExcludedItems.SuspendLayout();
			this.SuspendLayout();
			// 
			// lstIncludedItems
			// 
			this.lstIncludedItems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstIncludedItems.HorizontalScrollbar = true;
			this.lstIncludedItems.IntegralHeight = false;
			this.lstIncludedItems.Location = new System.Drawing.Point(4, 20);
			this.lstIncludedItems.Name = "c_lstIncludedItems";
			this.lstIncludedItems.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.lstIncludedItems.Size = new System.Drawing.Size(108, 204);
			this.lstIncludedItems.TabIndex = 0;
			this.lstIncludedItems.SelectedIndexChanged += new System.EventHandler(this.OnIncludedItemsSelectedIndexChanged);
			// 
			// btnExcludeItem
			// 
			this.btnExcludeItem.Dock = System.Windows.Forms.DockStyle.Top;
			this.btnExcludeItem.Location = new System.Drawing.Point(0, 127);
			this.btnExcludeItem.Name = "c_btnExcludeItem";
			this.btnExcludeItem.TabIndex = 1;
			this.btnExcludeItem.Text = "<< Remove";
			this.btnExcludeItem.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnExcludeItem.Click += new System.EventHandler(this.OnExcludeItems);
			// 
			// pnlButtons
			// 
			this.pnlButtons.Controls.Add(this.btnExcludeItem);
			this.pnlButtons.Controls.Add(this.lblButtonDivider);
			this.pnlButtons.Controls.Add(this.btnIncludeItem);
			this.pnlButtons.Controls.Add(this.lblButtonOffset);
			this.pnlButtons.Controls.Add(this.lblButtons);
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Right;
			this.pnlButtons.Location = new System.Drawing.Point(93, 0);
			this.pnlButtons.Name = "c_pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size(75, 224);
			this.pnlButtons.TabIndex = 4;
			// 
			// lblButtonDivider
			// 
			this.lblButtonDivider.BackColor = System.Drawing.Color.FromArgb(255, 224, 192);
			this.lblButtonDivider.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblButtonDivider.Location = new System.Drawing.Point(0, 123);
			this.lblButtonDivider.Name = "c_lblButtonDivider";
			this.lblButtonDivider.Size = new System.Drawing.Size(75, 4);
			this.lblButtonDivider.TabIndex = 4;
			// 
			// btnIncludeItem
			// 
			this.btnIncludeItem.Dock = System.Windows.Forms.DockStyle.Top;
			this.btnIncludeItem.Location = new System.Drawing.Point(0, 100);
			this.btnIncludeItem.Name = "c_btnIncludeItem";
			this.btnIncludeItem.TabIndex = 0;
			this.btnIncludeItem.Text = "    Add >>";
			this.btnIncludeItem.Click += new System.EventHandler(this.OnIncludeItems);
			// 
			// lblButtonOffset
			// 
			this.lblButtonOffset.BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
			this.lblButtonOffset.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblButtonOffset.Location = new System.Drawing.Point(0, 20);
			this.lblButtonOffset.Name = "c_lblButtonOffset";
			this.lblButtonOffset.Size = new System.Drawing.Size(75, 80);
			this.lblButtonOffset.TabIndex = 6;
			// 
			// lblButtons
			// 
			this.lblButtons.BackColor = System.Drawing.Color.FromArgb(192, 255, 192);
			this.lblButtons.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblButtons.Location = new System.Drawing.Point(0, 0);
			this.lblButtons.Name = "c_lblButtons";
			this.lblButtons.Size = new System.Drawing.Size(75, 20);
			this.lblButtons.TabIndex = 7;
			// 
			// pnlIncludedItems
			// 
			this.pnlIncludedItems.Controls.Add(this.lstIncludedItems);
			this.pnlIncludedItems.Controls.Add(this.lblIncludedItems);
			this.pnlIncludedItems.Dock = System.Windows.Forms.DockStyle.Right;
			this.pnlIncludedItems.DockPadding.Left = 4;
			this.pnlIncludedItems.Location = new System.Drawing.Point(168, 0);
			this.pnlIncludedItems.Name = "c_pnlIncludedItems";
			this.pnlIncludedItems.Size = new System.Drawing.Size(112, 224);
			this.pnlIncludedItems.TabIndex = 5;
			// 
			// lblIncludedItems
			// 
			this.lblIncludedItems.BackColor = System.Drawing.Color.FromArgb(192, 255, 192);
			this.lblIncludedItems.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblIncludedItems.Location = new System.Drawing.Point(4, 0);
			this.lblIncludedItems.Name = "c_lblIncludedItems";
			this.lblIncludedItems.Size = new System.Drawing.Size(108, 20);
			this.lblIncludedItems.TabIndex = 8;
			// 
			// pnlExcludedItems
			// 
			this.pnlExcludedItems.Controls.Add(this.lstExcludedItems);
			this.pnlExcludedItems.Controls.Add(this.lblExcludedItems);
			this.pnlExcludedItems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlExcludedItems.DockPadding.Right = 4;
			this.pnlExcludedItems.Location = new System.Drawing.Point(0, 0);
			this.pnlExcludedItems.Name = "c_pnlExcludedItems";
			this.pnlExcludedItems.Size = new System.Drawing.Size(93, 224);
			this.pnlExcludedItems.TabIndex = 6;
			// 
			// lstExcludedItems
			// 
			this.lstExcludedItems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstExcludedItems.HorizontalScrollbar = true;
			this.lstExcludedItems.IntegralHeight = false;
			this.lstExcludedItems.Location = new System.Drawing.Point(0, 20);
			this.lstExcludedItems.Name = "c_lstExcludedItems";
			this.lstExcludedItems.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.lstExcludedItems.Size = new System.Drawing.Size(89, 204);
			this.lstExcludedItems.TabIndex = 0;
			this.lstExcludedItems.SelectedIndexChanged += new System.EventHandler(this.OnExcludedItemsSelectedIndexChanged);
			// 
			// lblExcludedItems
			// 
			this.lblExcludedItems.BackColor = System.Drawing.Color.FromArgb(192, 255, 192);
			this.lblExcludedItems.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblExcludedItems.Location = new System.Drawing.Point(0, 0);
			this.lblExcludedItems.Name = "c_lblExcludedItems";
			this.lblExcludedItems.Size = new System.Drawing.Size(89, 20);
			this.lblExcludedItems.TabIndex = 3;
			// 
			// DualStringListEditBox
			// 
			this.Controls.Add(this.pnlExcludedItems);
			this.Controls.Add(this.pnlButtons);
			this.Controls.Add(this.pnlIncludedItems);
			this.Name = "DualStringListEditBox";
			this.Size = new System.Drawing.Size(280, 224);
			this.pnlButtons.ResumeLayout(false);
			this.pnlIncludedItems.ResumeLayout(false);
			this.pnlExcludedItems.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		#region code snippet: Dispose()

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

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			if (items != null)
			{
				// The StringCollection itself is the DataSource, so later changes to it appear
				// only after its CurrencyManager is refreshed.
				lstIncludedItems.DataSource = items;
			}
			if (excludedItems2 != null)
			{
				lstExcludedItems.DataSource = excludedItems2;
			}

			InitBtnStates();
		}

		/// <summary>
		/// Inserts value before the first item that compares greater, so a sorted list stays sorted
		/// and a duplicate lands after its equals. For [a, c] and b, the loop reaches c at index 1
		/// and inserts there, giving [a, b, c]; for d no item is greater, index ends at 1, which
		/// equals Count - 1, so d is appended.
		/// </summary>
		public void InsertItem(StringCollection list, string value)
		{
			int index = -1;
			foreach (string item in list)
			{
				index++;
				if (String.Compare(item, value) > 0)
				{
					// Breaking right after the insert stops the enumeration before the modified
					// collection is read again.
					list.Insert(index, value);
					break;
				}
			}

			// After an insert, index is at most Count - 2, so this branch adds only when nothing
			// was inserted.
			if (index == -1 			// empty list
				|| index == (list.Count - 1))	// after last item
			{
				list.Add(value);
			}
		}

		/// <summary>
		/// Walks the selected indices from highest to lowest, so removing one item never shifts the
		/// positions of the lower indices still to be processed.
		/// </summary>
		private void ShiftItems(StringCollection from, ListBox.SelectedIndexCollection indices, StringCollection to)
		{
			int ITEM_INDEX;

			// Start from the end
			for (int i = indices.Count - 1; i >= 0; --i)
			{
				// Retrieve the index
				ITEM_INDEX = (int)indices[i];

				// Remove it from the old list
				string value = (string)from[ITEM_INDEX];
				from.RemoveAt(ITEM_INDEX);

				// Now insert it
				InsertItem(to, value);
			}
		}

		/// <summary>
		/// Need to manually refresh the databindings here
		/// </summary>
		private void RefreshIncluded()
		{
			// StringCollection raises no change notifications, so the list box only shows edits
			// after its CurrencyManager is refreshed.
			CurrencyManager mgr = lstIncludedItems.BindingContext[items] as CurrencyManager;
			if (mgr != null)
			{
				mgr.Refresh();
			}
		}

		/// <summary>
		/// Need to manually refresh the databindings here
		/// </summary>
		private void RefreshExcluded()
		{
			CurrencyManager mgr = lstExcludedItems.BindingContext[excludedItems2] as CurrencyManager;
			if (mgr != null)
			{
				mgr.Refresh();
			}
		}

		/// <summary>
		/// Sorts the given list in place
		/// </summary>
		private void ResyncExcluded(StringCollection list)
		{
			// Sorting a copy and re-adding it keeps the same collection instance, which the list
			// box is bound to.
			ArrayList copy = new ArrayList(list);

			copy.Sort();
			list.Clear();

			foreach (string itm in copy)
			{
				list.Add(itm);
			}
		}

		private void InitBtnStates()
		{
			// Remove acts on the included list's selection and Add on the excluded list's, so each
			// button is enabled only when its source list has a selection.
			bool inIndex = (lstIncludedItems.SelectedIndex != ListBox.NoMatches);
			bool enIndex = (lstExcludedItems.SelectedIndex != ListBox.NoMatches);

			this.btnExcludeItem.Enabled = inIndex;
			this.btnIncludeItem.Enabled = enIndex;
		}

		#region properties

		[Browsable(false)]
		public StringListEditBoxItems IncludedItems
		{
			get 
			{ 
				return includedItems;
			}
		}

		[Browsable(false)]
		public StringListEditBoxItems ExcludedItems
		{
			get 
			{ 
				return excludedItems;
			}
		}

		[DefaultValue(75)]
		[Description("Width of the Add and Remove buttons")]
		public int ButtonWidth
		{
			get { return pnlButtons.Width; }
			set { pnlButtons.Width = value; }
		}

		#region used client-side properties

		#region list labels

		[Description("Label for the list of included items")]
		[DefaultValue("")]
		public string IncludedListLabel
		{
			get { return lblIncludedItems.Text; }
			set { lblIncludedItems.Text = value; }
		}

		[Description("Label for the list of excluded items")]
		[DefaultValue("")]
		public string ExcludedListLabel
		{
			get { return lblExcludedItems.Text; }
			set { lblExcludedItems.Text = value; }
		}

		#endregion

		#endregion

		#endregion

		#region events

		public event EventHandler Changed;

		protected void OnChanged(EventArgs e)
		{
			if (Changed != null)
			{
				Changed(this, e);
			}
		}

		/// <summary>
		/// Runs when callers edit through IncludedItems: the collection is re-sorted, the binding
		/// refreshed and the buttons re-evaluated, since the selection may have moved.
		/// </summary>
		private void OnItemsChanged(object sender, EventArgs e)
		{
			ResyncExcluded(items);
			RefreshIncluded();
			InitBtnStates();
		}

		private void OnExcludedItemsChanged(object sender, EventArgs e)
		{
			ResyncExcluded(excludedItems2);
			RefreshExcluded();
			InitBtnStates();
		}

		#region code snippet: OnResize()

		/// <summary>
		/// The included panel takes half of the width left after the button panel, and the excluded
		/// panel fills the rest: at 280 wide with 75-pixel buttons that is 102 and 103. The spacer
		/// above the buttons gets half the spare height: 224 minus the 20-pixel header, two
		/// 23-pixel buttons and the 4-pixel divider leaves 154, so the spacer is 77. Negative
		/// results are clamped to 0.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			int leftWidth = Width - pnlButtons.Width;
			int buttonOffset = leftWidth / 2;
			if (buttonOffset < 0)
			{
				buttonOffset = 0;
			}

			int height = Height - lblButtons.Height;
			int buttonHeight = (height - btnIncludeItem.Height - lblButtonDivider.Height - btnExcludeItem.Height) / 2;
			if (buttonHeight < 0)
			{
				buttonHeight = 0;
			}

			pnlIncludedItems.Width = buttonOffset;
			lblButtonOffset.Height = buttonHeight;
		}

		#endregion

		#region list handlers

		private void OnExcludedItemsSelectedIndexChanged(object sender, EventArgs e)
		{
			InitBtnStates();
		}

		private void OnIncludedItemsSelectedIndexChanged(object sender, EventArgs e)
		{
			InitBtnStates();
		}

		#endregion

		#region button handlers

		private void OnIncludeItems(object sender, EventArgs e)
		{
			if (InsertItems())
			{
				InitBtnStates();
			}
		}

		private void OnExcludeItems(object sender, EventArgs e)
		{
			if (RemoveItems())
			{
				InitBtnStates();
			}
		}

		#endregion

		#endregion

		#region panel methods

		#region InsertItems()

		private bool InsertItems()
		{
			// Add moves the excluded list's selection into the included collection.
			return RemoveItems(lstExcludedItems, excludedItems2, items);
		}

		#endregion

		#region RemoveItems()

		private bool RemoveItems()
		{
			// Remove moves the included list's selection into the excluded collection.
			return RemoveItems(lstIncludedItems, items, excludedItems2);
		}

		#endregion

		/// <summary>
		/// Moves the selected strings from sourceList into targetList in sorted order, refreshes
		/// both bindings and raises Changed; it returns true in every case.
		/// </summary>
		private bool RemoveItems(ListBox lstSource, StringCollection sourceList, StringCollection targetList)
		{
			ListBox.SelectedIndexCollection indices = lstSource.SelectedIndices;

			ShiftItems(sourceList, indices, targetList);
			RefreshIncluded();
			RefreshExcluded();

			OnChanged(EventArgs.Empty);
		
			return true;
		}

		#endregion
	}
}

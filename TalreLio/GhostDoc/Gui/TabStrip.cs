using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;

namespace TalreLio.GhostDoc.Gui
{
	/// <summary>
	/// A simple tab strip control in conjunction with the TabStripTab control.
	/// Goal of this control is to get a containner where instead of a TabPage you can host
	/// Other containers or controls.
	/// <seealso cref="TabStripTab"/>
	/// </summary>
	public sealed class TabStrip : Panel
	{
        #region Constructors and Destructors

		/// <summary>
		/// Creates a new instance of the <see cref="TabStrip"/> class.
		/// </summary>
		public TabStrip()
		{
		}

        #endregion

        #region Methods

		/// <summary>
		/// Simple invalidation.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			// Passing true repaints the child tabs too, since their drawing depends on the strip's
			// size.
			this.Invalidate(true);
		}

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			base.OnPaintBackground(pevent);
			Pen pen = new Pen(SystemColors.ControlDark);
			try
			{
				// The separator sits on the last pixel row, Height - 1, under the tabs.
				pevent.Graphics.DrawLine(pen,0,this.Height-1,this.Width-1,this.Height-1);
			}
			finally
			{
				pen?.Dispose();
			}
		}

		/// <summary>
		/// Event handler for handling the clicks on a tab strip tab control.
		/// </summary>
		/// <param name="sender">Must be of type <see cref="TabStripTab"/></param>
		/// <param name="e">not used</param>
		private void tab_Click(object sender, EventArgs e)
		{
			//get clicked tab through sender object
			TabStripTab tab = sender as TabStripTab;
			selectedIndex = tab.Index;
			// tabs and controls are parallel lists, so entry i in one pairs with entry i in the
			// other. After a click exactly one pair is shown.
			for(int i = 0;i < tabs.Count;i++)
			{
				//get iterated tabstriptab
				TabStripTab t = (TabStripTab)this.tabs[i];
				//iterated control
				Control c = (Control)controls[i];
				//determine state of iterated tab
				bool active = (i == tab.Index);
				//iterated tab active = true
				//not clicked tabs active = false
				t.Active = active;
				//if tab is active the control is visible
				c.Visible = active;
			}
		}

		/// <summary>
		/// Method to add a new tab-control-pair to the tab strip.
		/// </summary>
		/// <param name="title">title for the tab strip tab</param>
		/// <param name="control">control to display when the tab is clicked</param>
		public void AddTab(string title, Control control)
		{
			//init a new strip tab
			TabStripTab tab = new TabStripTab();
			//set index (order) of tab in strip
			tab.Index = this.tabs.Count;
			//title of the tab
			tab.Text = title;
			
			//attach event handler
			tab.Click += new EventHandler(tab_Click);
 			
			SuspendLayout();
			//add control
			Controls.Add(tab);
			// Moving the new tab to the front of the z-order makes it dock after the earlier tabs.
			// Tabs therefore appear left to right in the order they were added.
			Controls.SetChildIndex(tab,0);

			tab.Width = tabWidth;
			tab.Dock = DockStyle.Left;

			//add tab strip tab with its index to collection
			int i = this.tabs.Add(tab);
			//add control to collection
			//with index of tab strip tab
			int j = this.controls.Add(control);
			
			// Only the tab whose index equals the selected index starts visible; with the default
			// of 0 the first added tab is shown. The hosted control is not added to this panel
			// here, only its Visible flag is set.
			bool active = (tab.Index == selectedIndex);
			
			tab.Active = active;
			control.Visible = active;
			ResumeLayout(true);
		}

        #endregion

        #region Fields

		/// <summary>
		/// Collection of added tabs.
		/// </summary>
		private ArrayList tabs = new ArrayList();

		/// <summary>
		/// Collection of added controls.
		/// </summary>
		private ArrayList controls = new ArrayList();

		/// <summary>
		/// Index of selected tab.
		/// </summary>
		private int selectedIndex = 0;
		
		/// <summary>
		/// Width of each tab.
		/// </summary>
		private int tabWidth = 80;

        #endregion

        #region Properties

		/// <summary>
		/// Gets or sets index of selected tab.
		/// Auto-selects a tab strip tab depending on selected index.
		/// </summary>
		[DefaultValue(0)]
		public int SelectedIndex
		{
			set
			{
				// value must be the index of an added tab, otherwise the lookup into tabs throws.
				selectedIndex = value;
				
				//simulate a click on the tab by its index
				this.tab_Click(this.tabs[selectedIndex],new EventArgs());
			}
			get
			{
				return selectedIndex;
			}
		}

		/// <summary>
		/// Gets or sets tab width.
		/// Each tab has the same width.
		/// </summary>
		[DefaultValue(80)]
		public int TabWidth
		{
			get
			{
				return tabWidth;
			}
			set
			{
				tabWidth = value;
				SuspendLayout();
				//simple iteration over each tab and set its width
				foreach(TabStripTab t in this.tabs)
				{
					// Every tab shares one width, and tabs added later also get this value.
					t.Width = tabWidth;
				}
				ResumeLayout(true);
			}
		}

        #endregion
	}
}

/*
 * A panel that shows a row of left-docked TabStripTab headers and switches which paired control is
 * visible. AddTab puts each tab and its control at the same index in two parallel lists, and
 * AddTab itself does not add the control to the panel's Controls. Clicking a tab or setting
 * SelectedIndex runs Tab_Click, which marks the matching tab active, shows its control and hides
 * all the others.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TalreLio.GhostDoc.Gui
{
  public sealed class TabStrip : System.Windows.Forms.Panel
  {
    private int selectedIndex = 0;
    private int tabWidth = 80;

    private ArrayList tabs = new ArrayList();
    private ArrayList controls = new ArrayList();

    public TabStrip()
    {
    }

    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);
      // Invalidating with children repaints the whole strip, so the bottom line drawn in
      // OnPaintBackground follows the new size.
      this.Invalidate(true);
    }

    protected override void OnPaintBackground(PaintEventArgs pevent)
    {
      base.OnPaintBackground(pevent);

      Pen pen = new Pen(Color.DarkGray);
      try
      {
        // Height - 1 is the last visible pixel row, so the dark gray line sits along the bottom
        // edge.
        pevent.Graphics.DrawLine(pen, 0, Height - 1, Width - 1, Height - 1);
      }
      finally
      {
        if (pen != null)
        {
          pen.Dispose();
        }
      }

    } // protected override void OnPaintBackground(PaintEventArgs pevent)

    private void Tab_Click(object sender, System.EventArgs e)
    {
      TabStripTab Tab = sender as TabStripTab;

      TabStripTab TestTab;
      Control TestControl;
      bool TestActive;
      // Tab.Index is the position set in AddTab, and it also indexes the matching control in
      // controls.
      selectedIndex = Tab.Index;
      for (int i = 0; i < tabs.Count; i++)
      {
        TestTab = (TabStripTab)tabs[i];
        TestControl = (Control)controls[i];
        TestActive = (i == Tab.Index);
        TestTab.Active = TestActive;
        TestControl.Visible = TestActive;
      }
    } // private void Tab_Click(object sender, System.EventArgs e)

    public void AddTab(string title, Control control)
    {
      TabStripTab tab = new TabStripTab();
      tab.Index = tabs.Count;
      tab.Title = title;
      tab.Click += new EventHandler(this.Tab_Click);
      // Layout is suspended so the docking and width changes are applied in one pass at
      // ResumeLayout.
      this.SuspendLayout();
      this.Controls.Add(tab);
      // Dock layout runs from the back of the z-order, so putting the new tab at the front makes
      // it dock last, to the right of the tabs already there.
      this.Controls.SetChildIndex(tab, 0);
      tab.Width = tabWidth;
      tab.Dock = DockStyle.Left;
      int tabIndex = tabs.Add(tab);
      int controlIndex = controls.Add(control);
      // Only the tab whose index equals selectedIndex starts active. With the default 0, the first
      // tab is shown and the later ones are hidden.
      bool visible = (tab.Index == selectedIndex);
      tab.Active = visible;
      control.Visible = visible;
      this.ResumeLayout(true);
    } // public void AddTab(string title, Control control)

    [DefaultValue(0)]
    public int SelectedIndex
    {
      get { return (selectedIndex); }
      set
      {
        selectedIndex = value;
        // selectedIndex is assigned before the lookup, so an out-of-range value is stored and then
        // the ArrayList throws ArgumentOutOfRangeException.
        this.Tab_Click(tabs[selectedIndex], EventArgs.Empty);
      }
    }


    [DefaultValue(80)]
    public int TabWidth
    {
      get { return tabWidth; }
      set
      {
        tabWidth = value;
        this.SuspendLayout();
        // The new width applies to tabs already added, and AddTab gives later tabs the same width.
        foreach (TabStripTab tab in tabs)
        {
          tab.Width = tabWidth;
        }
        this.ResumeLayout(true);
      }
    }

  } // public sealed class TabStrip : System.Windows.Forms.Panel
} // namespace TalreLio.GhostDoc.Gui

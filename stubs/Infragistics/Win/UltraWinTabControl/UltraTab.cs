// Stand-in for Infragistics.Win.UltraWinTabControl.UltraTab (Infragistics NetAdvantage, not served by any registry): one tab of an UltraTabControl, shown through its TabPage.
namespace Infragistics.Win.UltraWinTabControl
{
    using System.Windows.Forms;
    using Infragistics.Win;
    using Appearance = Infragistics.Win.Appearance;

    public partial class UltraTab
    {
        private string text = string.Empty;
        private string toolTipText = string.Empty;
        private bool visible = true;

        public string Key { get; set; }

        public string Text
        {
            get { return this.text; }
            set { this.text = value ?? string.Empty; this.Refresh(); }
        }

        public string ToolTipText
        {
            get { return this.toolTipText; }
            set { this.toolTipText = value ?? string.Empty; this.Refresh(); }
        }

        public UltraTabPageControl TabPage { get; set; }

        public DefaultableBoolean AllowMoving { get; set; }

        public Appearance Appearance { get; set; } = new Appearance();

        public Appearance SelectedAppearance { get; set; } = new Appearance();

        public int FixedWidth { get; set; }

        /// <summary>This tab's own settings.</summary>
        public UltraTabSettings Settings
        {
            get { return new UltraTabSettings(this); }
        }

        public int Width
        {
            get { return this.Control != null && this.Index >= 0 ? this.Control.GetTabRect(this.Index).Width : this.FixedWidth; }
        }

        /// <summary>The position of this tab among the tabs shown, or -1.</summary>
        public int Index
        {
            get { return this.Control == null ? -1 : this.Control.TabPages.IndexOf(this.TabPage); }
        }

        public bool Visible
        {
            get { return this.visible; }
            set { this.visible = value; if (this.Control != null) { this.Control.ShowTabs(); } }
        }

        public bool Selected
        {
            get { return this.Control != null && this.TabPage != null && this.Control.ActiveTab == this; }
            set { if (value && this.Control != null) { this.Control.SelectedTab = this; } }
        }

        internal UltraTabControl Control { get; set; }

        public void ResetText()
        {
            this.Text = string.Empty;
        }

        private void Refresh()
        {
            if (this.TabPage != null)
            {
                this.TabPage.Text = this.text;
                this.TabPage.ToolTipText = this.toolTipText;
            }
        }

        internal void Attach(UltraTabControl control)
        {
            this.Control = control;
            if (this.TabPage == null)
            {
                this.TabPage = new UltraTabPageControl();
            }

            this.Refresh();
        }
    }
}

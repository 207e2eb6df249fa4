// Stand-in for Infragistics.Win.UltraWinTabControl.UltraTabControl (Infragistics NetAdvantage, not served by any registry):
// a TabControl showing one page per visible UltraTab, raising SelectedTabChanging/SelectedTabChanged.
namespace Infragistics.Win.UltraWinTabControl
{
    using System.Drawing;
    using System.Windows.Forms;
    using Infragistics.Win;
    using Infragistics.Win.UltraWinTabs;
    using Appearance = Infragistics.Win.Appearance;

    public partial class UltraTabControl : TabControl
    {
        private UltraTab lastTab;

        public UltraTabControl()
        {
            this.Tabs = new UltraTabsCollection(this);
        }

        public event SelectedTabChangingEventHandler SelectedTabChanging;

        public event SelectedTabChangedEventHandler SelectedTabChanged;

        public UltraTabsCollection Tabs { get; private set; }

        public UltraTab ActiveTab
        {
            get { return this.TabOf(base.SelectedTab); }
        }

        /// <summary>The tab shown; setting it shows that tab.</summary>
        public new UltraTab SelectedTab
        {
            get { return this.ActiveTab; }
            set { base.SelectedTab = value != null ? value.TabPage : null; }
        }

        public UltraTabSharedControlsPage SharedControlsPage { get; set; }

        public UltraTabControlStyle Style { get; set; }

        public ViewStyle ViewStyle { get; set; }

        public TabOrientation TabOrientation { get; set; }

        public TabLayoutStyle TabLayoutStyle { get; set; }

        public ScrollArrowStyle ScrollArrowStyle { get; set; }

        public UIElementButtonStyle TabButtonStyle { get; set; }

        public DefaultableBoolean SpaceAfterTabs { get; set; }

        public DefaultableInteger SpaceBeforeTabs { get; set; }

        public DefaultableInteger InterTabSpacing { get; set; }

        public bool ShowButtonSeparators { get; set; } = true;

        public DefaultableBoolean ShowPartialTab { get; set; }

        public new DefaultableBoolean HotTrack
        {
            get { return base.HotTrack ? DefaultableBoolean.True : DefaultableBoolean.False; }
            set { base.HotTrack = value == DefaultableBoolean.True; }
        }

        public DefaultableBoolean UseHotTracking
        {
            get { return this.HotTrack; }
            set { this.HotTrack = value; }
        }

        public DefaultableBoolean UseOsThemes { get; set; }

        public DefaultableBoolean UseFlatMode { get; set; }

        public string StyleSetName { get; set; }

        public string StyleLibraryName { get; set; }

        public new Appearance Appearance { get; set; } = new Appearance();

        public Appearance ActiveTabAppearance { get; set; } = new Appearance();

        public Appearance SelectedTabAppearance { get; set; } = new Appearance();

        public Appearance ClientAreaAppearance { get; set; } = new Appearance();

        public Appearance HotTrackAppearance { get; set; } = new Appearance();

        public Appearance ScrollButtonAppearance { get; set; } = new Appearance();

        public IUIElementDrawFilter DrawFilter { get; set; }

        public Size TabSize
        {
            get { return this.ItemSize; }
            set { this.ItemSize = value; }
        }

        public void BeginUpdate()
        {
            this.SuspendLayout();
        }

        public void EndUpdate()
        {
            this.ResumeLayout();
        }

        /// <summary>Ends an update; the control is laid out again either way.</summary>
        public void EndUpdate(bool invalidate)
        {
            this.EndUpdate();
        }

        /// <summary>Shows the page of every visible tab, in the order of the tabs (pages added as controls, and the shared controls page, are no tabs).</summary>
        internal void ShowTabs()
        {
            UltraTab active = this.ActiveTab;
            this.TabPages.Clear();
            foreach (UltraTab tab in this.Tabs)
            {
                if (tab.Visible && tab.TabPage != null)
                {
                    this.TabPages.Add(tab.TabPage);
                }
            }

            if (active != null && active.Visible)
            {
                base.SelectedTab = active.TabPage;
            }
        }

        protected override void OnCreateControl()
        {
            this.ShowTabs();
            base.OnCreateControl();
        }

        protected override void OnSelecting(TabControlCancelEventArgs e)
        {
            base.OnSelecting(e);
            SelectedTabChangingEventArgs args = new SelectedTabChangingEventArgs(this.TabOf(e.TabPage));
            if (this.SelectedTabChanging != null)
            {
                this.SelectedTabChanging(this, args);
            }

            e.Cancel = args.Cancel;
        }

        protected override void OnSelectedIndexChanged(System.EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            UltraTab tab = this.ActiveTab;
            if (this.SelectedTabChanged != null)
            {
                this.SelectedTabChanged(this, new SelectedTabChangedEventArgs(this.lastTab, tab));
            }

            this.lastTab = tab;
        }

        private UltraTab TabOf(TabPage page)
        {
            foreach (UltraTab tab in this.Tabs)
            {
                if (tab.TabPage == page && page != null)
                {
                    return tab;
                }
            }

            return null;
        }
    }
}

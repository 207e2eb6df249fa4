// Stand-in for Infragistics.Win.UltraWinToolbars.UltraToolbarsManager (Infragistics NetAdvantage, not served by any registry): holds the tools and toolbars its dock areas show,
// and raises the tool events when they are used.
namespace Infragistics.Win.UltraWinToolbars
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Infragistics.Win;
    using Appearance = Infragistics.Win.Appearance;

    public partial class UltraToolbarsManager : Component
    {
        public UltraToolbarsManager()
        {
        }

        public UltraToolbarsManager(IContainer container)
        {
            container.Add(this);
        }

        public event ToolClickEventHandler ToolClick;

        public event ToolEventHandler ToolValueChanged;

        public event BeforeToolDropdownEventHandler BeforeToolDropdown;

        public event ToolDropdownEventHandler AfterToolDropdown;

        public event ToolDropdownEventHandler AfterToolCloseup;

        public ToolsCollection Tools { get; } = new ToolsCollection();

        public ToolbarsCollection Toolbars { get; } = new ToolbarsCollection();

        public Control DockWithinContainer { get; set; }

        public ToolbarSettings ToolbarSettings { get; } = new ToolbarSettings();

        public Appearance Appearance { get; set; } = new Appearance();

        public ImageList ImageListSmall { get; set; }

        public IUIElementDrawFilter DrawFilter { get; set; }

        public int DesignerFlags { get; set; }

        public int ShowFullMenusDelay { get; set; }

        public bool ShowQuickCustomizeButton { get; set; } = true;

        public bool ShowShortcutsInToolTips { get; set; }

        public bool ShowToolTips { get; set; } = true;

        public bool LockToolbars { get; set; }

        public bool UseAppStyling { get; set; } = true;

        public RuntimeCustomizationOptions RuntimeCustomizationOptions { get; set; }

        /// <summary>The manager's own tool of the key of <paramref name="tool"/> (that holds the type and shared settings), else the tool itself.</summary>
        internal ToolBase Resolve(ToolBase tool)
        {
            ToolBase root = this.Tools[tool.Key];
            return root ?? tool;
        }

        internal void OnToolClick(ToolBase tool)
        {
            StateButtonTool state = tool as StateButtonTool;
            if (state != null)
            {
                state.Checked = !state.Checked;
                if (this.ToolValueChanged != null)
                {
                    this.ToolValueChanged(this, new ToolEventArgs(tool));
                }
            }

            if (this.ToolClick != null)
            {
                this.ToolClick(this, new ToolClickEventArgs(tool));
            }
        }

        internal bool OnBeforeToolDropdown(ToolBase tool)
        {
            BeforeToolDropdownEventArgs args = new BeforeToolDropdownEventArgs(tool);
            if (this.BeforeToolDropdown != null)
            {
                this.BeforeToolDropdown(this, args);
            }

            return !args.Cancel;
        }

        internal void OnAfterToolDropdown(ToolBase tool)
        {
            if (this.AfterToolDropdown != null)
            {
                this.AfterToolDropdown(this, new ToolDropdownEventArgs(tool));
            }
        }

        internal void OnAfterToolCloseup(ToolBase tool)
        {
            if (this.AfterToolCloseup != null)
            {
                this.AfterToolCloseup(this, new ToolDropdownEventArgs(tool));
            }
        }
    }
}

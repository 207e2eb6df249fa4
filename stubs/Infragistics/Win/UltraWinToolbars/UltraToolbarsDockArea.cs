// Stand-in for Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea (Infragistics NetAdvantage, not served by any registry): a ToolStripPanel at one side of the
// form showing, as tool strips, the manager's toolbars docked there; using a tool raises the manager's events.
namespace Infragistics.Win.UltraWinToolbars
{
    using System;
    using System.Windows.Forms;

    public class UltraToolbarsDockArea : ToolStripPanel
    {
        private DockedPosition dockedPosition;

        public UltraToolbarsManager ToolbarsManager { get; set; }

        public bool UseAppStyling { get; set; } = true;

        public DockedPosition DockedPosition
        {
            get
            {
                return this.dockedPosition;
            }

            set
            {
                this.dockedPosition = value;
                this.Dock = value == DockedPosition.Bottom ? DockStyle.Bottom : value == DockedPosition.Left ? DockStyle.Left : value == DockedPosition.Right ? DockStyle.Right : DockStyle.Top;
            }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (this.ToolbarsManager == null)
            {
                return;
            }

            foreach (UltraToolbar toolbar in this.ToolbarsManager.Toolbars)
            {
                if (toolbar.DockedPosition == this.dockedPosition)
                {
                    this.Join(this.CreateStrip(toolbar), toolbar.DockedRow);
                }
            }
        }

        private ToolStrip CreateStrip(UltraToolbar toolbar)
        {
            ToolStrip strip = new ToolStrip { Text = toolbar.Text, GripStyle = ToolStripGripStyle.Hidden };
            foreach (ToolBase instance in toolbar.Tools)
            {
                ToolBase tool = this.ToolbarsManager.Resolve(instance);
                if (instance.InstanceProps.IsFirstInGroup && strip.Items.Count > 0)
                {
                    strip.Items.Add(new ToolStripSeparator());
                }

                strip.Items.Add(this.CreateItem(tool));
            }

            return strip;
        }

        private ToolStripItem CreateItem(ToolBase tool)
        {
            ToolStripItem item;
            ControlContainerTool container = tool as ControlContainerTool;
            PopupMenuTool menu = tool as PopupMenuTool;
            if (container != null && container.Control != null)
            {
                item = new ToolStripControlHost(container.Control);
            }
            else if (tool is LabelTool)
            {
                item = new ToolStripLabel();
            }
            else if (menu != null)
            {
                ToolStripDropDownButton button = new ToolStripDropDownButton();
                foreach (ToolBase child in menu.Tools)
                {
                    button.DropDownItems.Add(this.CreateItem(this.ToolbarsManager.Resolve(child)));
                }

                button.DropDownOpening += (sender, e) => { if (!this.ToolbarsManager.OnBeforeToolDropdown(tool)) { button.HideDropDown(); } };
                button.DropDownOpened += (sender, e) => this.ToolbarsManager.OnAfterToolDropdown(tool);
                button.DropDownClosed += (sender, e) => this.ToolbarsManager.OnAfterToolCloseup(tool);
                item = button;
            }
            else
            {
                ToolStripButton button = new ToolStripButton();
                StateButtonTool state = tool as StateButtonTool;
                if (state != null)
                {
                    button.Checked = state.Checked;
                }

                button.Click += (sender, e) =>
                {
                    this.ToolbarsManager.OnToolClick(tool);
                    if (state != null)
                    {
                        button.Checked = state.Checked;
                    }
                };
                item = button;
            }

            item.Name = tool.Key;
            item.Text = tool.SharedProps.Caption;
            item.ToolTipText = tool.SharedProps.ToolTipText;
            item.Enabled = tool.SharedProps.Enabled;
            item.Visible = tool.SharedProps.Visible;
            return item;
        }
    }
}

/*
 * Builds the editor's toolbar menus and a filter drop-down with the Infragistics toolbars manager,
 * and changes the profile tree's expansion and selection without flicker. Each menu button is
 * created twice under the same key: one copy is registered with the form's toolbarsManager and
 * holds the caption and look, and the other goes into the popup menu. The tree methods share one
 * pattern: suspend layout and lock window painting on the tree's handle, change the tree, then
 * undo both in a finally block. Collapsing and expanding first go through
 * ConfirmCopyOfReadOnlyProfile and do nothing if it returns false.
 */
using System;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;
using Holders;

namespace TalreLio.CodeItRight.RuleDesigner
{
    public sealed partial class ProfilesEditorForm
    {
        /// <summary>
        /// Each subItems entry is {key, caption}, e.g. {"Save", "Save rule"}. The caption goes on
        /// the copy registered with toolbarsManager, not on the one in the menu. Tools are added to
        /// the toolbarsManager field; the manager parameter is not read. The popup added to toolbar
        /// is a separate PopupMenuTool that only shares the key text with the menu built here, and
        /// nothing is added when toolbar is null.
        /// </summary>
        private void BuildRuleMenu(string text, string defaultItemText, string[][] subItems, UltraToolbarsManager manager, UltraToolbar toolbar)
        {
            var mnuRulesToolbar = new PopupMenuTool(text);
            mnuRulesToolbar.Settings.ToolDisplayStyle = ToolDisplayStyle.TextOnlyAlways;
            mnuRulesToolbar.DropDownArrowStyle = DropDownArrowStyle.Segmented;
            mnuRulesToolbar.SharedProps.Visible = false;
            mnuRulesToolbar.SharedProps.Caption = defaultItemText;
            mnuRulesToolbar.SharedProps.DisplayStyle = ToolDisplayStyle.TextOnlyAlways;
            mnuRulesToolbar.SharedProps.AppearancesSmall.Appearance.TextHAlign = HAlign.Left;
            mnuRulesToolbar.SharedProps.AppearancesSmall.Appearance.TextVAlign = VAlign.Middle;
            mnuRulesToolbar.InstanceProps.DisplayStyle = ToolDisplayStyle.TextOnlyAlways;
            toolbarsManager.Tools.AddRange(new ToolBase[] { mnuRulesToolbar });
            var mnuEdit = new PopupMenuTool(text);
            mnuEdit.InheritSharedProps = DefaultableBoolean.True;
            foreach (string[] item in subItems)
            {
                // Takes its shared properties from the registered copy with the same key, created
                // two lines below.
                var bt = new ButtonTool(item[0]);
                bt.InheritSharedProps = DefaultableBoolean.True;
                var btMenu = new ButtonTool(item[0]);
                btMenu.SharedProps.Caption = item[1];
                toolbarsManager.Tools.AddRange(new ToolBase[] { btMenu });
                mnuRulesToolbar.Tools.AddRange(new ToolBase[] { bt });
            }
            if (toolbar != null)
            {
                toolbar.Tools.AddRange(new ToolBase[] { mnuEdit });
            }
        }

        /// <summary>
        /// Works like BuildRuleMenu, but entries may be longer: {key, caption, tooltip, Appearance,
        /// ToolDisplayStyle}. Elements past the array's length are skipped and keep their defaults,
        /// so {"Run", "Run rule", "Runs it"} sets only a tooltip. A value of the wrong type at any
        /// index throws InvalidCastException. A null subItems gives an empty menu. toolbar must not
        /// be null, and the registered menu is returned, not the one placed on the toolbar.
        /// </summary>
        private PopupMenuTool BuildRuleMenuWithOptions(string text, string defaultItemText, object[][] subItems, UltraToolbarsManager manager, UltraToolbar toolbar)
        {
            var mnuRulesToolbar = new PopupMenuTool(text);
            mnuRulesToolbar.Settings.ToolDisplayStyle = ToolDisplayStyle.TextOnlyAlways;
            mnuRulesToolbar.DropDownArrowStyle = DropDownArrowStyle.Segmented;
            mnuRulesToolbar.SharedProps.Visible = false;
            mnuRulesToolbar.SharedProps.Caption = defaultItemText;
            mnuRulesToolbar.SharedProps.DisplayStyle = ToolDisplayStyle.TextOnlyAlways;
            mnuRulesToolbar.SharedProps.AppearancesSmall.Appearance.TextHAlign = HAlign.Left;
            mnuRulesToolbar.SharedProps.AppearancesSmall.Appearance.TextVAlign = VAlign.Middle;
            mnuRulesToolbar.InstanceProps.DisplayStyle = ToolDisplayStyle.TextOnlyAlways;
            toolbarsManager.Tools.AddRange(new ToolBase[] { mnuRulesToolbar });

            var mnuEdit = new PopupMenuTool(text);

            if (subItems != null)
                foreach (object[] item in subItems)
                {
                    var bt = new ButtonTool((string)item[0]);
                    bt.InheritSharedProps = DefaultableBoolean.True;
                    var btMenu = new ButtonTool((string)item[0]);
                    btMenu.SharedProps.Caption = (string)item[1];
                    if (item.Length > 2) btMenu.SharedProps.ToolTipText = (string)item[2];
                    if (item.Length > 3) btMenu.SharedProps.AppearancesSmall.Appearance = (Infragistics.Win.Appearance)item[3];
                    if (item.Length > 4) btMenu.SharedProps.DisplayStyle = (ToolDisplayStyle)item[4];
                    toolbarsManager.Tools.AddRange(new ToolBase[] { btMenu });
                    mnuRulesToolbar.Tools.AddRange(new ToolBase[] { bt });
                }

            // Unlike BuildRuleMenu, there is no null check here.
            toolbar.Tools.AddRange(new ToolBase[] { mnuEdit });

            return mnuRulesToolbar;
        }

        /// <summary>
        /// Hosts filterPanel in a drop-down under the key optTools. The panel gets a reference back
        /// to the tool and the form's current ruleFilter before it is shown.
        /// </summary>
        private void AddFilterPopup(string opt, string optTools, FilterPanelControl filterPanel, UltraToolbarsManager ultraToolbarsManager1, UltraToolbar toolbar)
        {
            var mnuEdit = new PopupControlContainerTool(optTools);
            mnuEdit.Control = filterPanel;
            filterPanel.ParentTool = mnuEdit;
            filterPanel.SetRuleFilter(ruleFilter);
            mnuEdit.DropDownArrowStyle = DropDownArrowStyle.Segmented;
            mnuEdit.SharedProps.Visible = false;
            mnuEdit.SharedProps.Caption = opt;
            mnuEdit.SharedProps.DisplayStyle = ToolDisplayStyle.ImageOnlyOnToolbars;

            // The tool must be in the manager's Tools before AddTool below, which finds it by the
            // key optTools.
            ultraToolbarsManager1.Tools.Add(mnuEdit);
            toolbar.Tools.AddTool(optTools);
        }

        private void RefreshSelectedNode()
        {
            profileTree.TreeView.SuspendLayout();
            // Reading Handle creates the window handle if it does not exist yet. Passing
            // IntPtr.Zero in the finally block releases the lock, so painting resumes even if the
            // work throws.
            NativeMethods.LockWindowUpdate(profileTree.TreeView.Handle);
            try
            {
                // The selected node is kept and assigned again after Refresh, then scrolled into
                // view.
                TreeNode selectedNode = profileTree.TreeView.SelectedNode;
                profileTree.TreeView.Refresh();
                profileTree.TreeView.SelectedNode = selectedNode;
                // If nothing was selected before the refresh, SelectedNode is null here and there
                // is nothing to scroll into view.
                if (selectedNode != null)
                    profileTree.TreeView.SelectedNode.EnsureVisible();
            }
            finally
            {
                profileTree.TreeView.ResumeLayout(false);
                NativeMethods.LockWindowUpdate(IntPtr.Zero);
            }
        }

        /// <summary>
        /// Collapses the whole tree and selects the first root node, Nodes[0]. An empty tree is
        /// left with nothing selected.
        /// </summary>
        private void SelectFirstChildNode()
        {
            profileTree.TreeView.SuspendLayout();
            NativeMethods.LockWindowUpdate(profileTree.TreeView.Handle);
            try
            {
                profileTree.TreeView.CollapseAll();
                if (profileTree.TreeView.Nodes != null)
                {
                    if (profileTree.TreeView.Nodes.Count > 0)
                    {
                        profileTree.TreeView.SelectedNode = profileTree.TreeView.Nodes[0];
                        profileTree.TreeView.SelectedNode.EnsureVisible();
                    }
                }
            }
            finally
            {
                profileTree.TreeView.ResumeLayout(false);
                NativeMethods.LockWindowUpdate(IntPtr.Zero);
            }
        }

        /// <summary>
        /// Collapses every root node together with its children.
        /// </summary>
        private void CollapseAllNodes()
        {
            // The check runs before the lock is taken, so an early return leaves nothing to
            // release.
            if (!ConfirmCopyOfReadOnlyProfile())
            {
                return;
            }

            profileTree.TreeView.SuspendLayout();
            NativeMethods.LockWindowUpdate(profileTree.TreeView.Handle);

            try
            {
                foreach (TreeNode node in profileTree.TreeView.Nodes)
                {
                    node.Collapse(false);
                }
            }
            finally
            {
                profileTree.TreeView.ResumeLayout(false);
                NativeMethods.LockWindowUpdate(IntPtr.Zero);
            }
        }

        /// <summary>
        /// Expands every root and all of its descendants under the same painting lock. Like
        /// CollapseAllNodes, it does nothing unless ConfirmCopyOfReadOnlyProfile returns true.
        /// </summary>
        private void ExpandAllNodes()
        {
            if (!ConfirmCopyOfReadOnlyProfile())
            {
                return;
            }

            profileTree.TreeView.SuspendLayout();
            NativeMethods.LockWindowUpdate(profileTree.TreeView.Handle);

            try
            {
                foreach (TreeNode node in profileTree.TreeView.Nodes)
                {
                    // Expands the root together with every descendant.
                    node.ExpandAll();
                }
            }
            finally
            {
                profileTree.TreeView.ResumeLayout(false);
                NativeMethods.LockWindowUpdate(IntPtr.Zero);
            }
        }
    }
}

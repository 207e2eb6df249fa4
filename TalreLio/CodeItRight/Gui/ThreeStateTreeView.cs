using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace TalreLio.CodeItRight.Gui
{
    /// <summary>
    /// The check-box tree of FlatTreeView. With ThreeState a node whose children are partly checked
    /// shows a mixed box; while IsAuthorized is false the check boxes cannot be changed.
    /// </summary>
    public sealed class ThreeStateTreeView : TreeView
    {
        private bool threeState;

        public ThreeStateTreeView()
        {
            IsAuthorized = true;
        }

        public bool IsAuthorized { get; set; }

        public bool ThreeState
        {
            get { return threeState; }
            set
            {
                threeState = value;
                if (value && StateImageList == null)
                {
                    StateImageList = new ImageList();
                    foreach (CheckBoxState state in new[] { CheckBoxState.UncheckedNormal, CheckBoxState.CheckedNormal, CheckBoxState.MixedNormal })
                    {
                        Bitmap glyph = new Bitmap(16, 16);
                        using (Graphics graphics = Graphics.FromImage(glyph))
                        {
                            CheckBoxRenderer.DrawCheckBox(graphics, new Point(2, 2), state);
                        }
                        StateImageList.Images.Add(glyph);
                    }
                }
            }
        }

        protected override void OnBeforeCheck(TreeViewCancelEventArgs e)
        {
            e.Cancel = !IsAuthorized && e.Action != TreeViewAction.Unknown;
            base.OnBeforeCheck(e);
        }

        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            base.OnAfterCheck(e);
            if (threeState)
            {
                for (TreeNode node = e.Node; node != null; node = node.Parent)
                {
                    int checkedCount = 0;
                    foreach (TreeNode child in node.Nodes)
                    {
                        checkedCount += child.Checked ? 1 : 0;
                    }
                    node.StateImageIndex = (node.Nodes.Count > 0 && checkedCount > 0 && checkedCount < node.Nodes.Count) ? 2 : (node.Checked ? 1 : 0);
                }
            }
        }
    }
}

using System;
using System.Collections;
using System.Windows.Forms;

namespace TalreLio.CodeItRight.RuleDesigner
{
    /// <summary>
    /// Orders tree nodes by their text.
    /// </summary>
    internal sealed class TreeNodeComparer : IComparer
    {
        public static readonly TreeNodeComparer Instance = new TreeNodeComparer();

        public int Compare(object x, object y)
        {
            return string.Compare(((TreeNode)x).Text, ((TreeNode)y).Text, StringComparison.CurrentCulture);
        }
    }
}

/*
 * Declares two rule tree event delegates, a plain one and a cancelable one.
 */
using System.Drawing.Design;
using System.Windows.Forms;

namespace TalreLio.GhostDoc.Gui
{
    public delegate void RuleTreeEventHandler(object sender, RuleTreeEventArgs args);

    public delegate void RuleTreeCancelEventHandler(object sender, RuleTreeCancelEventArgs args);
}

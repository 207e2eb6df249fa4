using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// The shared context menus of the option pages: the help text's menu copies its selected text.
    /// </summary>
    internal static class PopupManager
    {
        public static readonly ContextMenuStrip CtxMenuBrowserHelp = CreateBrowserHelpMenu();

        private static ContextMenuStrip CreateBrowserHelpMenu()
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add("Copy", null, delegate
            {
                TextBoxBase text = menu.SourceControl as TextBoxBase;
                if (text != null)
                {
                    text.Copy();
                }
            });
            return menu;
        }
    }
}

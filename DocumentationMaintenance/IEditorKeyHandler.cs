namespace DocumentationMaintenance
{
    using System.Windows.Forms;

    /// <summary>
    /// A form docking the HTML editor, told of the key (Ctrl+Enter) that moves the editor to the
    /// next window.
    /// </summary>
    internal interface IEditorKeyHandler
    {
        void ProcessAdvanceWindowKeyEvent(object sender, KeyEventArgs e);
    }
}

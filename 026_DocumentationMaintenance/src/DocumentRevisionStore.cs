using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for form.FormClosing += handler.
    /// </summary>
    internal static class DocumentRevisionStore
    {
        public static void AddHandler(Form form, FormClosingEventHandler handler)
        {
            form.FormClosing += handler;
        }
    }
}

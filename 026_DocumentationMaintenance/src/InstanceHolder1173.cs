using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for form.Close() and disposing a form that is no longer kept.
    /// </summary>
    internal static class InstanceHolder1173
    {
        public static void Close(Form form)
        {
            form.Close();
        }

        public static void Release(Form form)
        {
            form.Dispose();
        }
    }
}

using EnvDTE;

namespace DocComments
{
    /// <summary>
    /// Stands for document.ActiveWindow.
    /// </summary>
    internal static class InstanceHolder105
    {
        public static Window CallVirtual(Document document)
        {
            return document.ActiveWindow;
        }
    }
}

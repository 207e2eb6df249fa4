using EnvDTE;

namespace TalreLio.Core.Wrappers
{
    /// <summary>
    /// An IDE document's properties, read in one place.
    /// </summary>
    public static class DocumentWrapper
    {
        public static object GetObject(Document document, string modelKind)
        {
            return document.Object(modelKind);
        }

        public static ProjectItem GetProjectItem(Document document)
        {
            return document.ProjectItem;
        }

        public static Window GetWindow(Document document)
        {
            return document.ActiveWindow;
        }
    }
}

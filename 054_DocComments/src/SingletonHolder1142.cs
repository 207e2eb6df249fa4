using EnvDTE;

namespace DocComments
{
    /// <summary>
    /// Stands for document.FullName.
    /// </summary>
    internal static class SingletonHolder1142
    {
        public static string Invoke(Document document)
        {
            return document.FullName;
        }
    }
}

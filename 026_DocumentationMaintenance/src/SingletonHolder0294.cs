using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for elements.Count.
    /// </summary>
    internal static class SingletonHolder0294
    {
        public static int GetCount(CodeElements elements)
        {
            return elements.Count;
        }
    }
}

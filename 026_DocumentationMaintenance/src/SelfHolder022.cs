using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for elements.Item(index).
    /// </summary>
    internal static class SelfHolder022
    {
        public static CodeElement GetItem(CodeElements elements, object index)
        {
            return elements.Item(index);
        }
    }
}

using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for editPoint.EndOfLine().
    /// </summary>
    internal static class SingletonHolder42
    {
        public static void Invoke(EditPoint editPoint)
        {
            editPoint.EndOfLine();
        }
    }
}

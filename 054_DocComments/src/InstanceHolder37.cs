using EnvDTE;

namespace DocComments
{
    /// <summary>
    /// Stands for addIn.Name.
    /// </summary>
    internal static class InstanceHolder37
    {
        public static string CallVirtual(AddIn addIn)
        {
            return addIn.Name;
        }
    }
}

using EnvDTE;

namespace DocComments
{
    /// <summary>
    /// Stands for addIn.Connected.
    /// </summary>
    internal static class InstanceHolder0144
    {
        public static bool CallVirtual(AddIn addIn)
        {
            return addIn.Connected;
        }
    }
}

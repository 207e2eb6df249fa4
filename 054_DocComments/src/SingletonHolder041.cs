using EnvDTE;

namespace DocComments
{
    /// <summary>
    /// Stands for dte.AddIns.
    /// </summary>
    internal static class SingletonHolder041
    {
        public static AddIns CallVirtual(_DTE dte)
        {
            return dte.AddIns;
        }
    }
}

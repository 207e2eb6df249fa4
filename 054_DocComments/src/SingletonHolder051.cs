using EnvDTE;

namespace DocComments
{
    /// <summary>
    /// Stands for selection.StartOfLine(where, extend).
    /// </summary>
    internal static class SingletonHolder051
    {
        public static void Invoke(TextSelection selection, vsStartOfLineOptions where, bool extend)
        {
            selection.StartOfLine(where, extend);
        }
    }
}

using EnvDTE;

namespace DocComments
{
    /// <summary>
    /// Stands for selection.FindText(pattern, options).
    /// </summary>
    internal static class SelfInstanceHolder117
    {
        public static bool Invoke(TextSelection selection, string pattern, int options)
        {
            return selection.FindText(pattern, options);
        }
    }
}

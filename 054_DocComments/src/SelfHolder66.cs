using EnvDTE;

namespace DocComments
{
    /// <summary>
    /// Stands for window.HWnd as a number.
    /// </summary>
    internal static class SelfHolder66
    {
        public static long Invoke(Window window)
        {
            return window.HWnd.ToInt64();
        }
    }
}

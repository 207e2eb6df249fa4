using EnvDTE;

namespace DocComments
{
    /// <summary>
    /// Stands for window.Type.
    /// </summary>
    internal static class InstanceHolder006
    {
        public static vsWindowType CallVirtual(Window window)
        {
            return window.Type;
        }
    }
}

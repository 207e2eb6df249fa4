using System.Windows.Forms;

namespace DocComments
{
    /// <summary>
    /// Stands for Application.DoEvents(): the pending window messages are handled.
    /// </summary>
    internal static class SingletonHolder0232
    {
        public static void Invoke()
        {
            Application.DoEvents();
        }

        public static void Initialize()
        {
            Application.DoEvents();
        }
    }
}

using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Application.DoEvents().
    /// </summary>
    internal static class Singleton103
    {
        public static void Invoke()
        {
            Application.DoEvents();
        }

        public static void HandleCommandResult()
        {
            Application.DoEvents();
        }

        public static void ProcessMessages()
        {
            Application.DoEvents();
        }

        public static void Process()
        {
            Application.DoEvents();
        }

        public static void Cleanup()
        {
            Application.DoEvents();
        }

        public static void DoEvents()
        {
            Application.DoEvents();
        }

        public static void ProcessEvents()
        {
            Application.DoEvents();
        }

        public static void Clear()
        {
            Application.DoEvents();
        }
    }
}

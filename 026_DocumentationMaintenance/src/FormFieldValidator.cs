using System.ComponentModel;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for worker.RunWorkerAsync().
    /// </summary>
    internal static class FormFieldValidator
    {
        public static void Start(BackgroundWorker worker)
        {
            worker.RunWorkerAsync();
        }
    }
}

using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for work.BeginInvoke(callback, state): the work runs on a thread-pool thread.
    /// </summary>
    internal static class DelegateExtensions
    {
        public static IAsyncResult BeginInvokeFast(this FastInvokeDelegate work, AsyncCallback callback, object state)
        {
            return work.BeginInvoke(callback, state);
        }
    }
}

using System;

namespace DocComments
{
    /// <summary>
    /// Stands for disposable.Dispose().
    /// </summary>
    internal static class InstanceHolder0634
    {
        public static void CallVirtual(IDisposable disposable)
        {
            disposable.Dispose();
        }
    }
}

namespace DocumentationMaintenance
{
    /// <summary>
    /// Work queued off the calling thread with DelegateExtensions.BeginInvokeFast.
    /// </summary>
    internal delegate void FastInvokeDelegate();
}

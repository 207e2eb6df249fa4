namespace Analysis
{
    /// <summary>
    /// Work handed to the user-interface thread (or run asynchronously through BeginInvoke).
    /// </summary>
    internal delegate void UiInvocationDelegate();
}

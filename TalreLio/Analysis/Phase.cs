namespace Analysis
{
    /// <summary>
    /// Loading state of the solution as SolutionEventsListener caches it; the default value means
    /// not yet probed.
    /// </summary>
    internal enum Phase
    {
        Middle = 1,
        End = 2
    }
}

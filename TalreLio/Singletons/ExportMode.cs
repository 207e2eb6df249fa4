namespace Singletons
{
    /// <summary>
    /// Loading state of the solution as SolutionLoadWatcher caches it: Compact until the solution
    /// has been read, Extended after.
    /// </summary>
    internal enum ExportMode
    {
        Compact = 0,
        Extended = 1
    }
}

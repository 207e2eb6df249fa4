namespace Analysis
{
    /// <summary>
    /// The kind of a PendingChange: Queued parses a file, Running removes a file's parse
    /// information, Suspended loads a reference and Finished unloads one.
    /// </summary>
    internal enum JobState
    {
        Queued = 0,
        Running = 1,
        Suspended = 2,
        Finished = 3,
    }
}

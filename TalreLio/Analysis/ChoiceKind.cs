namespace Analysis
{
    /// <summary>
    /// What happened to a project or file the violations grid shows: Second when it was removed
    /// (no new name), Third when it was renamed.
    /// </summary>
    internal enum ChoiceKind
    {
        Second = 1,
        Third = 2
    }
}

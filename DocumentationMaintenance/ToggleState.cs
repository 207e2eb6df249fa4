namespace DocumentationMaintenance
{
    /// <summary>
    /// Whether an option the import dialog shows is off or on.
    /// </summary>
    internal enum ToggleState
    {
        Off = 0,

        On = 1,
    }
}

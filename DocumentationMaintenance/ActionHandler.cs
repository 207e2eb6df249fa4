namespace DocumentationMaintenance
{
    /// <summary>
    /// A parameterless action that a control runs on its user-interface thread.
    /// </summary>
    internal delegate void ActionHandler();
}

namespace Analysis
{
    /// <summary>
    /// Called by MessageWindow when its window gets a left-button click.
    /// </summary>
    internal delegate void ActionCallback();
}

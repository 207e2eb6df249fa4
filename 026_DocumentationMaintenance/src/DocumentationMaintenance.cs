/*
 * Declares a handler signature taking a sender and a ControlState, with nullable checks off.
 */
#nullable disable

namespace DocumentationMaintenance
{
    /// <summary>
    /// Returns void, so callers invoking it get no value back from handlers.
    /// </summary>
    delegate void ItemEventHandler(object sender, ControlState e);
}

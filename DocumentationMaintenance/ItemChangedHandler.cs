/*
 * Declares an internal event-style callback that receives a sender object and a RichTextState.
 */
namespace DocumentationMaintenance
{
    internal delegate void ItemChangedHandler(object sender, RichTextState e);
}

/*
 * Declares an internal delegate type for handlers that take a single bool argument, show.
 */
namespace Analysis
{
    internal delegate void VisibilityChangedHandler(bool show);
}

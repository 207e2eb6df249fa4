/*
 * Delegate type for handlers that receive a sender and a message string.
 */
namespace ErrorReporting
{
    internal delegate void MessageRaisedHandler(object sender, string message);
}

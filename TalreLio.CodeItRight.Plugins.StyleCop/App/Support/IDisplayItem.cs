/*
 * Exposes two read-only strings per item: a title and a summary.
 */
namespace App.Support
{
    internal interface IDisplayItem
    {
        string Title { get; }

        string Summary { get; }
    }
}

/*
 * Declares an internal contract that pairs getting a string label with a reset.
 */
namespace App
{
    internal interface ISentinel
    {
        string GetLabel();
        void Reset();
    }
}

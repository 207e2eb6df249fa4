/*
 * Declares an internal generic callback that takes one value and returns nothing.
 */
namespace DocumentationMaintenance
{
    internal delegate void ItemAction<T>(T t);
}

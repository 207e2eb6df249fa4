/*
 * Defines a callback type that takes one boolean and returns nothing.
 */
namespace Singletons
{
	internal delegate void VisibilityChangedHandler(bool show);
}

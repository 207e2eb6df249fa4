/*
 * Declares a delegate type that takes one word string and returns a yes-or-no result.
 */
namespace App
{
    internal delegate bool WordFilter(string word);
}

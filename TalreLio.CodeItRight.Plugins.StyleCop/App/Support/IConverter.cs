/*
 * Declares a one-way conversion from a TSource value to a TResult.
 */
namespace App.Support
{
    internal interface IConverter<TSource, TResult>
    {
        TResult Convert(TSource source);
    }
}

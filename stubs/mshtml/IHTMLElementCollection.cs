// Stand-in for mshtml.IHTMLElementCollection (the Internet Explorer HTML document, a Windows COM library no registry serves):
// a list of elements, enumerable and indexed.
namespace mshtml
{
    using System.Collections;

    public interface IHTMLElementCollection : IEnumerable
    {
        int length { get; }

        /// <summary>The element at position <paramref name="index"/> (or <paramref name="name"/> when it is a number), or null.</summary>
        object item(object name, object index);
    }
}

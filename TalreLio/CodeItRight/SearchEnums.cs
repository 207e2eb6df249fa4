using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight
{
    /// <summary>
    /// Search direction enum.
    /// </summary>
    public enum SearchDirectionEnum
    {
        /// <summary>
        /// Downward.
        /// </summary>
        Down,
        /// <summary>
        /// Upward.
        /// </summary>
        Up,
        /// <summary>
        /// All the document.
        /// </summary>
        All
    }

    /// <summary>
    /// Element search type enum.
    /// </summary>
    public enum SearchContentEnum
    {
        /// <summary>
        /// Any part of element.
        /// </summary>
        [ElementText("Any part of word")]
        AnyPartOfField,
        /// <summary>
        /// Whole element.
        /// </summary>
        [ElementText("Whole word")]
        WholeField,
        /// <summary>
        /// Start of element.
        /// </summary>
        [ElementText("Start of word")]
        StartOfField
    }
}

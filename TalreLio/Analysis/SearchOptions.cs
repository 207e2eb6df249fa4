/*
 * Holds the settings for one find or replace: the text to find, the replacement text, the
 * direction, which part of a field must match, and the wrap-around flag. All of them are plain
 * get/set properties with no validation.
 */
namespace Analysis
{
    using TalreLio.CodeItRight;

    internal sealed class SearchOptions
    {
        private string findText;
        private string replaceText;
        private SearchDirectionEnum searchDirection;
        private SearchContentEnum searchContent;
        /// <summary>
        /// The find form's Match case: when false, texts are compared ignoring case.
        /// </summary>
        private bool wrapAround;

        /// <summary>
        /// Defaults: empty find and replace texts, downward search, matching any part of a field,
        /// and no wrap-around.
        /// </summary>
        public SearchOptions()
        {
            this.searchContent = SearchContentEnum.AnyPartOfField;
            this.replaceText = string.Empty;
            this.wrapAround = false;
            this.searchDirection = SearchDirectionEnum.Down;
            this.findText = string.Empty;
        }

        public string FindText
        {
            get { return findText; }
            // Stores the value as given, null included, so the empty-string default holds only
            // until a caller assigns a value.
            set { findText = value; }
        }

        public string ReplaceText
        {
            get { return replaceText; }
            set { replaceText = value; }
        }

        public SearchDirectionEnum SearchDirection
        {
            get { return searchDirection; }
            set { searchDirection = value; }
        }

        public SearchContentEnum SearchContent
        {
            get { return searchContent; }
            set { searchContent = value; }
        }

        public bool WrapAround
        {
            get { return wrapAround; }
            set { wrapAround = value; }
        }
    }
}

/*
 * Holds the settings for one text search: the text to find, the search direction, which part of a
 * field must match, and whether case matters. Each setting is a private field that is read and
 * written only through a Get/Set method pair, and no setter checks its value, so null search text
 * is stored as given.
 */
namespace DocumentationMaintenance
{
    using System;

    using TalreLio.GhostDoc.T4;
    using TalreLio.CodeItRight;

    class SearchOptions
    {
        private String _textToFind;

        private SearchDirectionEnum _searcDirectionEnum;

        private SearchContentEnum _contentEnum;

        private Boolean _ifMatchCase;

        /// <summary>
        /// Defaults give a case-insensitive downward search for empty text that may match any part
        /// of a field.
        /// </summary>
        public SearchOptions()
        {
            _contentEnum = SearchContentEnum.AnyPartOfField;
            _ifMatchCase = false;
            _searcDirectionEnum = SearchDirectionEnum.Down;
            _textToFind = String.Empty;
        }

        public String GetSearchText()
        {
            return _textToFind;
        }

        public void SetSearchText(String value)
        {
            _textToFind = value;
        }

        public SearchDirectionEnum GetDirection()
        {
            return _searcDirectionEnum;
        }

        public void SetDirection(SearchDirectionEnum value)
        {
            _searcDirectionEnum = value;
        }

        public SearchContentEnum GetContent()
        {
            return _contentEnum;
        }

        public void SetContent(SearchContentEnum value)
        {
            _contentEnum = value;
        }

        public Boolean GetMatchCase()
        {
            return _ifMatchCase;
        }

        public void SetMatchCase(Boolean value)
        {
            _ifMatchCase = value;
        }
    }
}

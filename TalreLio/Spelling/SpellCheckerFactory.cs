namespace TalreLio.Spelling
{
    using App;
    using NetSpell.SpellChecker;

    /// <summary>
    /// Hands out spell checkers over the named dictionary of the spelling engine.
    /// </summary>
    public sealed class SpellCheckerFactory
    {
        private static readonly SpellCheckerFactory Instance = new SpellCheckerFactory();

        private SpellCheckerFactory()
        {
        }

        public static SpellCheckerFactory GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// Words the filter accepts count as spelled correctly.
        /// </summary>
        internal ISpellChecker CreateSpellChecker(string dictionaryName, WordFilter ignoreWord)
        {
            return new DictionarySpellChecker(SpellCheckerManager.Instance.GetSpellChecker(dictionaryName), ignoreWord);
        }

        private sealed class DictionarySpellChecker : ISpellChecker
        {
            private readonly NetSpell.SpellChecker.Spelling _spelling;
            private readonly WordFilter _ignoreWord;
            private string[] _suggestions = new string[0];

            internal DictionarySpellChecker(NetSpell.SpellChecker.Spelling spelling, WordFilter ignoreWord)
            {
                _spelling = spelling;
                _ignoreWord = ignoreWord;
            }

            public string Text { get; set; }

            public bool IsMisspelled(string word)
            {
                if (_spelling == null || (_ignoreWord != null && _ignoreWord(word)))
                {
                    return false;
                }

                return _spelling.SpellCheck(word);
            }

            public void Check()
            {
                _suggestions = new string[0];
                if (IsMisspelled(Text))
                {
                    _spelling.Suggest();
                    _suggestions = _spelling.Suggestions;
                }
            }

            public string[] GetSuggestions()
            {
                return _suggestions;
            }
        }
    }
}

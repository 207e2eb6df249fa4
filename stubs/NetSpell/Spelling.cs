// Stand-in for NetSpell.SpellChecker.Spelling (the NetSpell library, which no registry serves),
// built on the Hunspell port WeCantSpell.Hunspell. Only the members the rule SDK and the spelling
// rules call: the dictionary "<name>.dic" (with "<name>.aff") is read from the Dic folder beside
// the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WeCantSpell.Hunspell;

namespace NetSpell.SpellChecker
{
    public class Spelling
    {
        private readonly WordList _wordList;
        private readonly HashSet<string> _userWords = new HashSet<string>(StringComparer.Ordinal);
        private string _currentWord;
        private string[] _suggestions = new string[0];

        public Spelling(string dictionaryName)
        {
            string path = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dic"), dictionaryName + ".dic");
            if (File.Exists(path))
            {
                _wordList = WordList.CreateFromFiles(path);
            }
        }

        /// <summary>The suggestions Suggest found for the word last checked.</summary>
        public string[] Suggestions
        {
            get { return _suggestions; }
        }

        /// <summary>True when the word is misspelled (not in the dictionary nor added).</summary>
        public bool SpellCheck(string word)
        {
            _currentWord = word;
            if (string.IsNullOrEmpty(word) || _wordList == null || _userWords.Contains(word))
            {
                return false;
            }
            return !_wordList.Check(word);
        }

        public void Suggest()
        {
            _suggestions = _wordList != null && !string.IsNullOrEmpty(_currentWord)
                ? _wordList.Suggest(_currentWord).ToArray()
                : new string[0];
        }

        public void AddWord(string word)
        {
            if (!string.IsNullOrEmpty(word))
            {
                _userWords.Add(word);
            }
        }

        public void AddWordToShared(string word)
        {
            if (!string.IsNullOrEmpty(word) && _wordList != null)
            {
                _wordList.Add(word);
            }
            AddWord(word);
        }
    }
}
